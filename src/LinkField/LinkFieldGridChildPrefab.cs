/*
 * Renders one cell of the Link field grid and forwards taps on it. The short Init resets the cell
 * to a numbered, untappable, white state. The full Init runs that reset first, then applies the
 * Grid data: background by remaining attacks, the attack count label, spark colour, status mark,
 * defeated frame with a member icon, and a tint. A cell is tappable only when its status is
 * UNKNOWN and a callback was given, and OnTapThis checks both again before calling back with the
 * cell.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LinkField
{
    /// <summary>
    /// Linkフィールドのグリッドに並ぶ子供のクラス
    /// </summary>
	public class LinkFieldGridChildPrefab : MonoBehaviour
	{
        [SerializeField]
        private UISprite bgSprite = null;
        [SerializeField]
        private UISprite numberMark = null;
        [SerializeField]
        private UILabel atkRemainLabel = null;
        [SerializeField]
        private UISprite sparkMark = null;
        [SerializeField]
        private UISprite defeatedMark = null;
        [SerializeField]
        private CharacterIconBase userIcon = null;
        [SerializeField]
        private UISprite otherMark = null;
        private AssetBundleLoader loader = null;
        private bool isEnableTap = false;
        private BoxCollider thisCollider = null;
        internal int no { get; private set; }
        internal Grid data { get; private set; }
        internal Action<LinkFieldGridChildPrefab> onTapCallback;

        /// <summary>
        /// 基礎ステータスのセットアップ
        /// </summary>
        /// <param name="no"></param>
        /// <param name="loader"></param>
        internal void Init(int no, AssetBundleLoader loader = null)
        {
            // The collider is fetched once, on the first Init, and reused after that.
            if (this.thisCollider == null)
            {
                this.thisCollider = GetComponent<BoxCollider>();
            }

            this.no = no;
            this.loader = loader;
            // The number sprite follows the cell number, so no 7 shows "linkfield_number_7".
            this.numberMark.spriteName = string.Format("linkfield_number_{0}", no);
            this.atkRemainLabel.gameObject.SetActive(false);
            // Every reset leaves the cell untappable; the full Init decides afterwards whether to
            // enable it again.
            this.thisCollider.enabled = this.isEnableTap = false;

            // Only RGB is reset to white and alpha is kept, which clears any grey or red tint left
            // by earlier data.
            Color clr = this.bgSprite.color;
            clr.r = clr.g = clr.b = 1f;
            this.numberMark.color = clr;
            this.bgSprite.color = clr;
        }

        /// <summary>
        /// セットアップ（詳細条件指定）
        /// </summary>
        /// <param name="no"></param>
        /// <param name="loader"></param>
        /// <param name="data"></param>
        /// <param name="onTapCallback"></param>
        /// <param name="memberIconDict"></param>
        internal void Init(int no, AssetBundleLoader loader, Grid data, Action<LinkFieldGridChildPrefab> onTapCallback, Dictionary<string, CharacterIconBase.Data> memberIconDict = null, UIAtlas atlas = null)
        {
            // Resetting first keeps a label or tint from the previous grid state from carrying
            // over.
            this.Init(no, loader);
            this.data = data;
            this.onTapCallback = onTapCallback;

            // The atlas is only replaced when one is passed; calls without it keep the atlas the
            // marks already have.
            if (atlas != null)
            {
                this.defeatedMark.atlas = this.sparkMark.atlas = this.otherMark.atlas = atlas;
            }

            // 有効無効に関わるバナー類
            this.isEnableTap = this.data.status == Grid.STATUS.UNKNOWN;
            // The collider also needs a callback, while the background and tint below depend on
            // isEnableTap alone.
            this.thisCollider.enabled = this.onTapCallback != null && this.isEnableTap;

            // Untappable cells use panel 0. Tappable cells map atkCount 0 to 3, 1 to 2, and
            // anything else to 1, so atkCount 1 gives "guild_linkfield_panel_2".
            int typeNo = 0;
            if (this.isEnableTap)
            {
                switch (this.data.atkCount)
                {
                    case 0: typeNo = 3; break;
                    case 1: typeNo = 2; break;
                    default: typeNo = 1; break;
                }
            }
            this.bgSprite.spriteName = string.Format("guild_linkfield_panel_{0}", typeNo);

            // The remaining attacks label only shows on a tappable cell with a callback and at
            // least one attack left.
            this.atkRemainLabel.gameObject.SetActive(this.onTapCallback != null && this.isEnableTap && this.data.atkCount > 0);
            this.atkRemainLabel.text = this.data.atkCount.ToString();

            // スパーク表示
            this.sparkMark.gameObject.SetActive(this.data.status == Grid.STATUS.SPARK);
            if (this.data.status == Grid.STATUS.SPARK)
            {
                // opt must parse as an integer here: 1 is green, 2 blue, 3 red, and any other
                // number falls back to green. A non-numeric opt makes int.Parse throw.
                switch (int.Parse(this.data.opt))
                {
                    case 1: this.sparkMark.spriteName = "linkfield_spark_obj_green"; break;
                    case 2: this.sparkMark.spriteName = "linkfield_spark_obj_blue"; break;
                    case 3: this.sparkMark.spriteName = "linkfield_spark_obj_red"; break;
                    default: this.sparkMark.spriteName = "linkfield_spark_obj_green"; break;
                }
            }

            // デバフ類
            this.otherMark.gameObject.SetActive(true);
            // The mark is switched on first and only the default case hides it, so statuses
            // without a mark end up hidden.
            switch (this.data.status)
            {
                case Grid.STATUS.STUN: this.otherMark.spriteName = "linkfield_penalty"; break;
                case Grid.STATUS.HEAL: this.otherMark.spriteName = "linkfield_heal"; break;
                case Grid.STATUS.JAMMER: this.otherMark.spriteName = "linkfield_stuntrap_enemy"; break;
                case Grid.STATUS.STUNTRAP: this.otherMark.spriteName = "linkfield_stuntrap"; break;
                case Grid.STATUS.NPC: this.otherMark.spriteName = "linkfield_blank"; break;
                default: this.otherMark.gameObject.SetActive(false); break;
            }
            // Resizes the widget to the sprite just chosen.
            this.otherMark.MakePixelPerfect();

            // 討伐済み
            this.defeatedMark.gameObject.SetActive(this.data.status == Grid.STATUS.DEFEATED || this.data.status == Grid.STATUS.BOSS_DEFEATED);
            if (this.defeatedMark.gameObject.activeSelf)
            {
                // The frame and icon are only set when a loader exists. opt is then used as the
                // member uid key, so memberIconDict must be given and must contain that uid.
                if (this.loader != null)
                {
                    this.defeatedMark.spriteName = string.Format("gekiha_chara_frame_{0}", this.data.status != Grid.STATUS.BOSS_DEFEATED ? "win" : "boss");
                    this.userIcon.Init(memberIconDict[data.opt], new CharacterIconAsset(this.loader), null);
                    this.userIcon.enbableCollider = false;
                }
            }

            // 背景色書き換え
            Color clr = this.bgSprite.color;
            // Untappable cells grey both the number and the background at 0.5. Tappable cells tint
            // only the background, red (1, 0.25, 0.25) if last attacked, otherwise white, and the
            // number keeps the white set by the reset.
            if (this.isEnableTap == false)
            {
                clr.r = clr.g = clr.b = 0.5f;
                this.numberMark.color = clr;
            }
            else
            {
                if (this.data.isLastAttacked)
                {
                    clr.r = 1f;
                    clr.g = clr.b = 0.25f;
                }
                else
                {
                    clr.r = clr.g = clr.b = 1f;
                }
            }

            this.bgSprite.color = clr;
        }

        /// <summary>
        /// Checks tappability again so a tap that reaches this method on a disabled cell does
        /// nothing.
        /// </summary>
        public void OnTapThis()
        {
            if (this.isEnableTap && this.onTapCallback != null)
            {
                this.onTapCallback(this);
            }
        }
	}
}
