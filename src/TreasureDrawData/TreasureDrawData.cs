/*
 * Parses response dictionaries into plain data objects for the treasure draw views. Each
 * constructor reads only the keys that are present and keeps its field defaults otherwise. Lists
 * arrive as object arrays whose elements are dictionaries, and each element is turned into a child
 * object in order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
namespace TreasureDrawData
{
	public class Ticket
	{
		public string number = string.Empty;
		
		public Ticket(IDictionary<string, object> data)
		{
			object obj;
			
			if(data.TryGetValue("number", out obj))
			{
				number = obj.ToString();
			}
		}
	}
	public class TicketViewData
	{
		/// <summary>
		/// When the keys are absent, these defaults show 0 owned out of 300.
		/// </summary>
		public string numTicket = "0";
		public string maxTicket = "300";
		public string dateText = string.Empty;
		public List<Ticket> tickets = new List<Ticket>();
		
		public TicketViewData(IDictionary<string, object> data)
		{
			object obj;
			
			if(data.TryGetValue("owned", out obj))
			{
				numTicket = obj.ToString();
			}
			if(data.TryGetValue("maxnum", out obj))
			{
				maxTicket = obj.ToString();
			}
			if(data.TryGetValue("publish_date", out obj))
			{
				dateText = obj.ToString();
			}
			if(data.TryGetValue("ticket_list", out obj))
			{
				foreach(object o in obj as object[])
				{
					tickets.Add(new Ticket(o as IDictionary<string, object>));
				}
			}
		}
	}


	/// <summary>
	/// Extends the icon data so that a user can be passed straight to CharacterIconBase.Init. The
	/// icon fields come from the nested "favorite" dictionary.
	/// </summary>
	public class ElectedUser : CharacterIconBase.Data
	{
		public string uid;
		public string name;
		public int title1;
		public int title2;
		public string number;
		
		public ElectedUser(IDictionary<string, object> data)
		{
			object obj;
			
			if(data.TryGetValue("uid", out obj))
			{
				uid = obj.ToString();
			}
			if(data.TryGetValue("uname", out obj))
			{
				name = obj.ToString();
			}
			if(data.TryGetValue("title1", out obj))
			{
				title1 = int.Parse(obj.ToString());
			}
			if(data.TryGetValue("title2", out obj))
			{
				title2 = int.Parse(obj.ToString());
			}
			if(data.TryGetValue("number", out obj))
			{
				number = obj.ToString();
			}
			if(data.TryGetValue("favorite", out obj))
			{
				IDictionary<string, object> favorite = obj as IDictionary<string, object>;
				if(favorite.TryGetValue("mid", out obj))
				{
					mid = long.Parse(obj.ToString());
				}
				if(favorite.TryGetValue("attr", out obj))
				{
					attr = int.Parse(obj.ToString());
				}
				if(favorite.TryGetValue("awake", out obj))
				{
					awake = int.Parse(obj.ToString());
				}

				// rare is not read from the response; it is looked up from master data by mid. If
				// no character is found, rare keeps its default.
				MasterData.Character character = MonoSingleton<DataManager>.instance.GetCharacter(mid);
				if(character != null)
				{
					rare = character.rare;
				}
			}
		}
	}


	public class ResultViewData
	{
		public List<ElectedUser> topElecteds = new List<ElectedUser>();
		public List<ElectedUser> electeds = new List<ElectedUser>();
		
		public ResultViewData(IDictionary<string, object> data)
		{
			object obj;
			
			// Only the first entry of the list is kept, because the loop breaks after one add.
			if(data.TryGetValue("god_prize_list", out obj))
			{
				foreach(object o in obj as object[])
				{
					topElecteds.Add(new ElectedUser(o as IDictionary<string, object>));
					break;
				}
			}
			if(data.TryGetValue("first_prize_list", out obj))
			{
				foreach(object o in obj as object[])
				{
					electeds.Add(new ElectedUser(o as IDictionary<string, object>));
					// The list is capped at three: with five entries, the loop stops once the
					// third is added.
					if(3 <= electeds.Count) break;
				}
			}
		}
	}


	public class PrizeTicket
	{
		public string category;
		public int num;
		public List<string> prizes = new List<string>();
		
		public PrizeTicket(IDictionary<string, object> data)
		{
			object obj;
			
			if(data.TryGetValue("category_name", out obj))
			{
				category = obj.ToString();
			}
			if(data.TryGetValue("num", out obj))
			{
				num = int.Parse(obj.ToString());
			}
			if(data.TryGetValue("rewards", out obj))
			{
				foreach(object o in obj as object[])
				{
					prizes.Add(o.ToString());
				}
			}
		}
	}


	public class ConfirmData
	{
		public bool isReceived;
		public List<PrizeTicket> prizeTickets = new List<PrizeTicket>();
		public string total = "0";
		/// <summary>
		/// This localized default applies unless the response has a "unit" key.
		/// </summary>
		public string unit = Localization.Get("CMN_GRAN");
		
		public ConfirmData(IDictionary<string, object> data)
		{
			object obj;
			
			if(data.TryGetValue("reward_list", out obj))
			{
				foreach(object o in obj as object[])
				{
					prizeTickets.Add(new PrizeTicket(o as IDictionary<string, object>));
				}
			}
			if(data.TryGetValue("total", out obj))
			{
				total = obj.ToString();
			}
			if(data.TryGetValue("unit", out obj))
			{
				unit = obj.ToString();
			}
			if(data.TryGetValue("is_received", out obj))
			{
				// Only 1 counts as received. Any other number, or a missing key, leaves the flag
				// false.
				isReceived = int.Parse(obj.ToString()) == 1;
			}
		}
	}


	public class ReceivedPrizeData
	{
		public List<string> texts = new List<string>();
		
		public ReceivedPrizeData(IDictionary<string, object> data)
		{
			object obj;
			
			// Result strings keep their response order.
			if(data.TryGetValue("result_list", out obj))
			{
				foreach(object o in obj as object[])
				{
					texts.Add(o.ToString());
				}
			}
		}
	}
}
