/*
 * Shows one row for a way to obtain an item. The entry's type picks a tag sprite and tag text from
 * a static table, the entry's own text fills the main label, and a tap hands the stored entry to
 * onTap.
 */
using System.Collections.Generic;

using UnityEngine;

public class AcceDetailViewHowtoItem : MonoBehaviour
{
    public delegate void OnTapCallback(AcceDetailData.HowtoGetInfo info);
    public OnTapCallback onTap;

    private class TypeInfo {
        public string name;
        public string text;

        public TypeInfo(string name, string text) {
            this.name = name;
            this.text = text;
        }
    }

    /// <summary>
    /// Only GACHA and QUESTAREA have entries here.
    /// </summary>
    static readonly Dictionary<AcceDetailData.HOWTOGETTYPE, TypeInfo> typeInfos = new Dictionary<AcceDetailData.HOWTOGETTYPE, TypeInfo>
    {
        { AcceDetailData.HOWTOGETTYPE.GACHA, new TypeInfo("list_redflag", "ガチャ") },
        { AcceDetailData.HOWTOGETTYPE.QUESTAREA, new TypeInfo("list_blueflag", "エリア") }
    };

    [SerializeField]
    UISprite tagSprite = null;

    [SerializeField]
    UILabel tagLabel = null;

    [SerializeField]
    UILabel textLabel = null;

    AcceDetailData.HowtoGetInfo howtoGetInfo = null;    //!< 挑戦方法情報


    //! 初期化
    public void Init(AcceDetailData.HowtoGetInfo info)
    {
        howtoGetInfo = info;

        //タイプごとの情報
        var type = typeInfos[info.type];
        // The lookup above throws KeyNotFoundException for any type not in typeInfos, such as
        // NONE.
        tagSprite.spriteName = type.name;
        tagLabel.text = type.text;

        textLabel.text = info.text;
    }

    //! タップ
    public void OnTap()
    {
        // If no callback is assigned, the tap is ignored.
        if (onTap != null)
            onTap(howtoGetInfo);
    }
}
