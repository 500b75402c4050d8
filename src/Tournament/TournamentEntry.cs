/*
 * Drives the tournament entry panel, from asset loading through area choice to the entry request.
 * IsReady queues the background and banner assets and returns false; OnLoadAsset applies the
 * background and reports readiness. Picking an area stores it in selectArea and opens the confirm
 * popup, and a "yes" answer calls OnEntry to send tournament/entry. OnReceiveProtocol either
 * routes to party editing, which resends the entry with partysetup, or replaces tdata. It then
 * shows the reject popup or switches to the home content. selectArea and tdata are the state
 * shared across these steps.
 */
using System.Collections.Generic;

namespace Tournament {
	public class TournamentEntry : TournamentPanel {
		[UnityEngine.SerializeField]
		AssetBundleLoader loader;

		[UnityEngine.SerializeField]
		UITexture bgTexture;

		[UnityEngine.SerializeField]
		EntryConfirm confirmPopup;

		[UnityEngine.SerializeField]
		Help helpPopup;

		[UnityEngine.SerializeField]
		PastTitle pastTitlePopup;

		[UnityEngine.SerializeField]
		UnityEngine.GameObject msgLabel1;

		[UnityEngine.SerializeField]
		UnityEngine.GameObject msgLabel2;

		[UnityEngine.SerializeField]
		UILabel remainLabel;

        [UnityEngine.SerializeField]
        UnityEngine.GameObject maskPanel;

        [UnityEngine.SerializeField]
        UILabel titleMessage;

        [UnityEngine.SerializeField]
        UITexture texture;

        [UnityEngine.SerializeField]
        EntryRejectPopup entryRejectPopup;

        [UnityEngine.SerializeField]
        ImageLoader imgLoader;

        [UnityEngine.SerializeField]
        AreaSelect areaSelect;

        AreaData selectArea;

        /// <summary>
        /// This always returns false after queuing the background and every non-empty area banner
        /// path. The loading overlay shown here is hidden by OnLoadAsset, which then calls
        /// OnShowReady.
        /// </summary>
        public override bool IsReady() {
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);

			loader.Clear();
			loader.Add("common_bg/common_bg_7");
			foreach (var areaData in tdata.area_list) {
				if (!string.IsNullOrEmpty(areaData.banner_asset_path)) {
					loader.Add(areaData.banner_asset_path);
				}
			}
			loader.Load();

			return false;
		}

		public void OnLoadAsset() {
			MonoSingleton<SceneManager>.instance.HideLoading();

			// The asset key must match the path added in IsReady, or the cast gives null.
			bgTexture.mainTexture = loader.LoadObject("common_bg/common_bg_7", "bg") as UnityEngine.Texture2D;

			OnShowReady();
		}

		public override void OnActive() {
			maskPanel.SetActive(tdata.disableTournament);
			// Setting remainTime to -1 makes the following Update see a change and redraw the
			// labels even when the remaining time equals the stored value.
			remainTime = -1;
			Update();

            texture.gameObject.SetActive(false);

            if (!string.IsNullOrEmpty(tdata.imgPos))
            {
                // x stays 0 and only y moves. Text that is not an integer throws here.
                texture.transform.localPosition = new UnityEngine.Vector3 (0, int.Parse (tdata.imgPos));
            }

            if (!string.IsNullOrEmpty(tdata.titleMessage))
            {
                titleMessage.text = tdata.titleMessage;
            }

            if (!string.IsNullOrEmpty(tdata.imgUrl))
            {
                StartCoroutine(DownloadImage(tdata.imgUrl, texture));
            }
        }

        /// <summary>
        /// Requests the URL built from the protocol domain and the filtered path. On a network or
        /// HTTP error it only logs. The texture was hidden in OnActive and becomes visible only
        /// once a decoded texture is non-null.
        /// </summary>
        private System.Collections.IEnumerator DownloadImage(string url, UITexture texture)
        {
            UnityEngine.Texture2D tex = null;
            using (UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequestTexture.GetTexture(string.Format("{0}{1}", MonoSingleton<ProtocolManager>.instance.GetDomain(), CommonURL.Filter(url))))
            {
                yield return www.SendWebRequest();
                if (www.isNetworkError || www.isHttpError)
                {
                    UnityEngine.Debug.LogError("www Error:" + www.error);
                }
                else
                {
                    tex = ImageLoader.GetTexture2DFromBytes(www.downloadHandler.data);
                }
            }
            if (tex != null)
            {
                texture.gameObject.SetActive(true);

                // 画像反映
                texture.mainTexture = tex;
                texture.MakePixelPerfect();
            }
        }

        long remainTime;

