using System.Collections.Generic;
using UnityEngine;

namespace GuildBattle
{
	/// <summary>One usable item of the guild battle's item popup: icon, name and count; a tap asks to use it.</summary>
	public class UseItem : MonoBehaviour, IUpdate
	{
		public delegate void OnPress(UseItem item);
		[HideInInspector] public OnPress onPress;
		[HideInInspector] public ItemIconAsset asset;

		[SerializeField] ItemIcon icon;
		[SerializeField] UILabel nameLabel;
		[SerializeField] UILabel numLabel;

		ItemInfo info;

		public ItemInfo data
		{
			get { return info; }
			set
			{
				info = value;
				if (info != null) info.item = this;
				OnUpdateData();
			}
		}

		/// <summary>Shows the item's data again (its count changes after a use).</summary>
		public void OnUpdateData()
		{
			gameObject.SetActive(info != null);
			if (info == null) return;
			if (asset != null) icon.Init(asset, info.category, info.type, info.mid);
			nameLabel.text = info.master != null ? info.master.name : string.Empty;
			numLabel.text = "x" + info.num;
		}

		void OnClick()
		{
			if (onPress != null && info != null) onPress(this);
		}
	}

	/// <summary>A row of the item popup's list: two UseItem slots filled from a row of up to two items.</summary>
	public class UseItemContainer : MonoBehaviour
	{
		[SerializeField] UseItem leftItem;
		[SerializeField] UseItem rightItem;

		[HideInInspector] public ItemIconAsset asset;
		[HideInInspector] public UseItem.OnPress onPressButton;

		List<ItemInfo> row;

		public List<ItemInfo> data
		{
			get { return row; }
			set
			{
				row = value;
				UseItem[] slots = { leftItem, rightItem };
				for (int i = 0; i < slots.Length; i++)
				{
					slots[i].asset = asset;
					slots[i].onPress = onPressButton;
					slots[i].data = row != null && i < row.Count ? row[i] : null;
				}
			}
		}
	}
}
