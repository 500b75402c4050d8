/*
 * Defines the sort and filter choices for several list screens and drives a popup that shows one
 * options view per mode. The panel is hidden in Awake and turned on only at the end of
 * OnStartScene. Before that, OnStartScene hides all seven views, shows the one matching the boot
 * Result's mode with that Result as its starting state, and routes that view's done click to
 * OnClickDone. The chosen Result, or null when the background is clicked, goes to the onSelected
 * callback taken from the boot parameters. Utility.getSortString turns a Result into a short label
 * of sort key and order.
 */
using System.Collections.Generic;
using UnityEngine;

public class SortMenu : MonoBehaviour
{
	/// <summary>
	/// One selection from the menu; getSortString reads only the fields for its mode, such as
	/// sortType for CHAR and EQUIPMENT or guildType for GUILD.
	/// </summary>
	public class Result
	{
		public MODE mode;

		public bool isBookSort;

		public TYPE sortType;

		public bool isSelected_SingleTarget;

		public bool isSelected_MultipleTarget;

		public SKILL_TYPE skillType;

		public ABILITY_TYPE abilityType;

		public BOOKTYPE bookfilter;

		public ALCHEMYTYPE alchemyfilter;

		public BOO_KTYPE bookType;

		public ITEM_TYPE itemType;

		/// <summary>
		/// Starts as descending; every non-empty label from getSortString ends its first line with
		/// this order's text.
		/// </summary>
		public ORDER_TYPE orderType = ORDER_TYPE.DESC;

		public List<ATTR> attrFilterList = new List<ATTR>();

		public List<TYPE> filterList = new List<TYPE>();

		public GUILD_TYPE guildType = GUILD_TYPE.JOIN_DATE;

		public Result(MODE mode)
		{
			this.mode = mode;
		}
	}

	/// <summary>
	/// Passed as the untyped argument of OnStartScene: onSelected becomes the menu's callback and
	/// initStatus picks the view and its starting values.
	/// </summary>
	public class BootParam
	{
		public OnSelectedCallback onSelected;

		public Result initStatus;

		public bool useEvoFilter;
	}

	/// <summary>
	/// Each LocalizeText pairs a text key with an index; getSortString asks for index 1 on sort
	/// keys and index 0 on the order type.
	/// </summary>
	public enum ITEM_TYPE
	{
		[LocalizeText("CMN_EMPTY", 0)]
		NONE,
		[LocalizeText("CMN_RARITY", 0)]
		[LocalizeText("CMN_RARE", 1)]
		RARE
	}

	/// <summary>
	/// Values are explicit, so SKILL stays 9 and NUM stays 10 even if members are reordered or
	/// added between them.
	/// </summary>
	public enum BOO_KTYPE
	{
		[LocalizeText("CMN_EMPTY", 0)]
		NONE,
		[LocalizeText("CMN_RARITY", 0)]
		[LocalizeText("CMN_RARE", 1)]
		RARE = 1,
		[LocalizeText("CMN_SKILL_ORDER", 0)]
		[LocalizeText("CMN_SKILL", 1)]
		SKILL = 9,
		[LocalizeText("CMN_POSSESSION_NUM", 0)]
		[LocalizeText("CMN_POSSESSION_NUM", 1)]
		NUM = 10
	}

	public enum TYPE
	{
		[LocalizeText("CMN_EMPTY", 0)]
		NONE,
		[LocalizeText("CMN_RARITY", 0)]
		[LocalizeText("CMN_RARE", 1)]
		RARE,
		[LocalizeText("CMN_LEVEL", 0)]
		LEVEL,
		[LocalizeText("CMN_HP", 0)]
		HP,
		[LocalizeText("CMN_ATK", 0)]
		OFFENSE,
		[LocalizeText("CMN_DEF", 0)]
		DEFENSE,
		[LocalizeText("CMN_AGI", 0)]
		AGILITY,
		[LocalizeText("CMN_AWAKE_COUNT", 0)]
		AWAKE,
		[LocalizeText("CMN_ADD_ORDER", 0)]
		CREATED,
		[LocalizeText("CMN_NAME", 0)]
		NAME,
		[LocalizeText("CMN_SELL_PRICE", 0)]
		SELL,
		[LocalizeText("CMN_ATTRIBUTE", 0)]
		ATTRIBUTE,
		[LocalizeText("CMN_DEFAULT", 0)]
		DEFAULT,
		[LocalizeText("CMN_TIME_LIMIT", 0)]
		TIMELIMIT
	}

	// The order names other versions' callers use for ORDER_TYPE.
	public static class ORDER { public const ORDER_TYPE ASCENDING = ORDER_TYPE.ASC, ASC = ORDER_TYPE.ASC, DESC = ORDER_TYPE.DESC; }

