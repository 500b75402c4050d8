/*
 * Fills one gift row: the icon from the loaders and item, and two labels with the item's name and
 * count.
 */
using UnityEngine;

namespace Guild
{
    public class GuildGiftListItem : MonoBehaviour
    {
        [SerializeField]
        private MultiTypeIcon giftIcon;
        [SerializeField]
        private UILabel giftName;
        [SerializeField]
        private UILabel giftNum;


        public void Init(BonusData.Loaders loaders, BonusData.Item data)
        {
            giftIcon.Init(loaders, data, false);
            giftName.text = data.name;
            giftNum.text = data.num.ToString();
        }
    }
}
