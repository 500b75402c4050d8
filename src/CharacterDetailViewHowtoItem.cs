/*
 * One row of the how-to-get list. Init stores the info, uses its type to look up a tag sprite and
 * tag text in the static typeInfos table, and shows the info's own text. A tap hands the stored
 * info back through the onTap delegate.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterDetailViewHowtoItem : MonoBehaviour {

    public OnTapCallback onTap;

    [SerializeField]
    private UISprite tagSprite;

    [SerializeField]
    private UILabel tagLabel;

    [SerializeField]
    private UILabel textLabel;

    private CharacterDetailData.HowtoGetInfo howtoGetInfo;

    public delegate void OnTapCallback(CharacterDetailData.HowtoGetInfo info);


    public void Init(CharacterDetailData.HowtoGetInfo info)
    {
        howtoGetInfo = info;

        // The dictionary indexer throws KeyNotFoundException for any type other than the two
        // entries in typeInfos, so every type that can reach Init needs an entry there.
        var typeInfo = typeInfos[info.type];
        this.tagSprite.spriteName = typeInfo.name;
        this.tagLabel.text = typeInfo.text;

        this.textLabel.text = info.text;
    }

    public void OnTap()
    {
        if (null != this.onTap)
        {
            onTap(this.howtoGetInfo);
        }
    }

    /// <summary>
    /// Pairs a sprite name for the tag background with the text shown on the tag label.
    /// </summary>
    class TypeInfo
    {
        public string name;
        public string text;
        public TypeInfo(string name, string text){
            this.name = name;
            this.text = text;
        }
    }

    /// <summary>
    /// Static table shared by every row; it maps GACHA and QUESTAREA to their tag sprite and tag
    /// text.
    /// </summary>
    private static readonly Dictionary<CharacterDetailData.HOWTOGETTYPE, TypeInfo> typeInfos = new Dictionary<CharacterDetailData.HOWTOGETTYPE, TypeInfo>
    {
        {CharacterDetailData.HOWTOGETTYPE.GACHA, new TypeInfo("list_redflag", "ガチャ")},
        {CharacterDetailData.HOWTOGETTYPE.QUESTAREA, new TypeInfo("list_blueflag", "エリア")},
    };
}