	public enum ORDER_TYPE
	{
		[LocalizeText("MYPG_ASC_ORDER", 0)]
		ASC,
		[LocalizeText("MYPG_DESC_ORDER", 0)]
		DESC
	}

	public enum GUILD_TYPE
	{
		[LocalizeText("CMN_RANK", 0)]
		USER_RANK,
		[LocalizeText("CMN_JOIN_DATE", 0)]
		JOIN_DATE,
		[LocalizeText("CMN_LOGIN", 0)]
		LAST_LOGIN,
		[LocalizeText("CMN_POWER", 0)]
		USER_POWER
	}

	public enum ABILITY_TYPE
	{
		[LocalizeText("CMN_NO_SETTING", 0)]
		NONE,
		[LocalizeText("CMN_COUNTERSTROKE", 0)]
		REFLECTION,
		[LocalizeText("CMN_AT_TIME_DEATH", 0)]
		DEATH_TRIGGER,
		[LocalizeText("CMN_AVOIDANCE", 0)]
		AVOIDANCE,
		[LocalizeText("CMN_FIRST_STRIKE", 0)]
		PRE_EMPT,
		[LocalizeText("CMN_ABNORMAL_STATE", 0)]
		BAD_STATUS,
		[LocalizeText("CMN_STATE_STRENGTHEN", 0)]
		GOOD_STATUS,
		[LocalizeText("CMN_PARAMETER_STRENGTHEN", 0)]
		[LocalizeText("CMN_STRENGTHEN", 1)]
		POWER_UP,
		[LocalizeText("CMN_PARAMETER_WEAKEN", 0)]
		[LocalizeText("CMN_WEAKEN", 1)]
		POWER_DOWN
	}

	public enum SKILL_TYPE
	{
		[LocalizeText("CMN_NO_SETTING", 0)]
		NONE,
		[LocalizeText("CMN_ATK", 0)]
		ATTACK,
		[LocalizeText("CMN_RECOVER", 0)]
		HEAL,
		[LocalizeText("CMN_RESURRECTION", 0)]
		RESURRECTION,
		[LocalizeText("CMN_PARAMETER_STRENGTHEN", 0)]
		[LocalizeText("CMN_STRENGTHEN", 1)]
		POWER_UP,
		[LocalizeText("CMN_PARAMETER_WEAKEN", 0)]
		[LocalizeText("CMN_WEAKEN", 1)]
		POWER_DOWN
	}

	public enum ATTR
	{
		NONE,
		FIRE,
		WATER,
		TREE,
		LIGHT,
		DARK,
		GOD
	}

	/// <summary>
	/// Numbering starts at 1, so default(MODE), value 0, matches no member: OnStartScene shows no
	/// view for it and getSortString returns an empty string.
	/// </summary>
	public enum MODE
	{
		CHAR = 1,
		EQUIPMENT,
		SKILL,
		ABILITY,
		GUILD,
		BOOK,
		ALCHEMY,
		ITEM
	}

	/// <summary>
	/// Flags, so SKILL and ABILITY can be combined; getSortString labels SKILL alone and ABILITY
	/// alone specially and gives the combined label to every other value, NONE included.
	/// </summary>
	[System.Flags]
	public enum BOOKTYPE
	{
		NONE = 0,
		SKILL = 1,
		ABILITY = 2
	}

	[System.Flags]
	public enum ALCHEMYTYPE
	{
		NONE = 0,
		NORMAL = 1,
		EVENT = 2
	}

	public delegate void OnSelectedCallback(Result result);

	public OnSelectedCallback onSelected;

	[SerializeField]
	private GameObject main;

	[SerializeField]
	private SortMenuCharView charView;

	[SerializeField]
	private SortMenuEquipmentView equipmentView;

	[SerializeField]
	private SortMenuSkillView skillView;

	[SerializeField]
	private SortMenuAbilityView abilityView;

	[SerializeField]
	private SortMenuGuildView guildView;

	[SerializeField]
	private SortMenuBookView bookView;

	[SerializeField]
	private SortMenuAlchemyView alchemyView;

	/// <summary>
	/// Keeps the panel invisible until OnStartScene has set up and shown the right view.
	/// </summary>
	private void Awake()
	{
		main.gameObject.SetActive(value: false);
	}

