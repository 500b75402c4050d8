/*
 * A list row that shows one skill or ability from a composition. Init stores the Data, fills the
 * attribute sprite, rarity and name labels, and for a header type swaps the normal border for the
 * bold one and shows a localized heading. With confirm set, it hides the checkbox and shifts the
 * icon left; otherwise it hides the NEW mark. OnChangeValue restyles the row from the checkbox,
 * and getCheckBox reads the toggle itself, which Init never sets from Data.check.
 */
using UnityEngine;

public class CompositionSkillCheckItem : MonoBehaviour
{
    [SerializeField]
    private UISprite grayBack;
    [SerializeField]
    private UISprite borderBold;
    [SerializeField]
    private UISprite borderNormal;
    [SerializeField]
    private UISprite borderBottom;

    [SerializeField]
    private UIToggle checkBox;

    [SerializeField]
    UISprite attrSprite;
    [SerializeField]
    UILabel rareLabel;
    [SerializeField]
    UILabel nameLabel;

    //見出し
    [SerializeField]
    GameObject headerObject;
    [SerializeField]
    UILabel headerLabel;

    [SerializeField]
    UILabel newMark;

    static Color enableTextColor  = new Color(0.36f, 0.2f, 0.02f, 1);
    static Color disableTextColor = new Color(0.16f, 0.16f, 0.16f, 1);

    /// <summary>
    /// Only ABILITY_HEAD and SKILL_HEAD change borders and header; NONE leaves them as they are.
    /// </summary>
    public enum TYPE{
        NONE = 0,
        ABILITY_HEAD = 1,
        SKILL_HEAD = 2,
    };

    public class Data
    {
        public int id;
        public int attr;
        public int rare;
        public string name;
        public bool check;
        public TYPE type;

        public Data()
        {
        }
        /// <summary>
        /// Copies the master fields and check flag, so the row keeps no reference to skill_data.
        /// </summary>
        public Data(CompositionData.CompositionExecute.Skill_and_New skill_data, TYPE type)
        {
            id   = skill_data.master.id;
            attr = skill_data.master.attr;
            rare = skill_data.master.rare;
            name = skill_data.master.name;
            check = skill_data.check;
            this.type = type;
        }
    }
    /// <summary>
    /// Stays null until Init runs, so getData returns null before then.
    /// </summary>
    private Data _data = null;

    public void Init(Data data, bool confirm = false)
    {
        _data = data;
        //見出し表示
        if (_data.type == TYPE.ABILITY_HEAD)
        {
            this.borderNormal.gameObject.SetActive(false);
            this.borderBold.gameObject.SetActive(true);

            this.headerObject.gameObject.SetActive(true);
            this.headerLabel.text = Localization.Get("CMN_ABILITY");
        }
        else if (_data.type == TYPE.SKILL_HEAD)
        {
            this.borderNormal.gameObject.SetActive(false);
            this.borderBold.gameObject.SetActive(true);

            this.headerObject.gameObject.SetActive(true);
            this.headerLabel.text = Localization.Get("CMN_SKILL");
        }

        this.attrSprite.spriteName = CommonAtlasSprite.SkillAttrSpriteName(_data.attr);
        this.rareLabel.text        = MasterData.Skill.RareString(_data.rare);
        this.nameLabel.text        = _data.name;

        //合成完了時の更新
        if (confirm)
        {
            //チェックボックス無し
            this.checkBox.gameObject.SetActive(false);

            //アイコン位置調整
            Vector3 pos = this.attrSprite.gameObject.transform.localPosition;
            // Each Init call with confirm shifts it again, so two calls move the icon 40 pixels.
            pos.x -= 20; //20ピクセルずらす
            this.attrSprite.gameObject.transform.localPosition = pos;
        }
        else
        {
            //NEWマーク無し
            this.newMark.gameObject.SetActive(false);
        }
    }

    public void OnChangeValue()
    {
        // A checked box dims the row: text turns dark gray and grayBack is shown; unchecked
        // restores the brown text.
        Color color = this.checkBox.value ? disableTextColor : enableTextColor;
        this.rareLabel.color = color;
        this.nameLabel.color = color;

        this.grayBack.gameObject.SetActive(this.checkBox.value);
    }

    public void SetBottomLine()
    {
        // Nothing here turns the bottom line off again.
        this.borderBottom.gameObject.SetActive(true);
    }

    public Data getData()
    {
        return _data;
    }

    public bool getCheckBox()
    {
        return this.checkBox.value;
    }
}
