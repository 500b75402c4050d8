using UnityEngine;

namespace GuildBattle
{
	/// <summary>A row of the guild battle's member list: name, wins, points, entry mark and party icons; a tap opens the profile.</summary>
	public class MemberItem : MonoBehaviour
	{
		public delegate void OnPress(MemberItem item);
		[HideInInspector] public OnPress onPress;
		[HideInInspector] public CharacterIconAsset asset;

		[SerializeField] UILabel nameLabel;
		[SerializeField] UILabel winsLabel;
		[SerializeField] UILabel pointLabel;
		[SerializeField] GameObject entryMark;
		[SerializeField] PlainCharacterIcon[] icons = new PlainCharacterIcon[0];

		MemberInfo info;

		public MemberInfo data
		{
			get { return info; }
			set
			{
				info = value;
				nameLabel.text = info.name;
				winsLabel.text = info.wins.ToString();
				pointLabel.text = info.point.ToString("#,0") + "pt";
				entryMark.SetActive(info.entry);
				for (int i = 0; i < icons.Length; i++)
				{
					icons[i].Init(i < info.chara.Count ? info.chara[i] : null, asset);
				}
			}
		}

		void OnClick()
		{
			if (onPress != null && info != null) onPress(this);
		}
	}
}
