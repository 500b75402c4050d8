/*
 * Turns friend-related server responses, given as string-keyed dictionaries, into typed user
 * records and lists. Every field is parsed from the value's string form and keeps its default when
 * the key is missing. The list classes share the header fields in BaseFriendList and differ only
 * in which array key their UserList override reads. Each user created also registers its mid with
 * the CharacterIconAsset passed in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace FriendData{
	public class FriendUser : CharacterIconBase.Data {

		public long uid;
		public string name;
		public int level;
		public FriendType friendType;
		public int lastPlay;
		public int title1;
		public int title2;
		public TitleData titleData;

		public FriendUser(CharacterIconAsset charIconAsset,IDictionary<string, object> data):base() {
			object obj;
			if (data.TryGetValue("uid", out obj)) {
				uid = long.Parse(obj.ToString());
			}
			
			if (data.TryGetValue("name", out obj)) {
				name = obj.ToString();
			}

			if (data.TryGetValue("level", out obj)) {
				level = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("friendtype", out obj)) {
				friendType = (FriendType)int.Parse(obj.ToString());
			}

			if (data.TryGetValue("lastplay", out obj)) {
				lastPlay = int.Parse(obj.ToString());
			}

			if (data.TryGetValue ("title1", out obj)) {
				title1 = int.Parse (obj.ToString ());
			}

			if (data.TryGetValue ("title2", out obj)) {
				title2 = int.Parse (obj.ToString ());
			}

			// Both title numbers are parsed first; if a key is absent, its value is 0 for this
			// lookup.
			titleData = TitleData.GetTitle (title1,title2);

			// CharData runs before AddLoadMasterId because it sets mid; in the other order, the
			// default value would be registered.
			CharData (data);

			charIconAsset.AddLoadMasterId (mid);
		}

		/// <summary>
		/// Fills the fields inherited from CharacterIconBase.Data; the whole user is later passed
		/// to the row icon's Init.
		/// </summary>
		private void CharData(IDictionary<string, object> data){
			object obj;
			if (data.TryGetValue("mid", out obj)) {
				mid = long.Parse(obj.ToString());
			}
			
			if (data.TryGetValue("cid", out obj)) {
				cid = obj.ToString();
			}
			
			if (data.TryGetValue("attr", out obj)) {
				attr = int.Parse(obj.ToString());
			}
			
			if (data.TryGetValue("rare", out obj)) {
				rare = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("awake", out obj)) {
				awake = int.Parse(obj.ToString());
			}
		}
	}


	public class BaseFriendList{
		
		public List<FriendUser> users;
		public int appNum;
		public int max;
		public int maxPlusNeed;
		public int maxPlusNum;
		public bool isMax;

		/// <summary>
		/// The header fields are parsed before UserList. Because UserList is virtual, the subclass
		/// override runs from this base constructor, before any subclass constructor body.
		/// </summary>
		public BaseFriendList(CharacterIconAsset charIconAsset,IDictionary<string, object> data){
			object obj;
			if (data.TryGetValue ("friendappnum", out obj)) {
				appNum = int.Parse(obj.ToString ());
			}

			if (data.TryGetValue ("friendmax", out obj)) {
				max = int.Parse(obj.ToString ());
			}


			if (data.TryGetValue ("maxplusneed", out obj)) {
				maxPlusNeed = int.Parse(obj.ToString ());
			}

			if (data.TryGetValue ("maxplusnum", out obj)) {
				maxPlusNum = int.Parse(obj.ToString ());
			}

			if (data.TryGetValue ("ismax", out obj)) {
				// Only the value 1 sets isMax; 0 or any other number leaves it false.
				isMax = int.Parse(obj.ToString ()) == 1;
			}

			UserList (charIconAsset,data);
		}

		/// <summary>
		/// The base version adds no users, so users stays null unless a subclass override finds its
		/// key.
		/// </summary>
		protected virtual void UserList(CharacterIconAsset charIconAsset,IDictionary<string, object> data){

		}
	}

	public class FriendList:BaseFriendList {
		public FriendList(CharacterIconAsset charIconAsset,IDictionary<string, object> data):base(charIconAsset,data){
		}

		protected override void UserList (CharacterIconAsset charIconAsset, IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue ("friends", out obj)) {
				// Each array element becomes a FriendUser; if the friends key is missing, users
				// stays null.
				users = (obj as object[]).Select (o => new FriendUser (charIconAsset,o as IDictionary<string, object>)).ToList ();
			}
		}
	}
	public class FriendAppRequestList:BaseFriendList {
		public FriendAppRequestList(CharacterIconAsset charIconAsset,IDictionary<string, object> data):base(charIconAsset,data){
		}

		protected override void UserList (CharacterIconAsset charIconAsset,IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue ("friendappreqs", out obj)) {
				users = (obj as object[]).Select (o => new FriendUser (charIconAsset,o as IDictionary<string, object>)).ToList ();
			}
		}
	}

	public class FriendAppRecieveList:BaseFriendList {
		public FriendAppRecieveList(CharacterIconAsset charIconAsset,IDictionary<string, object> data):base(charIconAsset,data){
		}
		
		protected override void UserList (CharacterIconAsset charIconAsset,IDictionary<string, object> data)
		{
			object obj;
			// Received requests come from friendapps; the other lists read friends, friendappreqs
			// or searchresults.
			if (data.TryGetValue ("friendapps", out obj)) {
				users = (obj as object[]).Select (o => new FriendUser (charIconAsset,o as IDictionary<string, object>)).ToList ();
			}
		}
	}

	public class FriendSearchList:BaseFriendList {
		public FriendSearchList(CharacterIconAsset charIconAsset,IDictionary<string, object> data):base(charIconAsset,data){
		}
		
		protected override void UserList (CharacterIconAsset charIconAsset,IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue ("searchresults", out obj)) {
				users = (obj as object[]).Select (o => new FriendUser (charIconAsset,o as IDictionary<string, object>)).ToList ();
			}
		}
	}

}
