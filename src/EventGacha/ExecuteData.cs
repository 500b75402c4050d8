/*
 * Parses a draw response. It reads the updated top info, the won items (built with the shared
 * loaders so their icons are queued), the reset text and the reset wait value.
 */
using BonusData;
using EventGacha;
using GachaData;
using System.Collections.Generic;
using UnityEngine;

namespace EventGacha {
public class ExecuteData {
    public TopData top_info = null;
    public float reset_wait = 0.0f;
    public List<Item> items = new List<Item>();
    public string reset_info = string.Empty;

    public ExecuteData(System.Collections.Generic.IDictionary<string, System.Object> data, Loaders loaders) {
        if (null == data) { return; }
        System.Object obj;
        if(data.TryGetValue("top_info", out obj)) {
            top_info = new TopData(obj as System.Collections.Generic.IDictionary<string, System.Object>);
        }
        // The null check makes an explicit null items value produce an empty list.
        if(data.TryGetValue("items", out obj) && obj != null) {
            foreach(var item in obj as object[]) {
                items.Add(new Item(loaders, item as System.Collections.Generic.IDictionary<string, System.Object>));
            }
        }
        if(data.TryGetValue("reset_info", out obj)) {
            reset_info = obj.ToString();
        }
        if (data.TryGetValue("reset_wait", out obj)) {
            // float.Parse reads the text in the current culture's number format.
            reset_wait = float.Parse(obj.ToString());
        }
    }
}
}
