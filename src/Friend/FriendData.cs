/*
 * Turns server response dictionaries into friend data. FriendUser reads each field from an
 * optional key and keeps the default when the key is absent. It also registers the user's
 * character master id with the shared icon asset. BaseFriendList reads the counters common to
 * every list response and then calls the virtual UserList, which each subclass overrides to read
 * the user array from its own key.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Friend
{
	namespace FriendData
	{
		public class FriendUser : CharacterIconBase.Data
		{
			internal readonly long				uid					= 0;
			internal readonly string			name;
			internal readonly int				level				= 0;
			internal readonly FriendType		friendType;
			internal readonly int				lastPlay			= 0;
			internal readonly int				title1				= 0;
			internal readonly int				title2				= 0;
			internal readonly Definition.RateBattleStage		stage;
			
			internal bool				isEnableToCall		= false;
			
			internal readonly long				created				= 0;
			internal readonly long				recorded			= 0;


			/// <summary>
			/// Values arrive as objects and are converted through ToString and Parse, so a present
			/// but non-numeric value throws; callable counts as true only when it equals 1, so 0 or
			/// 2 both give false.
			/// </summary>
			public FriendUser(CharacterIconAsset charIconAsset, IDictionary<string, object> data) : base(data)
			{
				object obj;
				if (data.TryGetValue ("uid", out obj))
				{
					uid = long.Parse(obj.ToString ());
				}
				
				if (data.TryGetValue ("name", out obj))
				{
					name = obj.ToString ();
				}
				
				if (data.TryGetValue ("level", out obj))
				{
					level = int.Parse(obj.ToString ());
				}
				
				if (data.TryGetValue ("friendtype", out obj))
				{
					friendType = (FriendType) int.Parse (obj.ToString ());
				}
				
				if (data.TryGetValue ("lastplay", out obj))
				{
					lastPlay = int.Parse(obj.ToString ());
				}

				if (data.TryGetValue ("title1", out obj))
				{
					title1 = int.Parse(obj.ToString ());
				}
				
				if (data.TryGetValue ("title2", out obj))
				{
					title2 = int.Parse (obj.ToString ());
				}
				
				if (data.TryGetValue ("bg_stage", out obj))
				{
					stage = (Definition.RateBattleStage) int.Parse(obj.ToString ());
				}

				if (data.TryGetValue ("callable", out obj))
				{
					isEnableToCall = int.Parse(obj.ToString ()) == 1;
				}

				if (data.TryGetValue ("created", out obj))
				{
					created = long.Parse(obj.ToString ());
				}
				
				if (data.TryGetValue ("recorded", out obj))
				{
					recorded = long.Parse(obj.ToString ());
				}

				// mid comes from the base Data constructor, which runs before this body; the views
				// call loader.Load only after every user of a list has been built.
				charIconAsset.AddLoadMasterId (mid);
			}
		}
		
		public class BaseFriendList
		{
			public List<FriendUser>	users			= null;
			public int				appNum			= 0;
			public int				max				= 0;
			public int				maxPlusNeed		= 0;
			public int				maxPlusNum		= 0;
			public bool				isMax			= false;
			
			/// <summary>
			/// UserList is called last, so all counters are set before the user array is read; it
			/// runs inside the base constructor, before any subclass constructor body.
			/// </summary>
			public BaseFriendList(CharacterIconAsset charIconAsset, IDictionary<string, object> data)
			{
				object obj;
				if (data.TryGetValue ("friendappnum", out obj))
				{
					appNum = int.Parse(obj.ToString());
				}

				if (data.TryGetValue ("friendmax", out obj))
				{
					max = int.Parse(obj.ToString());
				}
				
				if (data.TryGetValue ("maxplusneed", out obj))
				{
					maxPlusNeed = int.Parse(obj.ToString());
				}
				
				if (data.TryGetValue ("maxplusnum", out obj))
				{
					maxPlusNum = int.Parse(obj.ToString());
				}
				
				// Only a value of 1 sets isMax; 0 or any other number leaves it false.
				if (data.TryGetValue ("ismax", out obj))
				{
					isMax = int.Parse(obj.ToString()) == 1;
				}

				UserList(charIconAsset, data);
			}

			/// <summary>
			/// The base list reads no users, so users stays null unless a subclass finds its key.
			/// </summary>
			protected virtual void UserList(CharacterIconAsset charIconAsset, IDictionary<string, object> data)
			{
			}
		}
		
		public class FriendList : BaseFriendList
		{
			public FriendList(CharacterIconAsset charIconAsset, IDictionary<string, object> data) : base(charIconAsset, data)
			{
			}

			protected override void UserList(CharacterIconAsset charIconAsset, IDictionary<string, object> data)
			{
				object obj;
				if (data.TryGetValue ("friends", out obj))
				{
					// Each array element becomes one FriendUser, which also queues its icon; if
					// the friends key is missing, users stays null.
					this.users = (obj as object[])
						.Select(o => new FriendUser(charIconAsset, o as IDictionary<string, object>))
							.ToList();
				}
			}

		}

		public class FriendAppRequestList : BaseFriendList
		{
			public FriendAppRequestList(CharacterIconAsset charIconAsset, IDictionary<string, object> data) : base(charIconAsset, data)
			{
			}

			protected override void UserList(CharacterIconAsset charIconAsset, IDictionary<string, object> data)
			{
				object obj;
				// Sent requests come under friendappreqs, not the friends key used by FriendList.
				if (data.TryGetValue ("friendappreqs", out obj))
				{
					this.users = (obj as object[])
						.Select(o => new FriendUser(charIconAsset, o as IDictionary<string, object>))
							.ToList();
				}
			}
		}

		public class FriendAppRecieveList : BaseFriendList
		{
			public FriendAppRecieveList(CharacterIconAsset charIconAsset, IDictionary<string, object> data) : base(charIconAsset, data)
			{
			}

			protected override void UserList(CharacterIconAsset charIconAsset, IDictionary<string, object> data)
			{
				object obj;
				// Received requests come under friendapps.
				if (data.TryGetValue ("friendapps", out obj))
				{
					this.users = (obj as object[])
						.Select(o => new FriendUser(charIconAsset, o as IDictionary<string, object>))
							.ToList();
				}
			}
		}
		
		public class FriendSearchList : BaseFriendList
		{
			public FriendSearchList(CharacterIconAsset charIconAsset, IDictionary<string, object> data) : base(charIconAsset, data)
			{
			}
			
			protected override void UserList(CharacterIconAsset charIconAsset, IDictionary<string, object> data)
			{
				object obj;
				// Search results come under searchresults.
				if (data.TryGetValue ("searchresults", out obj))
				{
					this.users = (obj as object[])
						.Select(o => new FriendUser(charIconAsset, o as IDictionary<string, object>))
							.ToList();
				}
			}
		}
	}
}
