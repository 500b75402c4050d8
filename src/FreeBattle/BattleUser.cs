/*
 * Displays one user as a list entry: assigning data fills the icon, titles, name, level and guild
 * label, and OnPressButton passes a tap to onClick when one is set.
 */
using UnityEngine;

namespace FreeBattle
{
    // ユーザ表示
    public class BattleUser : MonoBehaviour
    {
        public delegate void OnClick(BattleUser item);


        [SerializeField]
        private CharacterIconBase icon;
        [SerializeField]
        private Commons.UserTitlePrefab titlePrefab;
        [SerializeField]
        private UILabel name;
        [SerializeField]
        private UILabel level;
        [SerializeField]
        private UILabel desc;
        
        /// <summary>
        /// Must be assigned before data, because the data setter hands it to the icon's Init.
        /// </summary>
        [HideInInspector]
        public CharacterIconAsset asset;
        public OnClick onClick;

        
        private UserData _data;
        public UserData data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
                
                // Assigning null stores it but leaves the previous display in place.
                if(_data != null)
                {
                    icon.Init(_data.favorite, asset, null);
                    icon.detail  = CharacterIconBase.DETAIL.NONE;
                    titlePrefab.Init(_data.title1, _data.title2);
                    name.text    = _data.uname;
                    level.text   = _data.level.ToString();
                    // An empty or null guild name shows the localized no-guild text instead.
                    desc.text    = (string.IsNullOrEmpty(_data.guildname)) ? Localization.Get("GLD_NOT_BELONG") : _data.guildname;
                }
            }
        }


        public void OnPressButton()
        {
            if(onClick != null)
            {
                onClick(this);
            }
        }
    }
}
