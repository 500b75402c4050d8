/*
 * Reads a lock flag and a message; locked is true only when "locked" is 1, and absent keys leave
 * false and null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GuildData
{
	public class LockStatus
	{
		public bool locked;
		public string message;

		public LockStatus(IDictionary<string, object> data)
		{
			object value;

			if (data.TryGetValue("locked", out value))
			{
				locked = int.Parse(value.ToString()) == 1;
			}
			if (data.TryGetValue("msg", out value))
			{
				message = value.ToString();
			}
		}
	}
}
