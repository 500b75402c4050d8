/*
 * Shows one slot of the stamp card: a bonus icon, count text and a mark for stamps already
 * obtained. Data reads one stamp entry from the server dictionary. Init with null hides the slot,
 * and Mark switches only the obtained mark.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Gacha
{
	public class GachaStampItem : MonoBehaviour
	{
		[SerializeField] private MultiTypeIcon multiIcon;
		[SerializeField] private UILabel numLabel;
		[SerializeField] private UISprite getMark;

		public class Data
		{
			public BonusData.Item bonus;
			public bool isChecked;
			public string numstr;
			public Data(BonusData.Loaders loaders, IDictionary<string, object> data)
			{
				object obj;
				if (data.TryGetValue("bonus", out obj))
				{
					this.bonus = new BonusData.Item(loaders, obj as IDictionary<string, object>);
				}
				if (data.TryGetValue("checked", out obj))
				{
					// "checked" counts as obtained only when it parses to 1; when the key is
					// missing the value stays false.
					this.isChecked = int.Parse(obj.ToString()) == 1;
				}
				if (data.TryGetValue("numstr", out obj))
				{
					this.numstr = obj.ToString();
				}
			}
		}

		public void Init(BonusData.Loaders loaders, Data data)
		{
			if (data == null)
			{
				gameObject.SetActive(false);
				return;
			}
			this.multiIcon.Init(loaders, data.bonus);
			this.multiIcon.AddOnTapToShowDetail(false);
			this.numLabel.text = data.numstr;
			this.getMark.gameObject.SetActive(data.isChecked);
			gameObject.SetActive(true);
		}

		internal void Mark(bool on)
		{
			this.getMark.gameObject.SetActive(on);
		}
	}
}
