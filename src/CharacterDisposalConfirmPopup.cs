/*
 * Shows a confirmation popup listing the characters, skill books or accessories about to be sold,
 * then hands the sale list and the total proceeds to a callback set by the caller. Each Show
 * overload rebuilds the icon grid from its list and raises rareCheckFlg when any item reaches
 * rareJudge; that locks the Yes button until the user ticks the check mark. Init then grows the
 * background to fit the grid rows and shifts the contents to match. OnPressYes builds id/num
 * entries and the summed price, and ResetAllObject undoes the resize so the next Show starts from
 * the base layout.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// キャラクター・アクセサリー売却時の確認ポップアップ
/// </summary>
public class CharacterDisposalConfirmPopup : MonoBehaviour
{
    /// <summary>
    /// 売却処理のコールバック
    /// </summary>
    public delegate void ToCharCallback(List<IDictionary<string, object>> cids, int getGran);
    public delegate void ToAccsCallback(List<IDictionary<string, object>> eids, int getGran);
    public ToCharCallback sellChar;
    public ToAccsCallback sellAccs;

    [SerializeField]
    private GameObject mask;
    [SerializeField]
    private UILabel label;
    [SerializeField]
    private UILabel attentionLabel;
    [SerializeField]
    private UIGrid iconGrid;
    [SerializeField]
    private GameObject yesBtnClickGuard;
    [SerializeField]
    private GameObject rareCheckButton;
    [SerializeField]
    private GameObject userCheckMark;
    [SerializeField]
    private GameObject yesButton;
    [SerializeField]
    private GameObject noButton;
    [SerializeField]
    private GameObject charBase;
    [SerializeField]
    private GameObject accsBase;
    [SerializeField]
    private GameObject resultPopup;
    [SerializeField]
    private UILabel resultText;

    /// <summary>
    /// Extra background height added by Init; ResetAllObject subtracts it only while it is above
    /// zero.
    /// </summary>
    private float plus_height = 0f;
    private float move_x = 0f;
    private float move_y = 0f;
    private float move_z = 0f;

    private int base_grid_line = 1;
    /// <summary>
    /// Items whose rare value is at least this need the extra user check before Yes acts.
    /// </summary>
    private int rareJudge = 30;
    private bool isChar;
    private bool isBook;

    private bool _rareCheck = false;
    private bool _userCheck = false;

    private bool rareCheckFlg
    {
        get
        {
            return _rareCheck;
        }
        set
        {
            _rareCheck = value;
            rareCheckButton.SetActive(_rareCheck);
            attentionLabel.gameObject.SetActive(_rareCheck);

            // Sets _userCheck, then runs the userCheckFlg setter with the same value, so raising
            // the rare flag clears the user check and shows the click guard over Yes. Clearing the
            // rare flag lets Yes through at once.
            userCheckFlg = _userCheck = !_rareCheck;
        }
    }
    private bool userCheckFlg
    {
        get
        {
            return _userCheck;
        }
        set
        {
            _userCheck = value;
            yesBtnClickGuard.SetActive(!_userCheck);
            userCheckMark.SetActive(_userCheck);
        }
    }
    private List<CharacterIcon.Data> charList;
    private List<CompositionData.Accessory> accsList;
    /// <summary>
    /// キャラ売却時の表示処理
    /// </summary>
    /// <param name="src"></param>
    public void Show(List<CharacterIcon.Data> src, CharacterIconAsset iconAsset, bool book)
    {
        isChar = true;
        charList = src;
        isBook = book;
        // Clearing the rare flag first means the check is needed only when an item in this list is
        // rare. An empty list skips the body, so the grid and layout stay as they were.
        rareCheckFlg = false;
        if (0 < src.Count)
        {
            NGUITools.DestroyChildren(iconGrid.transform);
            foreach (CharacterIcon.Data d in src)
            {
                SellIcon comp = NGUITools.AddChild(iconGrid.gameObject, charBase).GetComponent<SellIcon>();
                comp.enbableCollider = false;
                // The copy shown has flock and select zeroed and disable cleared, while charList
                // keeps the original data, whose select is still read for the count label and in
                // OnPressYes.
                CharacterIconBase.Data notCountData = new CharacterIconBase.Data(d);
                notCountData.flock = 0;
                notCountData.select = 0;
                notCountData.disable = false;
                CharacterIconBase.Data data = notCountData;

                comp.Init(data, iconAsset, null);
                if (isBook)
                {
                    // Only entries that really are SkillBook objects get the count label, e.g.
                    // select 3 shows "x3".
                    CompositionData.SkillBook cd = (object)d as CompositionData.SkillBook;
                    if (cd != null)
                    {
                        comp.countLabel.gameObject.SetActive(true);
                        comp.countLabel.text = string.Format("x{0}", cd.select);
                    }
                }

                if (data.rare >= rareJudge) //レア度３０以上
                {
                    rareCheckFlg = true;
                }
            }
            Init();
        }
    }
    /// <summary>
    /// アクセサリー売却時の表示処理
    /// </summary>
    /// <param name="src"></param>
    public void Show(List<CompositionData.Accessory> src, AccessoryIconAsset iconAsset)
    {
        isChar = false;
        accsList = src;
        // As in the character overload, the rare flag starts cleared and is raised only by an item
        // at or above rareJudge.
        rareCheckFlg = false;
        if (0 < src.Count)
        {
            NGUITools.DestroyChildren(iconGrid.transform);
            foreach (CompositionData.Accessory d in src)
            {
                AccessoryIconBase comp = NGUITools.AddChild(iconGrid.gameObject, accsBase).GetComponent<AccessoryIconBase>();
                comp.enableCollider = false;
                AccessoryIconBase.Data notCountData = new AccessoryIconBase.Data(d);
                notCountData.flock = 0;
                notCountData.select = 0;
                notCountData.disable = false;
                AccessoryIconBase.Data data = notCountData;
                comp.Init(data, iconAsset, null);

                if (data.rare >= rareJudge) //レア度３０以上
                {
                    rareCheckFlg = true;
                }
            }
            Init();
        }
    }

    /// <summary>
    /// 横2列以上の時はSprite本体のサイズを広げて、アイテムの数だけバックを拡張
    /// </summary>
    private void Init()
    {
        // Counts the grid rows beyond base_grid_line, e.g. 7 icons with maxPerLine 5 gives
        // ceil(1.4) = 2 rows, so 1 extra row.
        int line = Mathf.CeilToInt((float)iconGrid.GetChildList().Count / (float)iconGrid.maxPerLine);
        line = line - base_grid_line;
        if (line > 0)
        {
            // plus_height and move_y are overwritten here rather than added to, so ResetAllObject
            // has to run before the next Show; otherwise the earlier growth is never taken back
            // off.
            plus_height = iconGrid.cellHeight * line;
            UISprite backSprite = this.GetComponent<UISprite>();
            backSprite.height = backSprite.height + (int)plus_height;

            // Half the added height goes up and half goes down: MoveAllPosition lifts the labels,
            // rare button and grid by move_y and lowers Yes and No by the same amount.
            move_y = plus_height / 2;
            MoveAllPosition(move_x, move_y, move_z);
        }

        string type = Localization.Get(isChar ?(isBook ? "CMN_SKILL_BOOK" : "CMN_CHARACTER"): "CMN_ACCESSORY");
        label.text = Localization.Format("CHR_DETAIL_SALE_FORMAT", type, Environment.NewLine);
        // The format gets "A" for books and "R" otherwise, along with the item type and a newline.
        attentionLabel.text = Localization.Format("CHR_DETAIL_SALE_RARE_FORMAT", isBook ? "A" : "R", type, Environment.NewLine);

        iconGrid.Reposition();
        this.gameObject.SetActive(true);
        mask.gameObject.SetActive(true);
    }

    public void OnPressUserOK()
    {
        // Toggles the check mark and the click guard together, so Yes works only while the mark is
        // shown.
        userCheckFlg = !userCheckFlg;
    }


    /// <summary>
    /// YES: 指定処理に従い売却処理
    /// </summary>
    public void OnPressYes()
    {
        int getGran = 0;
        // While the user check is off nothing happens, so the popup stays open.
        if (userCheckFlg)
        {
            this.gameObject.SetActive(false);
            if (isChar)
            {
                if (0 < charList.Count)
                {
                    List<IDictionary<string, object>> ret = new List<IDictionary<string, object>>();
                    foreach (CharacterIcon.Data src in charList)
                    {
                        if (isBook)
                        {
                            ret.Add(new Dictionary<string, object>()
                            { 
                                { "id", src.skillid.ToString() },
                                { "num", src.select.ToString() }
                            });
                            // Books sell by quantity: a price of 100 with select 3 adds 300 to the
                            // total and sends num "3".
                            getGran += src.price * src.select;
                        }
                        else
                        {
                            ret.Add(new Dictionary<string, object>()
                            { 
                                { "id", src.cid },
                                { "num", "1" }
                            });
                            // Characters sell one entry each, using cid with num "1" and adding
                            // the plain price.
                            getGran += src.price;
                        }
                    }
                    if (sellChar != null)
                    {
                        // The callback receives the list and the total only when the list is
                        // non-empty and a callback has been assigned.
                        sellChar(ret, getGran);
                    }
                }
            }
            else
            {
                if (0 < accsList.Count)
                {
                    List<IDictionary<string, object>> ret = new List<IDictionary<string, object>>();
                    foreach (CompositionData.Accessory src in accsList)
                    {
                        ret.Add(new Dictionary<string, object>()
                        { 
                            { "id", src.eid },
                            { "num", "1" }
                        });
                        getGran += src.price;
                    }
                    if (sellAccs != null)
                    {
                        sellAccs(ret, getGran);
                    }
                }
            }
            this.gameObject.SetActive(false);
            // Restores the background and positions here, but the mask stays active;
            // OnPressPopupClose turns it off.
            ResetAllObject();
        }
    }

    /// <summary>
    /// 売却完了ポップアップ表示
    /// </summary>
    public void OnClickResult(bool isChar, bool isBook = false)
    {
        // Uses its own isChar and isBook parameters, which hide the fields, so the caller decides
        // which label is shown.
        string type = Localization.Get(isChar ? (isBook ? "CMN_SKILL_BOOK" : "CMN_CHARACTER") : "CMN_ACCESSORY");
        resultText.text = (type + Localization.Get("CHR_DETAIL_SOLD"));
        resultPopup.SetActive(true);
    }
    /// <summary>
    /// ポップアップ:閉じる
    /// </summary> 
    public void OnPressPopupClose(GameObject obj)
    {
        obj.SetActive(false);
        mask.gameObject.SetActive(false);
        // Calling this after OnPressYes does nothing more, because plus_height is already zero by
        // then.
        ResetAllObject();
    }

    /// <summary>
    /// Shifts relative to the current local position, so every move must be matched by an opposite
    /// call to return to the start.
    /// </summary>
    public void MovePosition(Transform t, float x, float y, float z)
    {
        Vector3 pos = t.localPosition;
        pos.x += x;
        pos.y += y;
        pos.z += z;
        t.localPosition = pos;
    }

    public void MoveAllPosition(float x, float y, float z)
    {
        MovePosition(label.transform, x, y, z);
        MovePosition(attentionLabel.transform, x, y, z);
        MovePosition(rareCheckButton.transform, x, y, z);
        MovePosition(iconGrid.transform, x, y, z);
        // The buttons move in the opposite vertical direction from the content above them, which
        // keeps them below the enlarged grid.
        MovePosition(yesButton.transform, x, -y, z);
        MovePosition(noButton.transform, x, -y, z);
    }

    public void ResetAllObject()
    {
        if (plus_height > 0)
        {
            UISprite backSprite = this.GetComponent<UISprite>();
            backSprite.height = backSprite.height - (int)plus_height;
            plus_height = 0;
            // Passing -move_y reverses the move made in Init for every moved element, the buttons
            // included.
            MoveAllPosition(move_x, -move_y, move_z);
            move_y = 0;
        }
    }
}
