/*
 * Builds level and area records from server dictionaries. Each field is read only if its key is
 * present, converted with ToString and then Parse; otherwise it keeps its default value.
 */
using UnityEngine;
using SocketIO;
using System.Collections.Generic;

namespace MultiBattle
{
	public class LevelData
	{
		public int level;
		public long recommend;
		public long ticketid;
		public int ticket;

		public LevelData(IDictionary<string, object> data)
		{
			// With null data, every field keeps its default value.
			if (data == null)
			{
				return;
			}
			object val;
			if (data.TryGetValue("level", out val))
			{
				this.level = int.Parse(val.ToString());
			}
			if (data.TryGetValue("recommend", out val))
			{
				this.recommend = long.Parse(val.ToString());
			}
			if (data.TryGetValue("ticketid", out val))
			{
				this.ticketid = long.Parse(val.ToString());
			}
			if (data.TryGetValue("ticket", out val))
			{
				this.ticket = int.Parse(val.ToString());
			}
		}

		public TicketData FindTicket(List<TicketData> tickets)
		{
			// Returns null when ticketid is 0 or the list is null; otherwise it returns the first
			// ticket whose mid matches.
			if (this.ticketid != 0 && tickets != null)
			{
				foreach (TicketData status in tickets)
				{
					if (status.mid == this.ticketid)
					{
						return status;
					}
				}
			}
			return null;
		}
	}
		
	public class AreaData
	{
		public int areaid;
		public string remain = string.Empty;
		public Texture2D tex;
		public List<LevelData> levels = new List<LevelData>();

		public AreaData(IDictionary<string, object> data)
		{
			if (data == null)
			{
				return;
			}
			object val;
			if (data.TryGetValue("areaid", out val))
			{
				this.areaid = int.Parse(val.ToString());
			}
			if (data.TryGetValue("remain", out val))
			{
				this.remain = val.ToString();
			}
			if (data.TryGetValue("levels", out val))
			{
				foreach (object levelVal in val as object[])
				{
					// An element that is not a dictionary becomes null through the cast and gives
					// a LevelData with default values.
					this.levels.Add(new LevelData(levelVal as IDictionary<string, object>));

				}
			}
		}
	}
}
