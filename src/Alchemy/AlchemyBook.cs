/*
 * Shows one skill book row in the alchemy list and turns its input into callbacks for the owning
 * screen. Spinner changes are reported as a delta against data.select, and the owner decides
 * whether to apply the change. UpdateCounter then sets the spinner back to data.select, so a
 * refused change snaps back. Icon taps and skill taps are passed on unchanged, and a locked book
 * (flock nonzero) has its buttons and icon disabled.
 */
namespace Alchemy
{
    using Commons;
    using CompositionData;
    using System.Collections.Generic;
    using UnityEngine;

    public class AlchemyBook : MonoBehaviour
    {
        public CharacterIcon cicon;
        public UISprite eventSprite;
        public UISprite attrSprite;
        public UISprite typeSprite;
        public UILabel nameLabel;
        public UILabel descLabel;
        public UILabel countLabel;
        public UISprite selectSprite;
        public Spinner spinner;
        [HideInInspector]
        public int select;
        public OnClickButtonCallback onClickButtonCallback;
        public OnClickCallback onClickSkillCallback;
        public OnClickCallback onClickIconCallback;
        public AlchemyBookData data;
        public CharacterIconAsset iconAsset;
        public List<LongTap> buttons = new List<LongTap>();
        [HideInInspector]
        public List<EventDelegate> onSelect = new List<EventDelegate>();

        /// <summary>
        /// Binds the row to its data, then redraws it. The owner calls this again when the row is
        /// rebound.
        /// </summary>
        public void Init(AlchemyBookData data = null, CharacterIconAsset asset = null)
        {
            this.data = data;
            this.iconAsset = asset;
            this.cicon.onClickCallback = new CharacterIcon.OnClickCallback(this.OnIconClick);
            this.cicon.onSelect = this.onSelect;
            this.Redraw();
        }

        /// <summary>
        /// The callback runs first so the owner can change data.select, and UpdateCounter then
        /// shows the value that was actually applied.
        /// </summary>
        private void OnChangeSpinner(int value)
        {
            if (this.onClickButtonCallback != null)
            {
                this.onClickButtonCallback(this, this.spinner.value - this.data.select);
            }
            EventDelegate.Execute(this.onSelect);
            this.UpdateCounter();
        }

        /// <summary>
        /// The spinner only reports changes while the row is enabled.
        /// </summary>
        private void OnEnable()
        {
            this.spinner.onChangeValue = new Spinner.OnChangeValueDelegate(this.OnChangeSpinner);
        }

        private void OnDisable()
        {
            this.spinner.onChangeValue = null;
        }

        public void Redraw()
        {
            // The icon gets a copy with select cleared, so the pick count is shown only by the
            // spinner and countLabel.
            CharacterIcon.Data data = new CharacterIcon.Data((CharacterIcon.Data) this.data);
            data.select = 0;
            this.cicon.Init(data, this.iconAsset);
            if (this.data.skill != null)
            {
                this.attrSprite.spriteName = CommonAtlasSprite.GetAttrMarkSpriteName(this.data.skill.attr);
                CommonAtlasSprite.AttrInfo info = CommonAtlasSprite.GetAttrInfo(this.data.skill.attr);
                this.nameLabel.text = this.data.skill.name;
                this.descLabel.text = this.data.table_name;
                this.typeSprite.spriteName = (this.data.type != BOOKTYPE.ABILITY) ? "common_skill_info_name" : "common_ability_info_name";
                this.typeSprite.MakePixelPerfect();
            }
            this.eventSprite.gameObject.SetActive(this.data.tid != 0L);
            // The spinner starts at the current pick and ranges from 0 to the number of owned
            // copies.
            this.spinner.Setup(this.data.select, 0, this.data.num);
            this.UpdateCounter();
        }

        public bool IsDisable()
        {
            return this.cicon.IsDisable();
        }

        public void SetDisable(bool disable)
        {
            this.cicon.SetDisable(disable);
        }

        /// <summary>
        /// A book picked 2 of 5 shows "2/5" in yellow, with the selection sprite in its group
        /// color. At 0 picks the label turns white and the sprite is hidden.
        /// </summary>
        public void UpdateCounter()
        {
            this.spinner.value = this.data.select;
            this.countLabel.text = string.Format("{0}/{1}", this.data.select, this.data.num);
            if (this.data.select > 0)
            {
                this.countLabel.color = Color.yellow;
                this.selectSprite.color = this.data.color;
                this.selectSprite.gameObject.SetActive(true);
            }
            else
            {
                this.countLabel.color = Color.white;
                this.selectSprite.gameObject.SetActive(false);
            }
            foreach (LongTap current in this.buttons)
            {
                // Buttons work only while the book is unlocked.
                current.isEnabled = this.data.flock == 0;
            }
            this.cicon.SetDisable(this.data.flock != 0);
        }

        private void OnIconClick(CharacterIcon icon)
        {
            if (this.onClickIconCallback != null)
            {
                this.onClickIconCallback(this);
            }
        }

        public void OnSkillClick()
        {
            if (this.onClickSkillCallback != null)
            {
                this.onClickSkillCallback(this);
            }
        }

        public delegate void OnClickButtonCallback(AlchemyBook book, int num);

        public delegate void OnClickCallback(AlchemyBook book);
    }
}
