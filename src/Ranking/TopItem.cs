/*
 * One ranking button tile for a ranking type. Awake fills an empty button label from the type. The
 * data and asset setters each store their value and initialise the icon once both are present, and
 * the other setters write optional labels.
 */
using System;
using UnityEngine;

namespace Ranking
{
	public class TopItem : MonoBehaviour
	{
		/// <summary>タイプ</summary>
		public enum TYPE
		{
			[LocalizeText("CMN_EMPTY")]
			NONE,
			[LocalizeText("CMN_COLOSSEUM")]
			COLOSSEUM,
			[LocalizeText("CMN_ROOKIE")]
			ROOKIE,
			[LocalizeText("CMN_RAID")]
			RAID,
			[LocalizeText("CMN_GUILD_S")]
			GUILD,
			[LocalizeText("CMN_POPULAR_CHARACTER")]
			FAVORITE,
		}

		/// <summary>タイプ</summary>
		[SerializeField]
		public TYPE type;

		/// <summary>[CharacterIcon]単巫女アイコン</summary>
		[SerializeField]
		CharacterIconBase icon;
		
		/// <summary>[UILabel]ランキングボタンのテキスト</summary>
		[SerializeField]
		private UILabel buttonLabel;
		
		/// <summary>[UILabel]称号</summary>
		[SerializeField]
		private UILabel titleLabel;

		/// <summary>[UILabel]表示用名前のテキスト</summary>
		[SerializeField]
		private UILabel nameLabel;

		/// <summary>[UILabel]表示用ポイントのテキスト</summary>
		[SerializeField]
		private UILabel pointLabel;

		/// <summary>[UILabel]表示用順位のテキスト</summary>
		[SerializeField]
		private UILabel rankLabel;

		private CharacterIconBase.Data _data;
		
		private CharacterIconAsset _asset;
		
		private void Awake()
		{
			// Text already set on the label is kept; only an empty label gets the type text
			// followed by the MYPG_RANKING string.
			if (buttonLabel != null && String.IsNullOrEmpty(buttonLabel.text))
			{
				buttonLabel.text = type.ToText() + Localization.Get("MYPG_RANKING");
			}
		}
		
		private void IconInit()
		{
			// Called from both setters, so data and asset may be assigned in either order. Each
			// later assignment initialises the icon again.
			if (_data != null && _asset != null)
			{
				icon.Init(_data, _asset);
			}
		}

		public CharacterIconBase.Data data
		{
			set
			{
				_data = value;
				IconInit();
			}
		}
		
		public CharacterIconAsset asset
		{
			set
			{
				_asset = value;
				IconInit();
			}
		}

		/// <summary>設定：称号</summary>
		public string Title
		{
			set
			{
				if (titleLabel != null)
					titleLabel.text = value;
			}
		}

		/// <summary>設定：名前</summary>
		public string Name
		{
			set
			{
				if (nameLabel != null)
					nameLabel.text = value;
			}
		}

		/// <summary>設定：ポイント</summary>
		public int Point
		{
			set
			{
				// For example, 1200 is shown as 1200pt.
				if (pointLabel != null)
					pointLabel.text = string.Format("{0}pt", value);
			}
		}

		/// <summary>設定：順位</summary>
		public int Rank
		{
			set
			{
				// The rank is inserted into the RKG_NOW_RANK_FORMAT string.
				if (rankLabel != null)
					rankLabel.text = Localization.Format("RKG_NOW_RANK_FORMAT", value);
			}
		}

		public string buttonTitle
		{
			set
			{
				// This overwrites any label text that Awake filled in from the type.
				buttonLabel.text = value;
			}
		}
	}
}
