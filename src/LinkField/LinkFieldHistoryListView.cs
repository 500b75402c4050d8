/*
 * Controls the slide-out panel listing past fields, five per row. Reload builds the scroll list
 * from the highest past field number. Tapping a field number requests that field's grid from the
 * server, redraws the main grid with it, closes the panel if it is open, and shows the reload
 * button group, whose visibility isShownOldField reports. The reload button calls the action given
 * to Init, and slide taps are ignored while a slide tween is running, until OnFinishSlideInOut.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Commons;
using UnityEngine;

namespace LinkField
{
    /// <summary>
    /// グリッド過去バナー制御クラス
    /// </summary>
	public class LinkFieldHistoryListView : MonoBehaviour
	{
        // パブリックパラメータ
        internal bool isOpened
        {
            get
            {
                return this._isOpened;
            }
            private set
            {
                this.backKey.enabled = value;	// クリアではなくドロップリストボタンにバックキーが発動しているのでその対処
                this._isOpened = value;
            }
        }

        // Inspectorパラメータ
        [SerializeField]
        private LinkFieldGridParent mainField = null;
        [SerializeField]
        private TweenPosition posAnim = null;
        [SerializeField]
        private UIScrollView scrollView = null;
        [SerializeField]
        private GameObject prefab = null;
        [SerializeField]
        private UIBackKeyBinding backKey = null;

        // パラメータ
        private bool _isOpened = false;
        private bool isSlidingNow = false;
        /// <summary>
        /// The list is rebuilt only when this number changes. It starts at 0, so an Init with 0
        /// builds nothing.
        /// </summary>
        private int oldFieldMaxNo = 0;

        internal bool isShownOldField
        {
            get
            {
                return this.reloadButtonGroup.activeSelf;
            }
        }

        [SerializeField]
        private GameObject reloadButtonGroup = null;
        private Action onTapReloadButton = null;

        /// <summary>
        /// The reload group is hidden and the panel marked closed before the list is built.
        /// </summary>
        internal void Init(int oldFieldMaxNo, Action onTapReloadButton)
        {
            this.onTapReloadButton = onTapReloadButton;
            this.HideReloadButtonGroup();
            this.isOpened = false;
            this.Reload(oldFieldMaxNo);
        }

        internal void Reload(int oldFieldMaxNo)
        {
            if (this.oldFieldMaxNo == oldFieldMaxNo)
            {
                return;
            }
            this.oldFieldMaxNo = oldFieldMaxNo;

            // One item per row of five, holding each row's first number. For example,
            // oldFieldMaxNo 12 gives [1, 6, 11], three rows.
            List<int> list = Enumerable.Range(1, oldFieldMaxNo).Where(i => i % 5 == 1).ToList();
            ScrollViewUtility.SetScrollView(this.scrollView, this.prefab, list, new UIScrollContent.OnInitializeItem(OnInitializeItem), 10);
        }

        private void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
        {
            // Row realIdx starts at realIdx × 5 + 1, so row 2 covers fields 11 to 15, and buttons
            // above oldFieldMaxNo are hidden by the row prefab.
            obj.GetComponent<LinkFieldHistoryButtonsPrefab>().Init(realIdx * 5 + 1, oldFieldMaxNo, historyFieldNo =>
            {
                ProtocolService.DefaultService request = new ProtocolService.DefaultService();
                request.url = "linkfield/grid/";
                // The same start and end field requests exactly one field.
                request.request.param.Add("sfield", historyFieldNo);
                request.request.param.Add("efield", historyFieldNo);
                request.onRecieveResponse += (response) => 
                {
                    Dictionary<string, object> dict = response.responseObject.param;

                    object fields;
                    if (dict.TryGetValue("fields", out fields))
                    {
                        // Only the first returned field is used. The main grid is redrawn without
                        // a tap callback, so its cells stay untappable while an old field is
                        // shown.
                        var status = new LinkFieldData.Status((fields as object[])[0] as IDictionary<string, object>);
                        this.mainField.Reload(status.nowField, status, null);
                    }

                    // The panel is closed only if open, then the reload group is shown so the
                    // player can return to the current field.
                    if (isOpened)
                    {
                        OnTapSlideInOutButton();
                    }
                    reloadButtonGroup.SetActive(true);
                    return;
                };
                ProtocolManager.Request(request);
            });
        }

        internal void HideReloadButtonGroup()
        {
            this.reloadButtonGroup.SetActive(false);
        }

        //Eventから呼ばれる
        public void OnTapReloadButton()
        {
            if (this.onTapReloadButton != null)
            {
                this.onTapReloadButton();
            }
        }

        //TweenのEventから呼ばれる
        public void OnTapSlideInOutButton()
        {
            // Taps during a running slide are dropped; OnFinishSlideInOut clears the flag when the
            // tween ends.
            if (isSlidingNow)
            {
                return;
            }

            // The tween is enabled before playing it in either direction.
            this.posAnim.enabled = true;
            if (isOpened)
            {
                posAnim.PlayReverse();
                isOpened = false;
            }
            else 
            {
                posAnim.PlayForward();
                isOpened = true;
            }
            isSlidingNow = true;
        }

        //TweenのEventから呼ばれる
        public void OnFinishSlideInOut()
        {
            isSlidingNow = false;
        }
	}
}
