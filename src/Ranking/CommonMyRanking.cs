/*
 * Shows the player's own rankings for a term chosen by toggles, each named by its numeric id.
 * Reload turns the active id into term, year and month and requests data. OnReceiveProtocol
 * rebuilds a flat list of headers, borders and records, fills the recycled scroll view, syncs the
 * toggles and opens the popup on first display. The pager is set up once, from the first response.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Ranking
{
	// マイランキング表示用
	public class CommonMyRanking : RankingPopup
	{
		[SerializeField]
		private UIScrollView scrollView;
		[SerializeField]
		private GameObject itemPrefab;
		[SerializeField]
		private List<UIToggle> toggles = new List<UIToggle>();
		[SerializeField]
		private UISlider slider;
		[SerializeField]
		private GameObject historyPanel;

		private UIPopup.Callback callback;
		private List<MyRankItem.ItemInfo> contents = new List<MyRankItem.ItemInfo>();
		private CategoryMyData myData = null;
		/// <summary>
		/// Starts as a total term; UpdateTermInfo overwrites it before each request.
		/// </summary>
		private TermInfoData termInfo = new TermInfoData(TERMTYPE.TOTAL, COLORINEANRANK_CATEGORY_ID.COLORINEANRANK_TOTAL, 0, 0); //default
		private int activeToggle = 0;
		private bool pagerInited = false;

        public void OnValueChange(UIToggle toggle)
		{
			// Only a toggle turning on matters, and it reloads only when its id differs from the
			// current one.
			if( toggle.value )
			{
				int param = int.Parse( toggle.name );
				if( activeToggle != param )
				{
					activeToggle = param;
					Reload();
				}
			}
		}

        // 使用禁止
        [Obsolete("cannot use this function.", true)]
        public override void Show(UIPopup.Callback callback)
        {
        }

        /// <summary>
        /// Resets to toggle 0 before requesting; the popup itself opens when the reply arrives.
        /// </summary>
        public virtual void Show(CommonRanking.Param param, UIPopup.Callback callback)
		{
			this.callback = callback;
			activeToggle = 0;
			Reload ();
		}

		// TOGGLES IDの番号でTERMTYPEを決める処理
		private void UpdateTermInfo()
		{
			// Id 0 uses firstDay's month, 1 the total term and 2 currentDay's month; a missing day
			// gives year and month 0, and an id with no matching toggle leaves termInfo unchanged.
			foreach( UIToggle toggle in toggles)
			{
				
				if( activeToggle == int.Parse( toggle.name ) )
				{
					switch( activeToggle )
					{
					case 0:
						termInfo.term = TERMTYPE.MONTH;
						if( firstDay != null)
						{
							termInfo.year = firstDay.year;
							termInfo.month = firstDay.month;
						}
						else
						{
							termInfo.year = 0;
							termInfo.month = 0;
						}
						break;
					case 1: // 総合
						termInfo.term = TERMTYPE.TOTAL;
						termInfo.year = 0;
						termInfo.month = 0;
						break;
					case 2: // 月間
						termInfo.term = TERMTYPE.MONTH;
						if( currentDay != null)
						{
							termInfo.year = currentDay.year;
							termInfo.month = currentDay.month;
						}
						else
						{
							termInfo.year = 0;
							termInfo.month = 0;
						}
						break;
					default:
						break;
					}
					break;
				}
			}
		}

		protected override void Reload()
		{
			UpdateTermInfo();
			var service = new ProtocolService.DefaultService();

			service.url = "ranking/category/mine/";
			service.onRecieveResponse += this.OnReceiveProtocol;
			// Category is fixed to the total category and day to 1; only term, year and month
			// vary.
			service.request.param.Add("category", ((int)CategoryInfo.CATEGORY_TYPE.CATEGORY_TOTAL).ToString());
			service.request.param.Add("term", ((int)termInfo.term).ToString());
			service.request.param.Add("year", termInfo.year.ToString());
			service.request.param.Add("month", termInfo.month.ToString());
			service.request.param.Add("day", "1");
			service.isLoading = false;
			ProtocolManager.Request(service);

			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
		}

		public void OnReceiveProtocol( ProtocolService.ProtocolServiceBase service )
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0f, false);

			myData = new CategoryMyData(service.responseObject.param);

			// The pager is built from the first reply's term list only.
			if( !pagerInited )
			{
				InitPager( myData.term_list );
				pagerInited = true;
			}

			// Visibility is read before activation so base.Show runs only when the popup was
			// hidden.
			bool shown = this.gameObject.activeSelf;
			this.gameObject.SetActive( true );

			// The history panel shows only for toggle 2.
			historyPanel.SetActive( activeToggle == 2 );

			contents.Clear();
			this.SetListPrefabs( myData.type_list );

			UIScrollContent content = scrollView.GetComponent<UIScrollContent>();
			content.ResetAll();

			scrollView.restrictWithinPanel = true;

			content.onInitializeItem = this.OnInitializeItem;
			content.minIndex = 0;
			// Index range covers all content; with an empty list maxIndex is -1.
			content.maxIndex = contents.Count - 1;

			// At most 20 item objects are created and recycled; 45 entries still get 20 rows,
			// first filled with realIdx 0 to 19.
			int length = Math.Min( contents.Count, 20 );
			for( int count = 0; count < length; count++ )
			{
				GameObject item = NGUITools.AddChild( scrollView.gameObject, itemPrefab );
				OnInitializeItem( item, 0, count );
			}

			content.SortBasedOnScrollMovement();
			scrollView.ResetPosition();
			slider.value = 0;

			bool flag = false;
			// Turns on the toggle matching activeToggle, or the first toggle if none matches.
			foreach( UIToggle toggle in toggles )
			{
				if( int.Parse( toggle.name ) == activeToggle )
				{
					toggle.value = true;
					flag = true;
					break;
				}
			}
			if(! flag )
			{
				toggles[0].value = true;
			}

			if(! shown )
				base.Show(this.callback);

			UpdatePager();
		}

		private void SetListPrefabs(List<TypeListData> listData)
		{
			// isFirst carries across groups, so a record's last flag is false only right after a
			// header. POINT with two subs followed by a default group with one sub gives header,
			// record false, record true, border, header, record false, then the closing border and
			// NONE item.
			bool isFirst = false;
			foreach( TypeListData typeList in listData )
			{
				COLRANKTYPE type = (COLRANKTYPE)typeList.type;
				switch( type )
				{
				case COLRANKTYPE.POINT: // 対人。タイトル処理を「入れて、出す」有り
					contents.Add( new MyRankItem.ItemInfo(MyRankItem.TYPE.HEADER, COLRANKTYPE.NONE, Localization.Get("RKG_NAME_COLOSSEUM"), null, false) );
					isFirst = true;
					foreach( SubTypeListData sub in typeList.sub_type_list)
					{
						contents.Add( new MyRankItem.ItemInfo(MyRankItem.TYPE.RECORD, (COLRANKTYPE)typeList.type, EnumExtention.ToText((COLRANKTYPE)typeList.type), sub, !isFirst) );
						isFirst = false;
					}
					contents.Add( new MyRankItem.ItemInfo(MyRankItem.TYPE.BORDER, COLRANKTYPE.NONE, null, null, false) );
					// The POINT group ends by opening the maniac header that the next group's
					// records fall under.
					contents.Add( new MyRankItem.ItemInfo(MyRankItem.TYPE.HEADER, COLRANKTYPE.NONE, Localization.Get("RKG_NAME_MANIAC"), null, false) );
					isFirst = true; // 狂、からisFirstを戻す
					break;
				case COLRANKTYPE.ATTR: // 対冠、対色
				case COLRANKTYPE.PRIEST:
					contents.Add( new MyRankItem.ItemInfo(MyRankItem.TYPE.BORDER, COLRANKTYPE.NONE, null, null, false) );
					contents.Add( new MyRankItem.ItemInfo(MyRankItem.TYPE.HEADER, COLRANKTYPE.NONE, EnumExtention.ToText((COLRANKTYPE)typeList.type), null, false) );
					isFirst = true;
					foreach( SubTypeListData sub in typeList.sub_type_list)
					{
						// ATTR and PRIEST records take each sub entry's own title.
						contents.Add( new MyRankItem.ItemInfo(MyRankItem.TYPE.RECORD, (COLRANKTYPE)typeList.type, sub.title, sub, !isFirst) );
						isFirst = false;
					}
					break;
				default:
					foreach( SubTypeListData sub in typeList.sub_type_list)
					{
						contents.Add( new MyRankItem.ItemInfo(MyRankItem.TYPE.RECORD, (COLRANKTYPE)typeList.type, EnumExtention.ToText((COLRANKTYPE)typeList.type), sub, !isFirst) );
						isFirst = false;
					}
					break;
				}
			}
			// The list always ends with a border and a NONE item, even when no groups arrive.
			contents.Add( new MyRankItem.ItemInfo(MyRankItem.TYPE.BORDER, COLRANKTYPE.NONE, null, null, false) );
			contents.Add( new MyRankItem.ItemInfo(MyRankItem.TYPE.NONE, COLRANKTYPE.NONE, null, null, false) );
		}

		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			MyRankItem item = obj.GetComponent<MyRankItem>();
			// realIdx indexes contents directly.
			item.Init(contents[realIdx]);
		}

	}
}
