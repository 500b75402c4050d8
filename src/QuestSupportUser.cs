/*
 * Displays one support user card in a quest support list: Init sets a stage-based background,
 * character icon, name, titles, rank, card level, stats and a guild or friend badge from a
 * QuestData.SupportUser. Tap and long tap run the onSelect and onDetail delegate lists that the
 * owner fills in.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestSupportUser : MonoBehaviour {

	[SerializeField]
	private UISprite bgSprite;
	[SerializeField]
	private CharacterIconBase charIcon;
	[SerializeField]
	private UILabel nickname;
	[SerializeField]
	private Commons.UserTitlePrefab titlePrefab;
	[SerializeField]
	private UILabel userRank;
	[SerializeField]
	private UILabel cardLevel;
	[SerializeField]
	private UILabel hp;
	[SerializeField]
	private UILabel atk;
	[SerializeField]
	private UILabel def;
	[SerializeField]
	private UILabel agi;
	[SerializeField]
	private GameObject friend;
	[SerializeField]
	private GameObject guild;

	[HideInInspector]
	public QuestData.SupportUser data;

	[HideInInspector]
	public List<EventDelegate> onSelect = new List<EventDelegate>();
	[HideInInspector]
	public List<EventDelegate> onDetail = new List<EventDelegate>();

	void Awake()
	{
		// Set once on Awake, before any Init, through the icon's enbableCollider flag.
		this.charIcon.enbableCollider = false;
	}

	internal void Init( CharacterIconAsset asset , QuestData.SupportUser data )
	{
		this.data = data;

		// Only DIAMOND, MASTER and LEGEND have their own background; every other stage uses the
		// plain one.
		switch (data.stage)
		{
		case Definition.RateBattleStage.DIAMOND:
                this.bgSprite.spriteName = "user_data_bg_diamond";
                break;
		case Definition.RateBattleStage.MASTER:
				this.bgSprite.spriteName = "user_data_bg_master";
				break;
		case Definition.RateBattleStage.LEGEND:
				this.bgSprite.spriteName = "user_data_bg_legend";
				break;
		default:
				this.bgSprite.spriteName = "user_data_bg";
				break;
		}

		// キャラクターアイコン
		this.charIcon.Init(data, asset, null);
		// ニックネーム
		this.nickname.text = data.name;

		this.titlePrefab.Init(data.title1, data.title2);

		this.userRank.text = data.rank.ToString();
		this.cardLevel.text = string.Format("Lv.{0}", data.cardlv);

		this.hp.text = data.hp.ToString();
		this.atk.text = data.atk.ToString();
		this.def.text = data.def.ToString();
		this.agi.text = data.agi.ToString();

		// Guild takes priority: a guild member who is also a friend shows only the guild badge,
		// and when both flags are zero neither badge shows.
		if( 0 != data.isguild )
		{
		this.guild.SetActive(true);
		this.friend.SetActive(false);
		}
		else if( 0 != data.friend )
		{
		this.guild.SetActive(false);
		this.friend.SetActive(true);
		}
		else
		{
		this.guild.SetActive(false);
		this.friend.SetActive(false);
	}
	}

	public void OnTap()
	{
		// Runs each delegate in the list; an empty list does nothing.
		EventDelegate.Execute(onSelect);
	}

	public void OnLongTap()
	{
		EventDelegate.Execute(onDetail);
	}

	public void SelectMark()
	{
		this.charIcon.SelectMark(0, true, 1f);
	}

	void OnEnable()
	{
		// The icon's local scale is saved and restored around setting this object's scale to one,
		// so the icon keeps its own local value each time the card is enabled.
		var keep = this.charIcon.transform.localScale;
		this.transform.localScale = Vector3.one;
		this.charIcon.transform.localScale = keep;
	}
}
