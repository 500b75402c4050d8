using UnityEngine;

namespace MultiBattle
{
	/// <summary>
	/// A party member's icon in the multi battle screens: a character or a monster (CharaData.isMonster),
	/// or an empty slot for null; it can be clicked and marked as selected.
	/// </summary>
	public class MultiCharaIcon : MonoBehaviour
	{
		public delegate void OnClickCallback(MultiCharaIcon icon);
		public OnClickCallback onClickCallback;

		[SerializeField] GameObject button;
		[SerializeField] UISprite image;
		[SerializeField] UISprite frame;
		[SerializeField] GameObject selectMark;

		public CharaData data { get; private set; }

		/// <summary>Shows the character (or monster) of data with the icon atlas of its kind; null empties the slot.</summary>
		public void Init(CharaData data, CharacterIconAsset charaAsset, MonsterIconAsset monsterAsset)
		{
			this.data = data;
			bool shown = data != null && data.mid != 0;
			if (image != null)
			{
				image.gameObject.SetActive(shown);
				if (shown && data.isMonster && monsterAsset != null)
				{
					image.atlas = monsterAsset.LoadAtlas(data.mid);
					image.spriteName = monsterAsset.GetSpriteName(data.mid);
				}
				else if (shown && charaAsset != null)
				{
					image.atlas = charaAsset.LoadAtlas(data.mid);
					image.spriteName = charaAsset.GetSpriteName(data.mid);
				}
			}
			if (frame != null)
			{
				frame.gameObject.SetActive(shown);
				if (shown) frame.spriteName = CommonAtlasSprite.MonsterIconFrameSpriteName(data.attr);
			}
			SetSelect(false);
		}

		public void SetSelect(bool on)
		{
			if (selectMark != null) selectMark.SetActive(on);
		}

		public bool enableCollider
		{
			set
			{
				var collider = (button != null ? button : gameObject).GetComponent<BoxCollider>();
				if (collider != null) collider.enabled = value;
			}
		}

		/// <summary>The button's click: hands this icon to onClickCallback.</summary>
		public void OnClickIcon()
		{
			if (onClickCallback != null) onClickCallback(this);
		}
	}
}