		void Update() {
			// The labels are redrawn only when the remaining seconds differ from the last stored
			// value.
			long time = GetRemainTime();
			if (time != remainTime) {
				remainTime = time;
				if (remainTime > 0) {
					msgLabel1.SetActive(true);
					msgLabel2.SetActive(false);
					// For example, 3661 seconds becomes 3721; 3721/3600 gives h=1 and 121/60 gives
					// m=2, so the label shows "01:02".
					time = remainTime + 60; //切り上げで対応
					long h = (time / 3600);
					long m = ((time) % 3600 / 60);
					remainLabel.text = string.Format("{0:00}:{1:00}", h, m);
				}
				else {
					msgLabel1.SetActive(false);
					msgLabel2.SetActive(true);
				}
			}
		}

		public void OnPressEntry() {
        }

        public void OnPressHelp() {
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Tips, new Tips.BootParam(Tips.CONTENT.TOURNAMENT, null, false));
		}

		void OnEntryCallback(object obj) {
			// Only a "yes" answer with a chosen area whose aid is non-zero continues; any other
			// answer leaves the area list open.
			if (obj != null && obj.ToString() == "yes" && selectArea != null && selectArea.aid != 0) {
                // 選択エリア一覧画面を閉じる
                areaSelect.gameObject.SetActive(false);
				OnEntry();
			}
		}

		/// <summary>
		/// Requires selectArea to be set, since its aid is sent along with the tournament id.
		/// setuped adds partysetup=1 when the entry is resent after party editing. The overlay
		/// shown at the end is hidden first thing in OnReceiveProtocol.
		/// </summary>
		public void OnEntry(bool setuped = false) {
			var instance = new ProtocolService.DefaultService();
			instance.url = "tournament/entry/";
			instance.onRecieveResponse += OnReceiveProtocol;
            instance.request.param.Add("aid", selectArea.aid.ToString());
            instance.request.param.Add("tid", Tournament.tournamentID);
			if (setuped) {
				instance.request.param.Add("partysetup", "1");
			}
			instance.isLoading = false;
			ProtocolManager.Request(instance);

			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}

		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service) {
			MonoSingleton<SceneManager>.instance.HideLoading();
			
			object outval;
			// A partysetup value of 1 means party editing is required first. OnFinishedPartyEdit
			// then resends through OnEntry(true), and tdata is left unchanged on this path.
			if (service.responseObject.param.TryGetValue("partysetup", out outval)) {
				int value = int.Parse(outval.ToString());
				if (value == 1) {
					parent.TournamentPartyEdit(OnFinishedPartyEdit, selectArea);
					return;
				}
			}

			// view_type=0の時はエントリー条件を満たしてない
			tdata = new TournamentData(service.responseObject.param);
			// The response replaces tdata entirely and is passed to UpdateData before the view is
			// chosen.
			UpdateData(tdata);

            if (tdata.view_type == 0)
            {
                string areaName = selectArea.name;
                // 都道府県なら()内不要
                if (areaName.IndexOfAny(new char[] { '(', '（'}) != -1)
                {
                    // The name is cut at the first ASCII or full-width opening parenthesis, so
                    // "A(B)" becomes "A".
                    areaName = areaName.Substring(0, areaName.IndexOfAny(new char[] {'(', '（'}));
                }
                entryRejectPopup.Show(Localization.Format("TNMT_AREA_FORMAT", areaName), tdata.ng_reason);
			}
			else {
				SetContent(TournamentPanel.CONTENT.HOME);
			}
		}

		private void OnFinishedPartyEdit() {
			OnEntry(true);
		}

        public void OnPressPastRanking() {
            pastTitlePopup.Show(this.tdata);
        }

        public void OnCloseEntryRejectPopup()
        {
            entryRejectPopup.Hide();
        }

        /// <summary>
        /// The callback runs when AreaSelect reports a pick. It stores selectArea, which
        /// OnEntryCallback and OnEntry read later, and opens the confirm popup only for a non-zero
        /// aid.
        /// </summary>
        public void OnPreessAreaSelectButton()
        {
            // エリア選択で受け取ったデータをconfirmに設定
            areaSelect.Init(loader, imgLoader, (AreaData areaData) =>
            {
                selectArea = areaData;
                if (selectArea != null && selectArea.aid != 0)
                {
                    confirmPopup.setSelectedAreaData(selectArea);
                    confirmPopup.Show(this.tdata, this.OnEntryCallback);
                }
            });
            areaSelect.Show(this.tdata);
        }

        [System.Serializable]
        class EntryRejectPopup
        {
            [UnityEngine.SerializeField]
            UnityEngine.GameObject popupBase;

            [UnityEngine.SerializeField]
            UILabel areaNameLabel;

            [UnityEngine.SerializeField]
            UILabel enrtyQualificationLabel;

            public void Show(string areaName, string qualification)
            {
                areaNameLabel.text = areaName;
                enrtyQualificationLabel.text = qualification;
                popupBase.SetActive(true);
            }

            public void Hide()
            {
                popupBase.SetActive(false);
            }
        }
    }
}
