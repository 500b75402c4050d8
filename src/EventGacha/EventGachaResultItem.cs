/*
 * One reward on the draw result. It shows the item icon and an "x" quantity, or clears the icon
 * and text when data is null.
 */
using BonusData;
using UnityEngine;

namespace EventGacha {
public class EventGachaResultItem : MonoBehaviour {
    [SerializeField] MultiTypeIcon icon = null;
    [SerializeField] UILabel label = null;

    /// <summary>
    /// Must be assigned before data, because the setter passes it to icon.Init.
    /// </summary>
    public Loaders loaders = null;

    public Item _data = null;
    public Item data {
        get { return _data; }
        set {
            _data = value;
            if (_data != null) {
                icon.Init(loaders, _data, false);
                icon.AddOnTapToShowDetail(false);
                label.text = string.Format("x{0}", _data.num);
            } else {
                icon.Init(loaders, null, false);
                label.text = string.Empty;
            }
        }
    }
}
}
