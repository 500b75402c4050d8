/*
 * Shows one event banner row. Data parses an event entry from a reply dictionary and queues its
 * banner bundle on the loader; Init then sets the texture, tap collider, two buttons and bottom
 * line from it. Taps pass the stored Data to whichever callbacks the owner assigned, and
 * ChangeEventScene maps the event action to a scene change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Guild
{
    public class GuildEventItem : MonoBehaviour
    {

        #region Data

        public class Data
        {
            /// <summary>
            /// Values are cast straight from the reply's integers; SHARE_EVENT is implicitly 101.
            /// DISABLE and NONE decide button state in Init rather than choosing a scene.
            /// </summary>
            public enum EVENTACTION
            {
                DISABLE = -1,
                NONE = 0,
                EVENT_QUEST = 1,
                BATTLE_TOP = 2,
                COLOSSEUM = 3,
                DIRECT_SCENEID = 100,
                SHARE_EVENT,
                ENABLE = 999,
            }

            public string eventId;
            public string imgUrl;
            public string imgTapUrl;
            /// <summary>
            /// Defaults to NONE when "evact" is absent, which hides the event button; rankAct
            /// instead defaults to ENABLE.
            /// </summary>
            public EVENTACTION evAct;
            public bool hideBorder = false;
            
            // rankingbutton action. vacant default ENABLE
            public EVENTACTION rankAct = EVENTACTION.ENABLE;

            // add event sub action (ex. quest ids)
            public List<string> subIds = new List<string>();


            public Data(AssetBundleLoader loader, IDictionary<string, System.Object> data)
            {
                System.Object obj;

                // заполнить событие ид
                if (data.TryGetValue("evid", out obj))
                {
                    // eventId must be numeric because it is parsed to build the banner bundle
                    // name; a non-numeric id makes int.Parse throw here and again in Init.
                    eventId = obj.ToString();

                    // add asset
                    loader.Add(Commons.AssetBundleNameUtility.GetEventLargeBanner(int.Parse(eventId), 0));
                }

                // получить URL-адрес изображения
                if (data.TryGetValue("imgurl", out obj))
                    imgUrl  = obj.ToString();

                // получить URL-адрес нажатия на изображение
                if (data.TryGetValue("imgtapurl", out obj))
                    imgTapUrl   = obj.ToString();

                // действие относительно события
                if (data.TryGetValue("evact", out obj))
                    evAct         = (EVENTACTION)int.Parse(obj.ToString());

                // A number outside the enum still casts without error; Init then treats it like
                // ENABLE and ChangeEventScene ignores it.
                if (data.TryGetValue("rankact", out obj))
                    rankAct = (EVENTACTION)int.Parse(obj.ToString());

                if (data.TryGetValue("subids", out obj))
                {
                    // subids must arrive as an object array; any other type throws
                    // InvalidCastException.
                    foreach (System.Object s in (object[])obj)
                    {
                        subIds.Add(s.ToString());
                    }
                }
            }

            /// <summary>
            /// Only EVENT_QUEST, BATTLE_TOP, COLOSSEUM, DIRECT_SCENEID and SHARE_EVENT change
            /// scene; every other action does nothing.
            /// </summary>
            public void ChangeEventScene()
            {
                if (EVENTACTION.EVENT_QUEST == evAct)
                {
                    EventQuestBootParam param = new EventQuestBootParam();
                    param.isSpecialQuest = false;
                    MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.EventQuestSelect, param);
                }
                else if (EVENTACTION.BATTLE_TOP == evAct)
                {
                    MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.BattleTop);
                }
                else if (EVENTACTION.COLOSSEUM == evAct)
                {
                    MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Colosseum);
                }
                else if (EVENTACTION.DIRECT_SCENEID == evAct)
                {
                    // DIRECT_SCENEID takes the scene number from the first sub id, e.g. subids
                    // ["12"] changes to (SceneId)12. An empty list or an empty first entry does
                    // nothing.
                    if (0 < subIds.Count
                        && !string.IsNullOrEmpty(subIds[0]))
                    {
                        MonoSingleton<SceneManager>.instance.ChangeScene((SceneId)int.Parse(subIds[0]));
                    }
                }
                else if (EVENTACTION.SHARE_EVENT == evAct)
                {
                    MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.ShareEvent);
                }
            }
        }

        #endregion

        // events
        public delegate void OnTapCallback(Data data);
        public OnTapCallback onTapBanner;
        public OnTapCallback onTapRanking;
        public OnTapCallback onTapEvent;

        // child items
        [SerializeField]
        private UITexture bannerTexture;
        [SerializeField]
        private Commons.LongTap bannerTap;

        [SerializeField]
        private Commons.LongTap rankingBtn;
        [SerializeField]
        private Commons.LongTap eventBtn;

        [SerializeField]
        private GameObject bottomLine;

        // inner values
        private string imageUrl;
        /// <summary>
        /// Set by Init and passed to every tap callback; it is null until Init runs.
        /// </summary>
        private Data _data;

        // func

        public void Init(AssetBundleLoader loader,
             ImageLoader imageLoader,
             Data data)
        {
            _data = data;

            // Cleared first so a reused item never keeps an earlier banner. A non-empty imgUrl
            // takes priority over the bundled banner; with no URL and no loader the texture stays
            // empty.
            bannerTexture.mainTexture = null;
            if (!string.IsNullOrEmpty(data.imgUrl)) {
                imageLoader.LoadTexture(bannerTexture, data.imgUrl);
            } else if (null != loader) {
                bannerTexture.mainTexture = loader.LoadObject(Commons.AssetBundleNameUtility.GetEventLargeBanner(
                    int.Parse(data.eventId), 0
                    ), data.eventId.ToString()) as Texture2D;
                bannerTexture.MakePixelPerfect();
            }

            // taps
            bannerTap.GetComponent<BoxCollider>().enabled = !string.IsNullOrEmpty(data.imgTapUrl);

            // action
            if (Data.EVENTACTION.NONE == data.evAct)
            {
                // NONE hides the button, DISABLE shows it disabled, and every other value shows it
                // enabled; the ranking button below follows the same rule.
                eventBtn.gameObject.SetActive(false);
            }
            else if (Data.EVENTACTION.DISABLE == data.evAct)
            {
                eventBtn.gameObject.SetActive(true);
                eventBtn.isEnabled = false;
            }
            else
            {
                eventBtn.gameObject.SetActive(true);
                eventBtn.isEnabled = true;
            }

            // action
            if (Data.EVENTACTION.NONE == data.rankAct)
            {
                rankingBtn.gameObject.SetActive(false);
            }
            else if (Data.EVENTACTION.DISABLE == data.rankAct)
            {
                rankingBtn.gameObject.SetActive(true);
                rankingBtn.isEnabled = false;
            }
            else
            {
                rankingBtn.gameObject.SetActive(true);
                rankingBtn.isEnabled = true;
            }

            // line
            bottomLine.SetActive(!data.hideBorder);
        }


        public void OnTapBanner()
        {
            // Each tap handler does nothing while its callback is unassigned.
            if (null != onTapBanner)
                onTapBanner(_data);
        }

        public void OnTapRanking()
        {
            if (null != onTapRanking)
                onTapRanking(_data);
        }
        public void OnTapEvent()
        {
            if (null != onTapEvent)
                onTapEvent(_data);
        }
    }
}
