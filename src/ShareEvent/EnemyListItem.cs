/*
 * Fills a row of fixed enemy slots from a list. Setting data shows one slot per entry in order and
 * hides the remaining slots, and a tap maps the pressed button back to its entry and reports it
 * through onItemTap.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace ShareEvent
{
    public class EnemyListItem : MonoBehaviour
    {
        [SerializeField]
        List<EnemyInfo> items = new List<EnemyInfo>();

        [Serializable]
        class EnemyInfo
        {
            public GameObject panel;
            public UITexture texture;
            public UISprite bg;
            public UISprite rare;
            public UILabel name;
            public UILabel slain;
            public UILabel share;
        }

        public delegate void OnItemTap(EnemyListItem item, EnemyDetailInfo info);
        public OnItemTap onItemTap;
        [HideInInspector]
        public bool noUnit;

        private List<EnemyDetailInfo> _data;
        public List<EnemyDetailInfo> data
        {
            get { return _data; }
            set
            {
                _data = value;
                // A null list hides every slot; entries beyond the slot count are not shown.
                for (int i = 0; i < items.Count; ++i)
                {
                    var item = items[i];
                    if (_data != null && i < _data.Count)
                    {
                        item.panel.SetActive(true);
                        item.texture.mainTexture = _data[i].texture;
                        // Sprite names end in the rarity, e.g. rare 3 gives
                        // "thumbnail_rareenemy_3".
                        item.bg.spriteName = "thumbnail_rareenemy_" + _data[i].rare;
                        item.rare.spriteName = "other_rarity_" + _data[i].rare;
                        item.name.text = _data[i].name;
                        // The defeat count sums win, lose, s_win and s_lose, e.g. 2+1+0+3 shows
                        // "6" plus the times unit unless noUnit is set.
                        item.slain.text = string.Format("{0}{1}", (_data[i].win + _data[i].lose + _data[i].s_win + _data[i].s_lose).ToString(), noUnit ? string.Empty : Localization.Get("CMN_TIMES_UNIT"));
                        item.share.text = string.Format("{0}{1}", _data[i].s_count.ToString(), noUnit ? string.Empty : Localization.Get("CMN_TIMES_UNIT"));
                    }
                    else
                    {
                        item.panel.SetActive(false);
                    }
                }
            }
        }

        public void OnPressButton(GameObject go)
        {
            if (onItemTap != null)
            {
                // The button's name must be the decimal index of its entry, e.g. "1" picks the
                // second entry.
                onItemTap(this, _data[int.Parse(go.name)]);
            }
        }

    }

}
