/*
 * Shows one stamp-card slot. Data is parsed from a server dictionary, and Init fills the icon,
 * number label and check mark from it. IconTapHandler is used twice: first with exec false, to
 * tell whether the reward's category can be tapped, and later, on a tap, with exec true, to open
 * that category's detail scene.
 */
using UnityEngine;
public class GachaStampItem : MonoBehaviour
{
	public class Data
	{
		public BonusData.Item bonus;

		public bool isChecked;

		public string numstr;

		/// <summary>
		/// Each key is optional and leaves its field at its default when absent. The "checked"
		/// value must be an integer string, where only 1 gives true and anything not parseable
		/// makes int.Parse throw.
		/// </summary>
		public Data(BonusData.Loaders loaders, System.Collections.Generic.IDictionary<string, object> data)
		{
			if (data.TryGetValue("bonus", out var value))
			{
				bonus = new BonusData.Item(loaders, value as System.Collections.Generic.IDictionary<string, object>);
			}
			if (data.TryGetValue("checked", out value))
			{
				isChecked = int.Parse(value.ToString()) == 1;
			}
			if (data.TryGetValue("numstr", out value))
			{
				numstr = value.ToString();
			}
		}
	}

	[SerializeField]
	private MultiTypeIcon multiIcon;

	[SerializeField]
	private UILabel numLabel;

	[SerializeField]
	private UISprite getMark;

	/// <summary>
	/// A null data hides the slot. Otherwise data.bonus must be set, because IconTapHandler reads
	/// its category before the icon is built.
	/// </summary>
	public void Init(BonusData.Loaders loaders, Data data)
	{
		if (data == null)
		{
			((Component)this).gameObject.SetActive(false);
			return;
		}
		bool iconTaped = IconTapHandler(data.bonus, exec: false);
		multiIcon.Init(loaders, data.bonus, iconTaped);
		multiIcon.onTapIcon = OnTapIcon;
		numLabel.text = data.numstr;
		((Component)getMark).gameObject.SetActive(data.isChecked);
		((Component)this).gameObject.SetActive(true);
	}

	public void Mark(bool on)
	{
		((Component)getMark).gameObject.SetActive(on);
	}

	private void OnTapIcon(BonusData.Item data)
	{
		IconTapHandler(data, exec: true);
	}

	/// <summary>
	/// Returns false only for categories outside the four handled ones, and with exec false no
	/// scene opens. CARD with type 1 opens the skill book detail just as SKILL does, while any
	/// other CARD type opens the character detail.
	/// </summary>
	private bool IconTapHandler(BonusData.Item item, bool exec)
	{
		bool result = true;
		switch (item.category)
		{
		case BonusData.ITEMCATEGORY.ITEM:
			if (exec)
			{
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.ItemDetail, new ItemDetail.BootParam((int)item.mid, false));
			}
			break;
		case BonusData.ITEMCATEGORY.CARD:
			if (item.type == 1)
			{
				if (exec)
				{
					SkillBookDetail.Param param2 = new SkillBookDetail.Param(item.skillid, null);
					MonoSingleton<SceneManager>.instance.AddScene(SceneId.SkillBookDetail, param2);
				}
			}
			else if (exec)
			{
				CharacterDetailData.BootParam param3 = new CharacterDetailData.BootParam
				{
					mid = item.mid,
					isMaster = true
				};
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, param3);
			}
			break;
		case BonusData.ITEMCATEGORY.EQUIPMENT:
			if (exec)
			{
				AcceDetail.BootParam param = new AcceDetail.BootParam
				{
					mid = item.mid,
					isMaster = true
				};
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, param);
			}
			break;
		case BonusData.ITEMCATEGORY.SKILL:
			if (exec)
			{
				SkillBookDetail.Param param2 = new SkillBookDetail.Param(item.skillid, null);
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.SkillBookDetail, param2);
			}
			break;
		default:
			result = false;
			break;
		}
		return result;
	}
}
