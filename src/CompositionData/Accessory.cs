using System.Collections.Generic;

namespace CompositionData
{
	/// <summary>An owned accessory offered for fusion, read from the server's dictionary as an accessory icon's data.</summary>
	public class Accessory : AccessoryIcon.Data
	{
		public Accessory(IDictionary<string, object> data) : base(data)
		{
		}
	}
}
