/*
 * Parses server response dictionaries into plain data objects for the item-box screens. Each
 * dictionary-based constructor keeps its defaults when given null and reads only the keys that are
 * present. Numbers go through ToString and int.Parse or long.Parse, and a flag is true only when
 * its text is "1". BoxData nests CardSetData and CardData lists for the contents popup, TopData
 * carries the screen state and looks up its item master record, and EventGachaTop wraps TopData
 * under "top_info". CardData's second constructor builds header rows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EventGacha {

    /// <summary>
    /// One box entry, or a header row when isHeader is set; num and limit are shown as drawn/limit.
    /// </summary>
    public class CardData {
        public bool reset = false;
        public int num = 0;
        public int limit = 0;
        public BonusData.Item item = null;
        public bool isHeader = false;
        public string headerName = string.Empty;
        public int rarity = 0;

        public CardData(IDictionary<string, System.Object> data, BonusData.Loaders loaders) {
            if (null == data) { return; }
            System.Object obj;
            if (data.TryGetValue("reset", out obj)) {
                // Only the exact text "1" gives true; "0", "true" or "True" give false.
                reset = obj.ToString() == "1";
            }
            if (data.TryGetValue("num", out obj)) {
                // int.Parse throws on text that is not a whole number; boxed numbers work because
                // they are parsed from their ToString form.
                num = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("limit", out obj)) {
                limit = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("item", out obj)) {
                item = new BonusData.Item(loaders, obj as System.Collections.Generic.IDictionary<string, System.Object>);
            }
        }

        /// <summary>
        /// Header-row constructor; rarity 0 gives a text header and a positive rarity gives a
        /// rarity-sprite header.
        /// </summary>
        public CardData(string name, int rarity = 0) {
            isHeader = true;
            headerName = name;
            this.rarity = rarity;
        }
    }

    /// <summary>
    /// Entries grouped under one rarity; the contents popup emits a header only for a set with at
    /// least one card.
    /// </summary>
    public class CardSetData {
        public int rarity;
        public List<CardData> cards = new List<CardData>();

        public CardSetData(IDictionary<string, System.Object> data, BonusData.Loaders loaders) {
            if (null == data) { return; }
            System.Object obj;
            if (data.TryGetValue("rarity", out obj)) {
                rarity = int.Parse(obj.ToString());
            }
            if(data.TryGetValue("cards", out obj)) {
                // The "cards" value is expected to be an object array of entry dictionaries.
                foreach(var item in obj as object[]) {
                    cards.Add( new CardData(item as System.Collections.Generic.IDictionary<string, System.Object>, loaders));
                }
            }
        }
    }

    /// <summary>
    /// One selectable box: count is sent as the request's count, and name is shown in the dropdown
    /// and matched on selection.
    /// </summary>
    public class DropDownData {
        public int count = 0;
        public string name = string.Empty;

        public DropDownData(IDictionary<string, System.Object> data) {
            if (null == data) { return; }
            System.Object obj;
            if (data.TryGetValue("count", out obj)) {
                count = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("name", out obj)) {
                name = obj.ToString();
            }
        }
    }

    public class BoxData {
        /// <summary>
        /// Box number as the server reports it; the popup adopts it as its current selection.
        /// </summary>
        public int count = 0;
        public int remain = 0;
        public int total = 0;
        public bool isResetable = false;
        public bool isResetButtonEnable = false;
        public List<CardData> skills = new List<CardData>();
        public List<CardData> items = new List<CardData>();
        public List<CardSetData> cardsets = new List<CardSetData>();
        public List<DropDownData> dropdown = new List<DropDownData>();
        public string btn_text = string.Empty;
        public string boxname = string.Empty;
        public string reset_info = string.Empty;
        public string reset_caution = string.Empty;

        public BoxData(IDictionary<string, System.Object> data, BonusData.Loaders loaders) {
            if (null == data) { return; }
            System.Object obj;
            if (data.TryGetValue("count", out obj)) {
                count = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("remain", out obj)) {
                remain = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("total", out obj)) {
                total = int.Parse(obj.ToString());
            }
            // The "isreset" key sets whether a reset is allowed; "reset_btn" separately sets
            // whether the reset button is enabled.
            if (data.TryGetValue("isreset", out obj)) {
                isResetable = obj.ToString() == "1";
            }
            if (data.TryGetValue("reset_btn", out obj)) {
                isResetButtonEnable = obj.ToString() == "1";
            }
            if(data.TryGetValue("btn_text", out obj)) {
                btn_text = obj.ToString();
            }
            if (data.TryGetValue("boxname", out obj)) {
                boxname = obj.ToString();
            }
            if (data.TryGetValue("reset_info", out obj)) {
                reset_info = obj.ToString();
            }
            if (data.TryGetValue("reset_caution", out obj)) {
                reset_caution = obj.ToString();
            }
            if (data.TryGetValue("cardsets", out obj)) {
                foreach(var item in obj as object[]) {
                    cardsets.Add(new CardSetData(item as System.Collections.Generic.IDictionary<string, System.Object>, loaders));
                }
            }
            if (data.TryGetValue("skills", out obj)) {
                foreach (var item in obj as object[]) {
                    skills.Add(new CardData(item as System.Collections.Generic.IDictionary<string, System.Object>, loaders));
                }
            }
            if (data.TryGetValue("items", out obj)) {
                foreach (var item in obj as object[]) {
                    items.Add(new CardData(item as System.Collections.Generic.IDictionary<string, System.Object>, loaders));
                }
            }
            if (data.TryGetValue("dropdown", out obj)) {
                foreach (var item in obj as object[]) {
                    dropdown.Add(new DropDownData(item as System.Collections.Generic.IDictionary<string, System.Object>));
                }
            }
        }
    }

    public class TopData {
        public int itemid = 0;
        /// <summary>
        /// num is the cost of a single draw and ten_num the cost of ten, both compared against
        /// owned to enable the buttons.
        /// </summary>
        public int num = 0;
        public int ten_num = 0;
        public int owned = 0;
        public MasterData.Item item = null;
        public int evid = 0;
        /// <summary>
        /// Seconds left when the response was built; the screen counts down from it locally.
        /// </summary>
        public long remain_sec = 0;
        public string boxname = string.Empty;
        public bool is_share = false;
        public int total_count = 0;
        public int remain_count = 0;
        public string reset_info = string.Empty;
        public string anUrl = string.Empty;

        public TopData(IDictionary<string, System.Object> data) {
            if (null == data) { return; }
            System.Object obj;
            if (data.TryGetValue("itemid", out obj)) {
                itemid = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("num", out obj)) {
                num = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("ten_num", out obj)) {
                ten_num = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("owned", out obj)) {
                owned = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("evid", out obj)) {
                evid = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("remain_sec", out obj)) {
                remain_sec = long.Parse(obj.ToString());
            }
            if (data.TryGetValue("boxname", out obj)) {
                boxname = obj.ToString();
            }
            if (data.TryGetValue("is_share", out obj)) {
                is_share = obj.ToString() == "1";
            }
            if (data.TryGetValue("total_count", out obj)) {
                total_count = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("remain_count", out obj)) {
                remain_count = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("reset_info", out obj)) {
                reset_info = obj.ToString();
            }
            // The "announce_url" key is stored as anUrl for the announce button.
            if (data.TryGetValue("announce_url", out obj)) {
                anUrl = obj.ToString();
            }



            // The master lookup runs after parsing, with itemid 0 when the key was absent.
            item = MonoSingleton<DataManager>.instance.getItemData(itemid);
        }
    }

    /// <summary>
    /// Wrapper for the top-info response; top_info stays null if the key is missing.
    /// </summary>
    public class EventGachaTop {
        public TopData top_info = null;

        public EventGachaTop(IDictionary<string, System.Object> data) {
            if (null == data) { return; }                                                                 
            System.Object obj;
            if (data.TryGetValue("top_info", out obj)) {
                top_info = new TopData(obj as System.Collections.Generic.IDictionary<string, System.Object>);
            }
        }
    }
}