	public void OnStartScene(object param)
	{
		BootParam bootParam = param as BootParam;
		if (bootParam == null)
		{
			bootParam = new BootParam();
		}
		onSelected = bootParam.onSelected;
		// Every view is hidden first, so a view shown by an earlier call does not stay visible
		// beside the new one.
		charView.Hide();
		equipmentView.Hide();
		skillView.Hide();
		abilityView.Hide();
		guildView.Hide();
		bookView.Hide();
		alchemyView.Hide();
		switch (bootParam.initStatus.mode)
		{
		case MODE.CHAR:
			charView.Show(bootParam.initStatus);
			charView.onClickSortMenu = new SortMenuCharView.onClickSortMenuDelegate(OnClickDone);
			break;
		case MODE.EQUIPMENT:
			equipmentView.Show(bootParam.initStatus);
			equipmentView.onClickSortMenu = new SortMenuEquipmentView.onClickSortMenuDelegate(OnClickDone);
			break;
		case MODE.SKILL:
			skillView.Show(bootParam.initStatus);
			skillView.onClickSortMenu = new SortMenuSkillView.onClickSortMenuDelegate(OnClickDone);
			break;
		case MODE.ABILITY:
			abilityView.Show(bootParam.initStatus);
			abilityView.onClickSortMenu = new SortMenuAbilityView.onClickSortMenuDelegate(OnClickDone);
			break;
		case MODE.GUILD:
			guildView.Show(bootParam.initStatus);
			guildView.onClickSortMenu = new SortMenuGuildView.onClickSortMenuDelegate(OnClickDone);
			break;
		case MODE.BOOK:
			bookView.Show(bootParam.initStatus);
			bookView.onClickSortMenu = new SortMenuBookView.onClickSortMenuDelegate(OnClickDone);
			break;
		case MODE.ALCHEMY:
			alchemyView.Show(bootParam.initStatus);
			alchemyView.onClickSortMenu = new SortMenuAlchemyView.onClickSortMenuDelegate(OnClickDone);
			break;
		}
		main.gameObject.SetActive(value: true);
	}

	/// <summary>
	/// Reports a dismissal as a null result; when no callback was set, nothing happens.
	/// </summary>
	public void OnClickBackground()
	{
		if (onSelected != null)
		{
			onSelected(null);
		}
	}

	/// <summary>
	/// Forwards the view's Result unchanged; called with no argument, it reports null just like a
	/// background click.
	/// </summary>
	public void OnClickDone(Result param = null)
	{
		Result arg = param;
		if (onSelected != null)
		{
			onSelected(arg);
		}
	}

	public static class Utility
	{
		/// <summary>
		/// Builds a display label for a Result. Sort keys use text index 1 and the order uses index
		/// 0.
		/// </summary>
		public static string getSortString(Result result)
		{
			string text = string.Empty;
			// A target label is set only when exactly one of the two flags is on; both or neither
			// leave it empty. Only SKILL and ABILITY use it.
			if (result.isSelected_SingleTarget && !result.isSelected_MultipleTarget)
			{
				text = Localization.Get("SORT_TARGET_SINGLE");
			}
			else if (!result.isSelected_SingleTarget && result.isSelected_MultipleTarget)
			{
				text = Localization.Get("SORT_TARGET_MUITIPLE");
			}
			MODE mode = result.mode;
			switch (mode)
			{
			case MODE.CHAR:
			case MODE.EQUIPMENT:
				// For example, sortType LEVEL with orderType DESC yields the LEVEL text, a slash,
				// then the DESC text.
				return $"{result.sortType.ToText(1)}/{result.orderType.ToText(0)}";
			case MODE.SKILL:
				return Localization.Format("SORT_SKILL_FILTER_FORMAT", result.skillType.ToText(1), text, result.orderType.ToText(0));
			case MODE.ABILITY:
				return Localization.Format("SORT_SKILL_FILTER_FORMAT", result.abilityType.ToText(1), text, result.orderType.ToText(0));
			case MODE.GUILD:
				return $"{result.guildType.ToText(1)}/{result.orderType.ToText(0)}";
			case MODE.BOOK:
			{
				string text2 = string.Empty;
				// BOOK adds a second line: skill only for SKILL, ability only for ABILITY, and the
				// combined label for NONE or both flags.
				text2 = ((result.bookfilter != BOOKTYPE.SKILL) ? ((result.bookfilter != BOOKTYPE.ABILITY) ? Localization.Get("SORT_SKILL_ABILITY") : Localization.Get("SORT_ABILITY_ONLY")) : Localization.Get("SORT_SKILL_ONLY"));
				return $"{result.bookType.ToText(1)}/{result.orderType.ToText(0)}\n{text2}";
			}
			case MODE.ALCHEMY:
			{
				string text3 = string.Empty;
				// ALCHEMY chooses its second line the same way from alchemyfilter, while its sort
				// key text comes from bookType.
				text3 = ((result.alchemyfilter != ALCHEMYTYPE.NORMAL) ? ((result.alchemyfilter != ALCHEMYTYPE.EVENT) ? Localization.Get("SORT_NORMAL_EVENT") : Localization.Get("SORT_EVENT_ONLY")) : Localization.Get("SORT_NORMAL_ONLY"));
				return $"{result.bookType.ToText(1)}/{result.orderType.ToText(0)}\n{text3}";
			}
			// ITEM and any number outside MODE end up here and give an empty label.
			default:
				return string.Empty;
			}
		}
	}
}
