/*
 * Shows a tournament's battle history for one entry type as a popup list. Show sets the title,
 * requests the history from the server and shows a loading indicator. OnReceiveProtocol parses the
 * battle list and queues character assets for entries of that type. OnLoadAsset then builds the
 * list and opens the popup through the base Show. An item's replay or battle button closes the
 * popup with a CallbackParam carrying "replay" or "battle" and that item's data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Tournament
{
	public class TournamentHistory : TournamentPopup
	{
		/// <summary>
		/// Value handed to Close: cmd names the chosen action and data is the tapped item's history
		/// entry.
		/// </summary>
		public class CallbackParam
		{
			public string cmd = string.Empty;
			public HistoryListData data = null;

			public CallbackParam(string cmd, HistoryListData data)
			{
				this.cmd = cmd;
				this.data = data;
			}
		}

		[SerializeField]
		private AssetBundleLoader loader;

		[SerializeField]
		private UILabel titleLable;

		[SerializeField]
		private UIScrollView scrollView;
		[SerializeField]
		private UISlider slider;
		[SerializeField]
		private GameObject itemPrefab;

        [SerializeField]
        private CharacterIconBase icon;

        [SerializeField]
        private UILabel titleLabel;
        [SerializeField]
        private UILabel rankLabel;
        [SerializeField]
        private UILabel nameLabel;
        [SerializeField]
        private UILabel pointLabel;

        // 表示時に呼び出してもらうコールバック
        private UIPopup.Callback callback;

        /// <summary>
        /// Created on the first response and reused afterwards, so every item shares one
        /// loader-backed icon asset.
        /// </summary>
        private CharacterIconAsset iconAsset = null;

		[SerializeField]
		private List<SpineUtility> charas = new List<SpineUtility>();

		private ENTRYTYPE entryType = ENTRYTYPE.NOENTRY;

		/// <summary>
		/// Entries of the current entry type, in response order; realIdx from the scroll content
		/// indexes into this list.
		/// </summary>
		private List<HistoryListData> contents = new List<HistoryListData>();

		// リクエストしたリストを格納するリスト
		private List<HistoryData> historyData = new List<HistoryData>();

		#region Commons.TipMonoBehavior functions

		// ポップアップが開かれた時に呼び出される関数
		[System.ObsoleteAttribute("cannot use this function.", true)]
        public override void Show(TournamentData data, UIPopup.Callback callback)
        {
        }

        /// <summary>
        /// The data, callback and type are stored because OnLoadAsset reads them after the response
        /// and asset load finish. Types other than the three rounds throw before any request is
        /// sent.
        /// </summary>
        public virtual void Show(ENTRYTYPE type, TournamentData data, UIPopup.Callback callback)
        {
			this.tdata = data;
			this.callback = callback;
			this.entryType = type;

			switch(entryType)
			{
				case ENTRYTYPE.FIRSTROUND:	titleLable.text = "1次予選履歴";	break;
				case ENTRYTYPE.SECONDROUND:	titleLable.text = "2次予選履歴";	break;
				case ENTRYTYPE.FINALROUND:	titleLable.text = "対戦者選択";	break;
				default:
				throw new System.Exception(string.Format("InvalidParameter:{0}", entryType));
			}

            var service = new ProtocolService.DefaultService();
            service.url = "tournament/battle/history/";
            service.onRecieveResponse += OnReceiveProtocol;
			// The entry type is sent as its integer value.
			service.request.param.Add("type", ((int)entryType).ToString());
			service.request.param.Add("tid", Tournament.tournamentID);
            service.isLoading = false;
            ProtocolManager.Request(service);

            SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
        }

		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			// 前のデータを削除
			historyData.Clear();

			// 対戦リストの取得
			object qlist;
			// A missing battle_list leaves historyData empty, which later produces an empty list.
			if(service.responseObject.param.TryGetValue("battle_list", out qlist))
			{
				foreach(object q in qlist as object[])
				{
					historyData.Add(new HistoryData(q as IDictionary<string, object>));
				}
			}

            if (iconAsset == null)
            {
                iconAsset = new CharacterIconAsset(loader);
            }

            loader.Clear();

            // キャラ詳細の取得
            foreach (var history in historyData)
            {
                // Only entries of the current type are queued, matching the filter that
                // OnLoadAsset applies.
                if (history.type == entryType)
                {
                    foreach (var data in history.history_list)
                    {
						foreach (var user in data.user_list)
						{
							iconAsset.AddLoadMasterId(user.mid);
						}
                    }
                }
            }

            loader.Load(true);
		}

		// リソースの読み込みが完了した時の処理
		public void OnLoadAsset()
		{
			SceneManager.instance.HideLoading();
			gameObject.SetActive(true);

			// 今回のみ履歴表示
			contents.Clear();
			foreach(var data in historyData)
			{
				if(data.type == entryType)
				{
					foreach(var c in data.history_list)
					{
						contents.Add(c);
					}
				}
			}

			// 追加
			var sc = scrollView.GetComponent<UIScrollContent>();
			sc.ResetAll();

			scrollView.restrictWithinPanel = true;
			sc.onInitializeItem = OnInitializeItem;
			sc.minIndex = 0;
			// An empty contents list gives maxIndex -1.
			sc.maxIndex = contents.Count - 1;

			// At most 16 item objects are created. With 40 entries, 16 items exist while the
			// scroll content is given the index range 0 to 39 and onInitializeItem to fill them.
			int len = System.Math.Min(contents.Count, 16);
			for(int i = 0; i < len; i++)
			{
				GameObject obj = NGUITools.AddChild(scrollView.gameObject, itemPrefab);
				HistoryCharaIcon item = obj.GetComponent<HistoryCharaIcon>();
                item.asset = iconAsset;
				
				// The delegate calls OnPressReplay by name with the item as its argument, so
				// renaming that private method breaks the binding.
				EventDelegate ed = new EventDelegate();
				ed.target = this;
				ed.methodName = "OnPressReplay";
				ed.parameters[0].obj = item;
				EventDelegate.Set(item.replayButton.onTap, ed);

				ed = new EventDelegate();
				ed.target = this;
				ed.methodName = "OnPressBattle";
				ed.parameters[0].obj = item;
				EventDelegate.Set(item.battleButton.onTap, ed);
				// Fills each new item with entry i directly; OnInitializeItem ignores wrapIdx.
				OnInitializeItem(obj, 0, i);
			}

			sc.SortBasedOnScrollMovement();
			scrollView.ResetPosition();

			slider.value = 0;
			// The popup opens only now, once data and assets are ready, using the values saved in
			// Show.
			base.Show(tdata, callback);
		}

		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			var i = obj.GetComponent<HistoryCharaIcon>();
			// realIdx must lie in 0 to contents.Count - 1. Assigning data switches the item to
			// replay mode and fills it.
			i.data = contents[realIdx];
		}


		private void OnPressReplay(HistoryCharaIcon item)
		{
			// Passes the item's current data, which is whichever entry it last displayed.
			Close(new CallbackParam("replay", item.data));
		}

		private void OnPressBattle(HistoryCharaIcon item)
		{
			Close(new CallbackParam("battle", item.data));
		}
		#endregion

	}
}
