using System.Collections.Generic;

namespace GuildData
{
	/// <summary>
	/// One line of the guide character: the voice clip to play and the animations to show while it
	/// plays (the first) and after it ends (the second).
	/// </summary>
	public class NaviAction
	{
		public string voice = string.Empty;
		public List<string> anims = new List<string>();

		public NaviAction()
		{
		}

		public NaviAction(IDictionary<string, object> data)
		{
			object value;
			if (data == null)
			{
				return;
			}
			if (data.TryGetValue("voice", out value))
			{
				voice = value.ToString();
			}
			if (data.TryGetValue("anims", out value))
			{
				object[] list = value as object[];
				if (list == null)
				{
					anims.Add(value.ToString());
				}
				else
				{
					foreach (object anim in list)
					{
						anims.Add(anim.ToString());
					}
				}
			}
		}
	}
}
