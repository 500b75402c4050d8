/*
 * Draws one row of the box-contents list. Setting data switches the row to one of two views. A
 * header row shows a rarity sprite when rarity is above 0, and otherwise the header text. A
 * content row shows the icon, a name with an optional byword prefix and quantity, the drawn/limit
 * count and the reset ribbon. Null data hides both views.
 */
using BonusData;
using EventGacha;
using UnityEngine;

namespace EventGacha {
public class EventGachaItem : MonoBehaviour
{
    [SerializeField] public MultiTypeIcon icon;
    [SerializeField] public UILabel label;
    [SerializeField] public UILabel num;
    [SerializeField] public UILabel typeLabel;
    [SerializeField] public UISprite ribbon;
    [SerializeField] public GameObject header;
    [SerializeField] public GameObject content;
    [SerializeField] public UISprite rarity;

    /// <summary>
    /// Set by the owning popup before data is first assigned; icon.Init needs it.
    /// </summary>
    public Loaders loaders = null;
    private CardData _data = null;
    public CardData data {
        get { return _data; }
        set {
            _data = value;
            if (_data != null) {
                if (_data.isHeader) {
                    header.SetActive(true);
                    content.SetActive(false);
                    // Card-set headers carry their rarity; the skill and item headers are created
                    // with rarity 0 and show text instead.
                    if(_data.rarity > 0) {
                        rarity.gameObject.SetActive(true);
                        typeLabel.gameObject.SetActive(false);
                        rarity.spriteName = CommonAtlasSprite.RareSpriteName(_data.rarity, false, false);
                        rarity.MakePixelPerfect();
                    } else {
                        rarity.gameObject.SetActive(false);
                        typeLabel.gameObject.SetActive(true);
                        typeLabel.text = _data.headerName;
                    }
                } else {
                    header.SetActive(false);
                    content.SetActive(true);
                    icon.Init(loaders, _data.item, false);
                    icon.AddOnTapToShowDetail(false);
                    string str = string.Empty;
                    // A card name is prefixed with its character byword unless the master record
                    // is missing or its type is SKILL.
                    if (_data.item.category == BonusData.ITEMCATEGORY.CARD) {
                        var master = MonoSingleton<DataManager>.instance.GetCharacter(_data.item.mid);
                        if(master != null && master.type != MasterData.Character.TYPE.SKILL) {
                            str = string.Format("{0} {1}", master.byword, _data.item.name);
                        } else {
                            str = _data.item.name;
                        }
                    }
                    else if(_data.item.category == BonusData.ITEMCATEGORY.EQUIPMENT) {
                        var master = MonoSingleton<DataManager>.instance.GetEquipment(_data.item.mid);
                        if (master != null) {
                            str = string.Format("{0} {1}", master.byword, _data.item.name);
                        } else {
                            str = _data.item.name;
                        }
                    } else {
                        str = _data.item.name;
                    }
                    // Example: item num 3 appends " x3"; num 1 or less adds nothing.
                    if(_data.item.num > 1) {
                        str += string.Format(" x{0}", _data.item.num);
                    }
                    label.text = str;
                    // Shows the entry's num and limit as num/limit.
                    num.text = string.Format("{0}/{1}", _data.num, _data.limit);
                    ribbon.gameObject.SetActive(_data.reset);
                }
            } else {
                header.SetActive(false);
                content.SetActive(false);
            }
        }
    }
}
}
