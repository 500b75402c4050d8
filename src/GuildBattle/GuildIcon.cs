using UnityEngine;

namespace GuildBattle
{
	/// <summary>
	/// One guild on the guild battle field (slot objects named "0" to "4"; slot 0 is the player's own guild):
	/// its home skeleton, name, rank flag, points, chain count and effect mark. A tap is passed to the GuildBattle
	/// screen above it.
	/// </summary>
	public class GuildIcon : MonoBehaviour
	{
		/// <summary>Which home skeleton the icon shows; indexes GuildBattle's two spine entries.</summary>
		public enum HOME
		{
			PLAYER,
			ENEMY,
		}

		public HOME homeType;
		[SerializeField] SpineUtility spine;
		[SerializeField] UILabel nameLabel;
		[SerializeField] UISprite rankSprite;
		[SerializeField] UILabel pointLabel;
		[SerializeField] UILabel chainLabel;
		[SerializeField] GameObject miracleMark;
		[SerializeField] UISprite arrowSprite;

		[HideInInspector] public GuildInfo info;
		[HideInInspector] public long gid;
		[HideInInspector] public bool enableArrow;
		public SpineUtility.SpineAsset asset { get; private set; }
		public string animPrefix { get; private set; }
		public int animIndex { get; private set; }
		/// <summary>The skeleton's animation: the prefix and the index, e.g. "guildicon_p3".</summary>
		public string animName { get { return animPrefix + animIndex; } }

		string guildName = string.Empty;
		int guildRank;
		int guildPoint;
		int guildChain;

		/// <summary>The guild's name (the object's own name stays the slot number the screen reads).</summary>
		public new string name
		{
			get { return guildName; }
			set { guildName = value ?? string.Empty; nameLabel.text = guildName; }
		}

		/// <summary>The standing; with arrows enabled a change shows an up or down arrow.</summary>
		public int rank
		{
			get { return guildRank; }
			set
			{
				if (enableArrow && guildRank != 0 && value != 0 && value != guildRank)
				{
					arrowSprite.gameObject.SetActive(true);
					arrowSprite.spriteName = value < guildRank ? "guild_battle_arrow_up" : "guild_battle_arrow_down";
				}
				guildRank = value;
				rankSprite.spriteName = "guild_battle_flag" + value;
			}
		}

		public int point
		{
			get { return guildPoint; }
			set { guildPoint = value; pointLabel.text = value.ToString("#,0") + "pt"; }
		}

		public int chain
		{
			get { return guildChain; }
			set
			{
				guildChain = value;
				chainLabel.gameObject.SetActive(value > 0);
				chainLabel.text = value > 0 ? value + "CHAIN!" : string.Empty;
			}
		}

		public bool miracle
		{
			get { return miracleMark.activeSelf; }
			set { miracleMark.SetActive(value); }
		}

		/// <summary>Builds the home skeleton from the loaded asset; index is the first animation shown.</summary>
		public void Init(AssetBundleLoader loader, SpineUtility.SpineAsset asset, string animPrefix, int index = 1)
		{
			this.asset = asset;
			this.animPrefix = animPrefix;
			spine.Create(SpineUtility.Load(asset, loader), string.Empty);
			SetAnimation(index);
		}

		/// <summary>Plays the looped animation of that index (the guild's state sent by the server).</summary>
		public void SetAnimation(int index)
		{
			animIndex = index;
			if (spine.created) spine.SetAnimation(animName, true);
		}

		void OnClick()
		{
			var battle = GetComponentInParent<GuildBattle>();
			if (battle != null) battle.OnPressGuildIcon(this);
		}
	}
}
