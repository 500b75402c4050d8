/*
 * Turns a decoded scenario tree, with objects as IDictionary<string, object> and arrays as
 * System.Array, into plain model classes. Scenario's constructor builds the character, Spine and
 * image tables keyed by idname, the asset name lists and the ordered Command list, then hands
 * commands out one at a time through a cursor. Each Command parses its fields and a
 * comma-separated key=value args string up front, so handlers only read typed values and the args
 * table. BootParam is a separate bag of options and callbacks handed over when a story scene
 * starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace StoryData
{
    /// <summary>
    /// Missing keys leave fields null, and every value is read through ToString, so numbers become
    /// their text; frame is not set by the constructor.
    /// </summary>
    public class Image
    {
        public string idname;
        public string assetName;
        public string objName;
        public StoryImage frame;

        public Image(IDictionary<string, object> data)
        {
            object val;

            if (data.TryGetValue("idname", out val)) {
                this.idname = val.ToString();
            }

            if (data.TryGetValue("assetname", out val)) {
                this.assetName = val.ToString();
            }

            if (data.TryGetValue("objname", out val)) {
                this.objName = val.ToString();
            }
        }
    }

    public class Spine
    {
        public string idname;
        public string assetName;
        public string objName;
        /// <summary>
        /// Null until LoadAsset runs; StoryChar.Effect passes it to the effect skeleton, so loading
        /// must happen before an effect command uses it.
        /// </summary>
        public SpineUtility.SpineAsset spineAsset;

        public Spine(IDictionary<string, object> data)
        {
            object val;

            if (data.TryGetValue("idname", out val)) {
                this.idname = val.ToString();
            }

            if (data.TryGetValue("assetname", out val)) {
                this.assetName = val.ToString();
            }

            if (data.TryGetValue("objname", out val)) {
                this.objName = val.ToString();
            }
        }

        /// <summary>
        /// Builds a direct asset reference from assetName and objName and loads it through the
        /// given loader, the same steps StoryChar.Init takes for characters.
        /// </summary>
        public void LoadAsset(AssetBundleLoader loader)
        {
            SpineUtility.SpineAssetDirect directAsset = new SpineUtility.SpineAssetDirect(this.assetName, this.objName);
            this.spineAsset = SpineUtility.Load(directAsset, loader);
        }

    }

    /// <summary>
    /// name is a separate field from idname, which Scenario uses as the table key.
    /// </summary>
    public class Char
    {
        public string idname;
        public string name;
        public string assetName;
        public string objName;
        public StoryChar frame;

        public Char(IDictionary<string, object> data)
        {
            object val;

            if (data.TryGetValue("idname", out val)) {
                this.idname = val.ToString();
            }

            if (data.TryGetValue("name", out val)) {
                this.name = val.ToString();
            }

            if (data.TryGetValue("assetname", out val)) {
                this.assetName = val.ToString();
            }

            if (data.TryGetValue("objname", out val)) {
                this.objName = val.ToString();
            }
        }
    }

    public class Command
    {
        public string name;                     // コマンドの名前
        public string target;                   // コマンドを実行する対象の名前
        public string targetType;               // target,targetsに入る名前の種類
        public List<string> targetList = new List<string>();  // 複数指定可能
        public Vector2 pos;                     // 移動系命令でのターゲット位置
        public float scale = 1.0f;              // 表示倍率
        public List<string> anims = new List<string>(); // キャラ表示時のアニメーション指定
        public float time;                      // コマンド処理が必要とする時間
        public string voice;                    // メッセージ指定時のターゲットと再生するボイス内容
        public string cname;                    // メッセージ指定時のターゲットの表示名
        public BOXTYPE boxType;                 // メッセージ指定時の吹き出しの種類
        public string text;                     // 表示するメッセージ
        public Dictionary<string, string> args = new Dictionary<string, string>();   // コマンド毎のパラメータ

        /// <summary>
        /// Every key is optional; fields without a key keep their defaults, and numeric fields go
        /// through ToFloat or ToBoxType, which throw on malformed text.
        /// </summary>
        public Command(IDictionary<string, object> data)
        {
            object value;
            // Each axis whose key is missing falls back to 0, so a command with only xpos=100 gets
            // pos (100, 0).
            float xpos = 0, ypos = 0;

            if (data.TryGetValue("command", out value)) {
                this.name = value.ToString();
            }
            if (data.TryGetValue("target", out value)) {
                this.target = value.ToString();
            }
            if (data.TryGetValue("targettype", out value)) {
                this.targetType = value.ToString();
            }
            if (data.TryGetValue("targets", out value)) {
	            // The targets value must be an Array; anything else makes the as-cast null and the
	            // foreach throw.
	            foreach (object t in value as Array) {
		            this.targetList.Add(t.ToString());
	            }
            }
            if (data.TryGetValue("xpos", out value)) {
                xpos = this.ToFloat(value.ToString());
            }
            if (data.TryGetValue("ypos", out value)) {
                ypos = this.ToFloat(value.ToString());
            }
            this.pos = new Vector2(xpos,ypos);
            if (data.TryGetValue("scale", out value)) {
                // Without a scale key the field keeps 1.0; an empty scale value gives 0, which the
                // stage handlers read as keep the current scale.
                this.scale = ToFloat(value.ToString());
            }
            if (data.TryGetValue("anim", out value)) {
                string anim = value.ToString();
                // Empty pieces are dropped, so "walk,,idle" gives [walk, idle]; pieces are not
                // trimmed.
                string[] vals = anim.Split(argseparator, StringSplitOptions.RemoveEmptyEntries);
                foreach (string v in vals) {
                    this.anims.Add(v);
                }
            }
            if (data.TryGetValue("time", out value)) {
                this.time = this.ToFloat(value.ToString());
            }
            if (data.TryGetValue("voice", out value)) {
                this.voice = value.ToString();
            }
            if (data.TryGetValue("cname", out value)) {
                this.cname = value.ToString();
            }
            if (data.TryGetValue("boxtype", out value)) {
                this.boxType = this.ToBoxType(value.ToString());
            }
            if (data.TryGetValue("text", out value)) {
                this.text = value.ToString();
            }
            if (data.TryGetValue("args", out value)) {
                string args = value.ToString();
                // Parses "depth=5,flip=1" into depth→5 and flip→1. Nothing is trimmed, so
                // "depth=5, flip=1" stores the key " flip". A pair missing a part, such as "a=" or
                // "=b", is skipped; "a=b=c" keeps only a→b. A repeated key makes Dictionary.Add
                // throw.
                string[] vals = args.Split(argseparator, StringSplitOptions.RemoveEmptyEntries);
                foreach (string v in vals) {
                    string[] kv = v.Split(paramseparator, StringSplitOptions.RemoveEmptyEntries);
                    if (kv == null || kv.Length < 2) {
                        continue;
                    }
                    if (string.IsNullOrEmpty(kv[0]) || string.IsNullOrEmpty(kv[1])) {
                        continue;
                    }
                    this.args.Add(kv[0], kv[1]);
                }
            }
        }

        /// <summary>
        /// A missing key returns defVal, which is "" unless given; stored values are never empty
        /// because the parser skips empty parts.
        /// </summary>
        public string GetArgs(string key, string defVal="")
        {
            if (args.ContainsKey(key)) {
                return args[key];
            }
            return defVal;
        }
        public Color GetColorOption(Color defColor)
        {
            Color col;
            if (args.ContainsKey("color")) {
                // TryParseHtmlString takes strings such as "#FF8800"; an unparsable color falls
                // back to defColor just like a missing one.
                if (ColorUtility.TryParseHtmlString(args["color"], out col) == true) {
                    return col;
                }
            }
            return defColor;
        }

        public NGUIText.Alignment GetTextAlignOption(NGUIText.Alignment defAlign)
        {
            if (args.ContainsKey("align")) {
                // Matching is case-sensitive, so any other value, e.g. "Center", returns defAlign.
                switch (args["align"]) {
                case "center": return NGUIText.Alignment.Center;
                case "left":   return NGUIText.Alignment.Left;
                case "right":  return NGUIText.Alignment.Right;
                }
            }
            return defAlign;
        }

        /// <summary>
        /// Empty or null gives 0; malformed text throws, and float.Parse uses the invariant
        /// culture's '.' decimal separator.
        /// </summary>
        public float ToFloat(string data)
        {
            float val = 0.0f;
            if (!string.IsNullOrEmpty(data)) {
                val = float.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
            }
            return val;
        }

        public BOXTYPE ToBoxType(string data)
        {
            BOXTYPE val = BOXTYPE.NONE;
            if (!string.IsNullOrEmpty(data)) {
                // int.Parse throws on non-numeric text, and any integer is cast, even one that no
                // BOXTYPE member names.
                val = (BOXTYPE)int.Parse(data);
            }
            return val;
        }

        /// <summary>
        /// Shared by the anim and args parsing: ',' separates items and '=' separates a key from
        /// its value.
        /// </summary>
        private static char[] argseparator = new[] { ',' };
        private static char[] paramseparator = new[] { '=' };
    }

    public class ServerInfo
    {
        public string movieUrl;
        /// <summary>
        /// Only movieurl is read; without it movieUrl stays null.
        /// </summary>
        public ServerInfo(IDictionary<string, object> data)
        {
            object val;

            if (data.TryGetValue("movieurl", out val)) {
                this.movieUrl = val.ToString();
            }
        }
    }

    public class Scenario
    {
        public string name;
        public ServerInfo serverInfo;
        public Dictionary<string, Char> chars = new Dictionary<string, Char>();
        public Dictionary<string, Spine> spines = new Dictionary<string, Spine>();
        public Dictionary<string, Image> images = new Dictionary<string, Image>();
        /// <summary>
        /// bgs holds the bgassets entries; bgs, bgms, ses and voice keep the order of their source
        /// arrays.
        /// </summary>
        public List<string> bgs = new List<string>();
        public List<string> bgms = new List<string>();
        public List<string> ses = new List<string>();
        public List<string> voice = new List<string>();
        public List<Command> commands = new List<Command>();

        /// <summary>
        /// Starts at -1 so the first NextCommand returns commands[0].
        /// </summary>
        private int current = -1;

        public Scenario(IDictionary<string, object> data)
        {
            object val;

            if (data.TryGetValue("name", out val)) {
                this.name = val.ToString();
            }

            // Every section is optional. Each table is keyed by idname, so two entries with the
            // same idname, or one without an idname, make Dictionary.Add throw.
            if (data.TryGetValue("character", out val)) {
                Array items = val as Array;
                foreach (object item in items) {
                    Char ch = new Char(item as IDictionary<string, object>);
                    this.chars.Add(ch.idname, ch);
                }
            }

            if (data.TryGetValue("spines", out val)) {
                Array items = val as Array;
                foreach (object item in items) {
                    Spine s = new Spine(item as IDictionary<string, object>);
                    this.spines.Add(s.idname, s);
                }
            }

            if (data.TryGetValue("images", out val)) {
                Array items = val as Array;
                foreach (object item in items) {
                    Image img = new Image(item as IDictionary<string, object>);
                    this.images.Add(img.idname, img);
                }
            }

            if (data.TryGetValue("bgassets", out val)) {
                Array items = val as Array;
                foreach (object item in items) {
                    this.bgs.Add(item.ToString());
                }
            }

            if (data.TryGetValue("bgms", out val)) {
                Array items = val as Array;
                foreach (object item in items) {
                    this.bgms.Add(item.ToString());
                }
            }

            if (data.TryGetValue("ses", out val)) {
                Array items = val as Array;
                foreach (object item in items) {
                    this.ses.Add(item.ToString());
                }
            }

            if (data.TryGetValue("voice", out val)) {
                Array items = val as Array;
                foreach (object item in items) {
                    this.voice.Add(item.ToString());
                }
            }

            // Commands keep the order of the scenario array, which is the order NextCommand hands
            // them out.
            if (data.TryGetValue("scenario", out val)) {
                Array items = val as Array;
                foreach (object item in items) {
                    this.commands.Add(new Command(item as IDictionary<string, object>));
                }
            }
            // svrinfo is a single object, not an array.
            if (data.TryGetValue("svrinfo", out val)) {
                this.serverInfo = new ServerInfo(val as IDictionary<string, object>);
            }
        }

        public Char GetChar(string name)
        {
            Char ch;
            // The empty check also keeps a null key away from TryGetValue, which would throw on
            // it; unknown names give null.
            if (!string.IsNullOrEmpty(name) && this.chars.TryGetValue(name, out ch)) {
                return ch;
            }
            return null;
        }

        public Spine GetSpine(string name)
        {
            Spine sp;
            if (!string.IsNullOrEmpty(name) && this.spines.TryGetValue(name, out sp)) {
                return sp;
            }
            return null;
        }

        public Image GetImage(string name)
        {
            Image img;
            if (!string.IsNullOrEmpty(name) && this.images.TryGetValue(name, out img)) {
                return img;
            }
            return null;
        }

        public Command NextCommand()
        {
            // Advances before reading and keeps advancing past the end: with 3 commands the calls
            // return indexes 0, 1 and 2, then null, and CurrentCommand returns null from then on.
            this.current++;
            if (0 <= this.current && this.current < this.commands.Count) {
                return this.commands[this.current];
            }

            return null;
        }

        public Command CurrentCommand()
        {
            // Returns the command last handed out by NextCommand without moving the cursor; null
            // before the first NextCommand.
            if (0 <= this.current && this.current < this.commands.Count) {
                return this.commands[this.current];
            }

            return null;
        }
    }

    // シナリオ開始時に渡すパラメータ
    public class BootParam
    {
        public string scenarioName;
        // 以下、ロード演出向けのパラメータ(これがnullなら演出なし)
        public string chapterCName;
        public string chapterCaption;
        public string chapterTitle;
        public string areaCaption;
        public string areaName;
        public object nextSceneParam;
        // デバッグ用
        public int debugBg;

        // シナリオ直列実行用コールバック
        public OnFinishedCallback onFinished;
        public OnFinishedCallback onStart;
        public OnEventCallback onEvent;
        public System.Boolean isTutorial;
        /// <summary>
        /// Defaults to true; the debug scene sets it to false when it starts a story.
        /// </summary>
        public bool isNoNeedToCheckSkip = true;
        public bool disableSkip;
        public bool checkLoadData;

        // シナリオ終了後の遷移シーン
        public SceneId nextSceneId = SceneId.None;

        public delegate void OnFinishedCallback();
        public delegate void OnEventCallback(string name, Command cmd, ServerInfo info);
    }
}
