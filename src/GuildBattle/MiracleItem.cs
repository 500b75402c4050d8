using System.Collections.Generic;
using UnityEngine;

namespace GuildBattle
{
	/// <summary>
	/// One effect (miracle) a guild can start: name, description and its MP cost per attribute; disabled when the
	/// guild's MP (mps) of some attribute is below the cost. A tap asks to use it.
	/// </summary>
	public class MiracleItem : MonoBehaviour
	{
		public delegate void OnPress(MiracleItem item);
		[HideInInspector] public OnPress onPress;
		/// <summary>The guild's MP by attribute.</summary>
		[HideInInspector] public IDictionary<int, long> mps;

		[SerializeField] UILabel nameLabel;
		[SerializeField] UILabel descLabel;
		[SerializeField] UILabel costLabel;
		[SerializeField] GameObject disableMask;

		EffectInfo info;

		public EffectInfo data
		{
			get { return info; }
			set
			{
				info = value;
				nameLabel.text = info.name;
				descLabel.text = info.desc;
				var costs = new List<string>();
				foreach (var c in info.mps) costs.Add(c.Value.ToString());
				costLabel.text = string.Join("/", costs.ToArray());
				disableMask.SetActive(disable);
			}
		}

		/// <summary>True when some attribute's cost is more than the guild holds.</summary>
		public bool disable
		{
			get
			{
				if (info == null) return true;
				foreach (var c in info.mps)
				{
					long held = 0;
					if (mps != null) mps.TryGetValue(c.Key, out held);
					if (held < c.Value) return true;
				}
				return false;
			}
		}

		void OnClick()
		{
			if (onPress != null && info != null) onPress(this);
		}
	}
}
