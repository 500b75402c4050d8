/*
 * One row of the debug scenario list: Init shows a Data's name, number and title, stores the tap
 * callback and reapplies the row's selection state. SelectMark swaps the button sprite and writes
 * the state back into Data, so a row refilled with the same Data shows the same mark. OnTapButton
 * hands the row itself to the callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StoryDebugScenario : MonoBehaviour
{
    [SerializeField]
    private UISprite btnSprite;
    [SerializeField]
    private UILabel btnText;
    [SerializeField]
    private UILabel idxText;
    [SerializeField]
    private UILabel titleText;

    // 呼び出し元から設定される呼び出し関数
    private OnTapCallback onTap;

    // データ
    private Data _data;

    public Data data {
        get { return this._data; }
    }

    public void Init(Data data, OnTapCallback callback)
    {
        this._data        = data;                   // データ
        this.btnText.text = this._data.name;        // シナリオ名
        this.idxText.text = this._data.index + ".";   // 番号
        this.titleText.text = this._data.title;     // タイトル
        this.onTap = callback;                      // タップ時に呼び出す関数

        this.SelectMark(this._data.select); // 選択中のシナリオかどうか
    }

    public void SelectMark(bool select)
    {
        if (select)
        {
            this.btnSprite.spriteName = "common_btn_type01_red";
        }
        else {
            this.btnSprite.spriteName = "common_btn_type01_gray";
        }
        // Requires Init to have run, since _data is null before it.
        this._data.select = select;
    }

    public void OnTapButton()
    {
        if (this.onTap != null) {
            this.onTap(this);
        }
    }

    public class Data
    {
        public int index;
        public string name;
        /// <summary>
        /// title defaults to an empty string, while a missing name leaves name null.
        /// </summary>
        public string title = string.Empty;

        public bool select;

        public Data(IDictionary<string, object> data, int idx)
        {
            // idx is the display number chosen by the caller.
            this.index = idx;

            object val;

            if (data.TryGetValue("name", out val))
            {
                this.name = val.ToString();
            }

            if (data.TryGetValue("title", out val))
            {
                this.title = val.ToString();
            }
        }
    }

    public delegate void OnTapCallback(StoryDebugScenario scenario);
}
