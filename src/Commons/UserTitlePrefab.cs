/*
 * Shows a title's name on a label, either looked up from a pair of ids or taken from a given title
 * record, and lets callers read back or clear the text.
 */
using UnityEngine;
namespace Commons
{
    /// <summary>称号Prefab</summary>
    internal class UserTitlePrefab : MonoBehaviour
    {
        [SerializeField] private UILabel userTitleLable;
        internal void Init(int id1, int id2)
        {
            // Assumes the lookup finds a title for this id pair.
            userTitleLable.text = TitleData.GetTitle(id1, id2).name;
        }
        internal void Init(TitleData titleData)
        {
            userTitleLable.text = titleData.name;
        } 
        
        internal string GetTitleText()
        {
            return userTitleLable.text;
        }

        internal void Clear()
        {
            userTitleLable.text = string.Empty;
        }
    }
}
