/*
 * Shows the present box as a recycled scroll list, fetches its contents from the server and lets
 * the player receive or sell entries. A server response in OnResponseIndex fills itemsOrg.
 * executeSort then sorts and filters it into items, and RendererItemPanel hands items to the
 * scroll view utility, which calls OnInitializeItem for each visible row. Every receive,
 * receive-all, sell and index request routes its reply back through OnResponseIndex, so the list
 * is always rebuilt from the server's answer. Sell mode adds a selection count and total price
 * that OnClickSellItem, ClearSellSelectStatus and RendererItemPanel keep in step with the selected
 * flags on the items.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace PresentBox
{
	public class PresentScrollView : MonoBehaviour
	{
		#region DECLARE_VARIABLES
		[SerializeField]
		UIScrollView view;
		
		[SerializeField]
		UIScrollContent viewContent;

		[SerializeField]
		UIScrollBar scrollBar;

		[SerializeField]
		UILabel totalLabel;
		
		[SerializeField]
		GameObject itemPrefab;

		/// <summary>
		/// Passed to SetScrollView as its cache count for row objects.
		/// </summary>
		[SerializeField]
		int numCacheItem = 12;

		[SerializeField]
		private Present processRoot;

		[SerializeField]
		string protocolUrl;

		[SerializeField]
		string receiveName;

        /// <summary>
        /// Backing field for loaders; null until the property is first read.
        /// </summary>
        private BonusData.Loaders _loaders = null;

        private BonusData.Loaders loaders
        {
            get
            {
                // Fetched from processRoot on first access and then reused for every later item
                // and row.
                if(_loaders == null)
                {
                    _loaders = processRoot.GetLoaders();
                }
                return _loaders;
            }
        }

		[SerializeField]
		PresentItem.MODE panelMode;

		[SerializeField]
		GameObject commonPanel;

		/// <summary>
		/// Scroll bar value saved before a request so the list can return to the same spot after
		/// the reply re-renders it; 0 means reset to the top.
		/// </summary>
		private float currentPosition = 0;

        /// <summary>
        /// Sorted and filtered view that the scroll list shows; executeSort replaces it with a new
        /// list built from itemsOrg.
        /// </summary>
        private List<PresentData.Item> items = new List<PresentData.Item>();
        /// <summary>
        /// Unfiltered items from the last response; every sort or filter starts again from this
        /// list.
        /// </summary>
        private List<PresentData.Item> itemsOrg = new List<PresentData.Item>();
        private List<PresentData.ItemLimitOver> limitOverItems = new List<PresentData.ItemLimitOver>();

        /// <summary>
        /// Cap on selected items in sell mode; the server's "sellmax" option can override it.
        /// </summary>
        private int sellCountMax = 25;
        private bool firstResponse = true;

    	//Sort用のデータ
    	[SerializeField]
    	PresentSortMenu _sortMenu;
    	[SerializeField]
        PresentSortMenu.TYPE _sortType;
    	/// <summary>
    	/// The sort and filter properties are set only through SetSortSettings, which re-sorts and
    	/// redraws after changing them.
    	/// </summary>
    	internal PresentSortMenu.TYPE SortType
        {
    		get{return _sortType;}
    		private set{
    			_sortType = value;
            }
    	}

        [SerializeField]
        Commons.SortOrderButton.ORDER _sortOrder;
        internal Commons.SortOrderButton.ORDER SortOrder
        {
            get{return _sortOrder;}
            private set{
            	_sortOrder = value;
            }
        }
        [SerializeField]
        PresentCategoryFilterButton.CATEGORY _sortFilter;
        internal PresentCategoryFilterButton.CATEGORY SortFilter
		{
			get{return _sortFilter;}
			private set{
				_sortFilter = value;
			}
		}
		[SerializeField]
		UILabel labelSortFilter;
        /// <summary>
        /// Upper bound on ids sent by RequestGetItems.
        /// </summary>
        const int MAXITEMCOUNT = 100;


		//ソート用のデータ
		internal IEnumerable<Definition.CharacterRarity> cardRares = null;
		internal IEnumerable<Definition.SkillRarity> skillRares = null;
		internal IEnumerable<Definition.ATTR> attrs = null;

		const Definition.CharacterRarity minCharRare = Definition.CharacterRarity.HN;
		const Definition.CharacterRarity maxCharRare = Definition.CharacterRarity.GOD;
		const Definition.SkillRarity minSkillRare = Definition.SkillRarity.B_PLUS;


		//今いくつあるか
		public int ItemCount
		{
			get{return items.Count;}
		}

		[SerializeField]
		NoticeNumPrefab selfNum;
		[SerializeField]
		NoticeNumPrefab otherNum;

		/// <summary>
		/// Groups the sprite and label of the sell/receive toggle button so SetSellMode can restyle
		/// both.
		/// </summary>
		[Serializable]
		class ChangeSellModeButtonUI
		{
			[SerializeField]
			internal UISprite sprite;
			[SerializeField]
			internal UILabel label;
		}
		[SerializeField]
		ChangeSellModeButtonUI changeSellModeButtonUI;

		[SerializeField]
		GameObject recvFooter;
		[SerializeField]
		GameObject sellFooter;

		[SerializeField]
		UILabel selCountLabel;
		[SerializeField]
		UILabel totalGranLabel;
		/// <summary>
		/// Running sum of prices and count of items selected for sale; OnClickSellItem,
		/// ClearSellSelectStatus and RendererItemPanel keep these matching the selected flags.
		/// </summary>
		private int sellTotalGran;
		private int sellCount;

		[SerializeField]
		PresentSellPopup sellPopup;

		[SerializeField]
		UITable naviTable;

		[SerializeField]
		UILabel sellNaviLabel;
		#endregion


		#region API_METHOD
		public delegate void OnClickPackOpen(PresentData.Item item);
		public OnClickPackOpen onClickPackOpen;

        /// <summary>
        /// Marks this panel active on processRoot, then sizes the clip region for the mode. History
        /// gets 740 and other modes 620, each with a scroll bar 40 shorter. It then binds items to
        /// the scroll view and restores or resets the scroll position.
        /// </summary>
        public void RendererItemPanel()
        {
        	processRoot.SetActive(this);


        	commonPanel.gameObject.SetActive(panelMode != PresentItem.MODE.HISTORY);

            view.restrictWithinPanel = true;
            view.disableDragIfFits = true;

            //本数分のセットアップ
            if(panelMode == PresentItem.MODE.HISTORY)
            {
                view.GetComponent<UIPanel>().baseClipRegion
                     = new Vector4(0, 0, 520, 740);
                scrollBar.GetComponent<UISprite>().height = 700;
            }
            else
            {
                view.GetComponent<UIPanel>().baseClipRegion
                     = new Vector4(0, 0, 520, 620);
                scrollBar.GetComponent<UISprite>().height = 580;

                // A re-render drops any sale selection, so the flags on every original item are
                // cleared before the counters are zeroed below.
                if(0 < this.sellCount)
                {
	                //選択している数が0以上だったら、itemsOrg全部falseにする
	                foreach(var item in itemsOrg)
                    {
	                    item.selected = false;
                    }
                }

                this.sellTotalGran = 0;
                this.sellCount = 0;
                UpdateSellSelectStatus();
            }

        	//Utilityへのセットアップ呼び出し
        	Commons.ScrollViewUtility.SetScrollView<PresentData.Item>(
        		this.view, this.itemPrefab, this.items, OnInitializeItem, numCacheItem);

        	if(totalLabel)
        	{
	        	totalLabel.text = Localization.Format(
                    "PRESENT_UNRECEIVE_COUNT_FORMAT", items.Count.ToString());
            }
            // A saved position is used only while the scroll bar's collider is enabled; otherwise
            // it falls back to 0 before being applied, and it is cleared afterwards so the next
            // render starts at the top.
            if (0 != currentPosition)
            {	
            	if(!scrollBar.isColliderEnabled)
                {
                    currentPosition = 0;
                }

                scrollBar.value = currentPosition;
                view.UpdatePosition();
                currentPosition = 0;
            }
            else
            {
                view.ResetPosition();
            }
    	}

        /// <summary>
        /// Empties both lists and the content container before a new response fills them.
        /// </summary>
        public void ClearContent()
        {
            viewContent.ResetAll();
            items.Clear ();
            itemsOrg.Clear();
        }
        
        /// <summary>
        /// Scroll view callback for each visible row; realIdx indexes items. Only NORMAL mode rows
        /// are clickable, and the handler depends on whether sell mode is on.
        /// </summary>
        public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
        {
            var item = obj.GetComponent<PresentItem>();
            if (panelMode == PresentItem.MODE.NORMAL)
            {
                // アイテム売却選択モードなら
                if (isSellMode) item.onClick = OnClickSellItem;
                else item.onClick = OnClickPresent;
            }
            else item.onClick = null;
            item.Init(loaders, panelMode, items[realIdx], this.isSellMode);
        }
        /// <summary>
        /// Reuses the cached list without a server call when not forced, the list is non-empty and
        /// the panel is in NORMAL mode. Otherwise it requests the index and handles the reply in
        /// OnResponseIndex.
        /// </summary>
        public void RequestIndex(bool force_reset = false)
        {
            
            if (!force_reset && 0 != ItemCount && panelMode == PresentItem.MODE.NORMAL)
            {
                SetSortAndFilterName();
                RendererItemPanel();
                SetSellMode(this.isSellMode, true);
                return;
            }
            ProtocolService.DefaultService service = new ProtocolService.DefaultService();
            service.url = protocolUrl;
            service.onRecieveResponse += OnResponseIndex;
            processRoot.requestProtocol(service);
        }

        /// <summary>
        /// Rebuilds all state from a server reply. It reads items under receiveName, then
        /// over-limit entries, counters and the pack flag, then sorts and filters. It opens a popup
        /// when entries could not be received and applies server options last.
        /// </summary>
        public void OnResponseIndex(ProtocolService.ProtocolServiceBase service)
        {
            ClearContent();

            System.Collections.Generic.IDictionary<string, object> res = service.responseObject.param;

            object tmp;
			if (res.TryGetValue(receiveName, out tmp))
			{
                object[] data = tmp as object[];
                foreach (object tmpDict in data)
                {
                    items.Add(new PresentData.Item(loaders, tmpDict as System.Collections.Generic.IDictionary<string, object>));
                }

                if (null != selfNum)
                {
                    selfNum.Init(items.Count);
                }
            }

            // Both fields point at the same list here; executeSort then gives items a new list,
            // leaving itemsOrg as the unfiltered source. If the sort type matches no case,
            // executeSort returns early and the two stay the same list.
            itemsOrg = items;

            limitOverItems.Clear();
            if (res.TryGetValue("disables", out tmp)) 
            {
                object[] data = tmp as object[];
				foreach (object tmpDict in data)
				{
                    limitOverItems.Add(new PresentData.ItemLimitOver(tmpDict as System.Collections.Generic.IDictionary<string, object>));
				}
			}

            int disableCnt = 0;
			if (res.TryGetValue("disablecnt", out tmp))
            {
                // int.Parse throws if the value is not an integer string.
                disableCnt = int.Parse(tmp.ToString());
			}

            if (res.TryGetValue("other_num", out tmp))
            {
                if (null != otherNum)
                {
                    otherNum.Init(int.Parse(tmp.ToString()));
                }
            }

            bool isPackIn = false;
            if (res.TryGetValue("is_pack_in", out tmp))
            {
                // Only the value 1 sets the flag; any other integer leaves it false.
                isPackIn = int.Parse(tmp.ToString()) == 1 ? true : false;
            }

            // Forced so the footers and button are restyled even when the mode did not change.
            SetSellMode(this.isSellMode, true);
            executeSort();

			// Builds one formatted line per over-limit entry, passing its name, count and a
			// newline to the format string, and shows them in a single popup.
			if(limitOverItems.Count() > 0)
            {
				var _mess = string.Empty;
                foreach (var tmpDict in limitOverItems)
                {
                    _mess += Localization.Format("CMN_ITEMS_APPEND_FORMAT", tmpDict.name, tmpDict.num, System.Environment.NewLine);
                }
                processRoot.OpenFilledPopup(_mess, disableCnt, isPackIn);
			}

            if (res.TryGetValue("options", out tmp))
            {
                OptionSettings(tmp as System.Collections.Generic.IDictionary<string, object>);
            }
        }

        /// <summary>
        /// Applies optional server settings: the sale selection cap and the text of the sell
        /// guidance label.
        /// </summary>
        private void OptionSettings(IDictionary<string, object> data)
        {
            object tmp;
            if (data.TryGetValue("sellmax", out tmp))
            {
                sellCountMax = int.Parse(tmp.ToString());
            }

            if (data.TryGetValue("sellnavi", out tmp))
            {
                sellNaviLabel.text = tmp.ToString();
            }
        }

        /// <summary>
        /// Toggles one item's sale selection. When the cap is reached, an unselected item is
        /// ignored but a selected one can still be deselected. For example, with a cap of 25 and 25
        /// selected, a new tap does nothing. Selecting an item priced 300 adds 300 to the total and
        /// 1 to the count.
        /// </summary>
        private void OnClickSellItem(PresentItem item)
        {
            // すでに選択してるアイテム以外で、選択可能な最大値を超えてるとき
            if (!item.data.selected && sellCountMax <= sellCount) return;

            item.data.selected = !item.data.selected;
            item.UpdateSelectStatus();

            if (item.data.selected)
            {
                this.sellTotalGran += item.data.price;
                this.sellCount++;
            }
            else
            {
                this.sellTotalGran -= item.data.price;
                this.sellCount--;
            }

            UpdateSellSelectStatus();
        }

        private void UpdateSellSelectStatus()
        {
            // Shows count over cap, e.g. "3/25".
            this.selCountLabel.text = string.Format("{0}/{1}", this.sellCount, sellCountMax);
            // "#,0" groups thousands with the current culture's separator, e.g. 12345 shows as
            // 12,345 where that separator is a comma.
            this.totalGranLabel.text = this.sellTotalGran.ToString("#,0");
        }

        /// <summary>
        /// Clears every selection in the unfiltered list, refreshes the row components directly
        /// under the scroll view so the visible rows lose their marks, then zeroes the totals.
        /// </summary>
        public void ClearSellSelectStatus()
        {
            foreach (var item in this.itemsOrg)
            {
                item.selected = false;
            }

            foreach (Transform child in this.view.gameObject.transform)
            {
                var obj = child.gameObject.GetComponent<PresentItem>();
                if (obj == null) continue;

                obj.UpdateSelectStatus();
            }

            this.sellTotalGran = 0;
            this.sellCount = 0;
            UpdateSellSelectStatus();
        }

        /*プロトコール投げたりーの*/
        private void OnClickPresent(PresentItem item)
        {
            if(panelMode == PresentItem.MODE.HISTORY)return;

			// Items of type 91 are not received here; they go to onClickPackOpen if a handler is
			// set, and no request is sent.
			if (item.data.type == 91)
			{
                if (onClickPackOpen != null)
                {
                    onClickPackOpen(item.data);
                }
                return;
			}

            ProtocolService.DefaultService service = new ProtocolService.DefaultService();
            service.url = protocolUrl;
            // A single-element id list under "receive" asks the server to receive just this
            // present.
            List<int> idList = new List<int> { item.data.id  };
            service.request.param.Add("receive", idList);

            service.onRecieveResponse += OnResponseIndex;
            currentPosition = scrollBar.value;
            processRoot.requestProtocol(service);
        }

        //全て受け取る
		public void RequestGetAll()
        {
            if(panelMode == PresentItem.MODE.HISTORY)return;
            ProtocolService.DefaultService service = new ProtocolService.DefaultService();
            service.url = protocolUrl;
	        service.request.param.Add("rcvmode", "1");

            service.onRecieveResponse += OnResponseIndex;
            currentPosition = scrollBar.value;
            processRoot.requestProtocol(service);
        }

        //複数受け取る
        public void RequestGetItems()
        {
			// Takes ids in the current sorted and filtered order, so only the first 100 shown
			// entries are requested. The call is skipped when the list is empty.
			var ids = this.items.Select(i => i.id).Take(MAXITEMCOUNT).ToList();

			if (ids.Count <= 0) return;

			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = protocolUrl;
			service.request.param.Add("receive", ids);

			service.onRecieveResponse += OnResponseIndex;
			currentPosition = scrollBar.value;
			processRoot.requestProtocol(service);
    	}

        //売却する
		public void RequestSell(List<int> ids)
		{
			if (ids.Count <= 0) return;

			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = protocolUrl;
            service.request.param.Add("rcvmode", "100");
			service.request.param.Add("receive", ids);
            service.request.param.Add("price", this.sellTotalGran);

			service.onRecieveResponse += OnResponseIndex;
			currentPosition = scrollBar.value;
			processRoot.requestProtocol(service);
    	}

    	public void OnClickSetSort()
    	{
    		processRoot.OpenSortPopup();
    	}

        /// <summary>
        /// Stores the new sort, order, filter and rarity/attribute choices, then re-sorts from the
        /// top and redraws the label and list.
        /// </summary>
        internal void SetSortSettings(PresentSortMenu.TYPE type, Commons.SortOrderButton.ORDER order, PresentCategoryFilterButton.CATEGORY filter, IEnumerable<Definition.CharacterRarity> cardRares, IEnumerable<Definition.SkillRarity> skillRares, IEnumerable<Definition.ATTR> attrs)
        {
            SortType = type;
            SortOrder = order;
            SortFilter = filter;
            this.cardRares = cardRares;
            this.skillRares = skillRares;
            this.attrs = attrs;

            currentPosition = 0;
            executeSort();
            SetSortAndFilterName();
            RendererItemPanel();
        }


		#endregion

		#region ITEMS_SORT
        /// <summary>
        /// Builds items from itemsOrg in stages: sort, category filter, card rarity, skill rarity,
        /// attribute and, in sell mode, price. Each stage narrows the previous query, and the
        /// result is materialised once at the end.
        /// </summary>
        void executeSort()
		{
			var query = itemsOrg;
			IEnumerable<PresentData.Item> temp = null;
			// Under ASC, time-limit order puts the earliest date first while rarity order puts the
			// highest rare first; DESC flips the primary keys. Date and id descending break ties.
			if(SortOrder == Commons.SortOrderButton.ORDER.ASC)
			{
				switch(SortType)
				{
					case PresentSortMenu.TYPE.TIMELIMIT:
						temp = 
							from p in query
							orderby p.date, p.id descending
							select p;
					break;

					case PresentSortMenu.TYPE.RARE:
						temp = 
							from p in query
							orderby p.rare descending, p.skill_rare descending, p.date descending, p.id descending
							select p;
					break;
	                default:
	                return;
				}
            }
            else
            {

				switch(SortType)
				{
					case PresentSortMenu.TYPE.TIMELIMIT:
						temp = 
							from p in query
							orderby p.date descending, p.id descending
							select p;
					break;

					case PresentSortMenu.TYPE.RARE:
						temp = 
							from p in query
							orderby p.rare, p.skill_rare, p.date descending, p.id descending
							select p;
					break;

	                default:
	                return;
				}
            }


			//キャラ、衣装、アイテムのフィルタ
			if(SortFilter == PresentCategoryFilterButton.CATEGORY.CHARACTER)
			{
				temp = from p in temp
				where p.category == BonusData.ITEMCATEGORY.CARD &&
				!(p.type == 1)
				select p;
			}
            else if(SortFilter == PresentCategoryFilterButton.CATEGORY.BOOK)
            {
                temp = from p in temp
                where p.category == BonusData.ITEMCATEGORY.CARD &&
                p.type == 1
                select p;
            }
			else if(SortFilter == PresentCategoryFilterButton.CATEGORY.ACCESSORY)
			{
				temp = from p in temp
				where p.category == BonusData.ITEMCATEGORY.EQUIPMENT
				select p;
			}
			else if(SortFilter == PresentCategoryFilterButton.CATEGORY.ITEM)
			{
				temp = from p in temp
				where p.category == BonusData.ITEMCATEGORY.ITEM
				select p;
			}
            else if(SortFilter == PresentCategoryFilterButton.CATEGORY.OTHER)
            {
                var categorys = new BonusData.ITEMCATEGORY[]{
                    BonusData.ITEMCATEGORY.CARD, 
                    BonusData.ITEMCATEGORY.EQUIPMENT, 
                    BonusData.ITEMCATEGORY.ITEM
                };
                temp = from p in temp
                       where Array.IndexOf(categorys, p.category) == -1
                       select p;
            }

			//レアリティのフィルタ
			//叩かれても一応反映しておく。
			if(cardRares == null || 0 == cardRares.Count())
			{
				cardRares = Enum.GetValues(typeof(Definition.CharacterRarity)).Cast<Definition.CharacterRarity>();
			}
			else
			{
                //文字通りのフィルタリングだと、星5/6/カーニバルが含まれていないので、クリティカルに処理する。

                //6チェックが入ってたら。
                if (cardRares.Any(r => r == Definition.CharacterRarity.GOD))
                {
                    // GOD also admits every rarity whose integer value is above 60; HN admits
                    // every value below 20.
                    cardRares = cardRares.Union(Enum.GetValues(typeof(Definition.CharacterRarity)).Cast<Definition.CharacterRarity>().Where(cr => ((int)cr) > 60)).Distinct();
                }

                //1チェックが入ってたら。
                if (cardRares.Any(r => r == Definition.CharacterRarity.HN))
                {
                    cardRares = cardRares.Union(Enum.GetValues(typeof(Definition.CharacterRarity)).Cast<Definition.CharacterRarity>().Where(cr => ((int)cr) < 20)).Distinct();
                }
			}

			// The card rarity test applies only to cards without a skill id and to equipment;
			// everything else passes.
			temp = 
				from p in temp
				where 
					(!(p.category == BonusData.ITEMCATEGORY.CARD && p.skillid == 0) &&
					 p.category != BonusData.ITEMCATEGORY.EQUIPMENT) ||
					cardRares.Any(r => (int)r == p.rare)
				select p;


			if(skillRares == null || 0 == skillRares.Count())
			{
				skillRares = Enum.GetValues(typeof(Definition.SkillRarity)).Cast<Definition.SkillRarity>();
			}

			// B_PLUS also admits every skill rarity whose integer value is below 25.
			if(skillRares.Any(r => r == Definition.SkillRarity.B_PLUS))
			{
				skillRares = skillRares.Union(Enum.GetValues(typeof(Definition.SkillRarity)).Cast<Definition.SkillRarity>().Where(sr => ((int)sr) < 25) );
				skillRares = skillRares.Distinct();
			}

			// The skill rarity test applies only to cards with a skill id and to SKILL items;
			// everything else passes.
			temp = 
				from p in temp
				where 
					(!(p.category == BonusData.ITEMCATEGORY.CARD && p.skillid != 0) &&
					 p.category != BonusData.ITEMCATEGORY.SKILL) ||
					skillRares.Any(r => (int)r == p.skill_rare)
				select p;



			//属性のフィルタ
			//叩かれた場合は全部指定。
			if(attrs == null || 0 == attrs.Count())
			{
				attrs = Enum.GetValues(typeof(Definition.ATTR)).Cast<Definition.ATTR>();
			}

			// Checks the attribute of cards and skills against the chosen set, reading the
			// character master for plain cards and the skill master for skill cards and skills.
			// NONE never matches, and other categories pass.
			temp = temp.Where(p =>
			{
				if (p.category == BonusData.ITEMCATEGORY.CARD)
				{
					if (p.skillid == 0)
					{
						MasterData.Character master = MonoSingleton<DataManager>.instance.GetCharacter(p.mid);
						return attrs.Any(attr => master.attr == (int) attr && attr != Definition.ATTR.NONE);
					}
					MasterData.Skill2 cardSkillMaster = MonoSingleton<DataManager>.instance.GetSkill2(p.skillid.ToString());
					return attrs.Any(attr => cardSkillMaster.attr == (int) attr && attr != Definition.ATTR.NONE);
				}
				if (p.category == BonusData.ITEMCATEGORY.SKILL)
				{
					MasterData.Skill2 smaster = MonoSingleton<DataManager>.instance.GetSkill2(p.mid.ToString());
					return attrs.Any(attr => smaster.attr == (int) attr && attr != Definition.ATTR.NONE);
				}
				return true;
			});

            // Items priced 0 are dropped in sell mode, so only sellable presents are listed.
            if (this.isSellMode)
            {
                // 売却モードはフィルタリングしないデータは破棄する（売却金額が0のもの）
                temp = from p in temp
                       where p.price > 0
                       select p;
            }

            this.items = temp.ToList();
		}
		

        /// <summary>
        /// Sets the label to the filter name followed by the sort name; an unknown filter gives an
        /// empty prefix. History panels leave the label untouched.
        /// </summary>
        public void SetSortAndFilterName()
        {
        	if(panelMode == PresentItem.MODE.HISTORY)return;

        	var name = string.Empty;

			switch(SortFilter)
			{
			case PresentCategoryFilterButton.CATEGORY.ALL:
				name = Localization.Get("PRESENT_DISP_ALL");
			break;
                case PresentCategoryFilterButton.CATEGORY.CHARACTER:
                name = Localization.Get("PRESENT_DISP_CHARA");
			break;
                case PresentCategoryFilterButton.CATEGORY.BOOK:
                name = Localization.Get("PRESENT_DISP_BOOK");
			break;
			case PresentCategoryFilterButton.CATEGORY.ACCESSORY:
				name = Localization.Get("PRESENT_DISP_ACCE");
			break;
			case PresentCategoryFilterButton.CATEGORY.ITEM:
				name = Localization.Get("PRESENT_DISP_ITEM");
			break;
			case PresentCategoryFilterButton.CATEGORY.OTHER:
				name = Localization.Get("PRESENT_DISP_OTHER");
			break;
			default:
				name = string.Empty;
			break;
			}

			switch(SortType)
			{
			case PresentSortMenu.TYPE.TIMELIMIT:
				name += Localization.Get("PRESENT_ORDER_ADD");
			break;
			case PresentSortMenu.TYPE.RARE:
				name += Localization.Get("PRESENT_ORDER_RARE");
			break;
			}

			labelSortFilter.text = name;
        }
        #endregion

        #region SELL_METHOD
		/// <summary>
		/// Toggles the mode, then re-sorts and redraws from the top so the sell-mode price filter
		/// and click handlers take effect.
		/// </summary>
		public void ChangeSellMode()
        {
            SetSellMode(!isSellMode);

            currentPosition = 0;
            executeSort();
            RendererItemPanel();
        }

        private bool isSellMode = false;
		/// <summary>
		/// Only NORMAL panels switch modes. Without force, setting the current mode again does
		/// nothing. The naviTable is repositioned after the guidance label is shown or hidden.
		/// </summary>
		private void SetSellMode(bool isSell, bool force = false)
        {
            if (panelMode != PresentItem.MODE.NORMAL) return;
            if (this.isSellMode == isSell && force == false) return;

            this.isSellMode = isSell;

            if (this.isSellMode)
            {
                this.changeSellModeButtonUI.sprite.spriteName = "common_btn_type01_red";
                this.changeSellModeButtonUI.label.text = Localization.Get("PRESENT_RECEIVE");
                this.recvFooter.SetActive(false);
                this.sellFooter.SetActive(true);
                this.sellNaviLabel.gameObject.SetActive(true);

                this.naviTable.Reposition();
            }
            else
            {
                this.changeSellModeButtonUI.sprite.spriteName = "common_btn_type01_blue";
                this.changeSellModeButtonUI.label.text = Localization.Get("PRESENT_SALE");
                this.recvFooter.SetActive(true);
                this.sellFooter.SetActive(false);
                this.sellNaviLabel.gameObject.SetActive(false);

                this.naviTable.Reposition();
            }
        }

        /// <summary>
        /// Passes only selected items from the displayed list, along with the cached loaders, to
        /// the popup, which calls RequestSell to confirm.
        /// </summary>
        public void ShowSellPopup()
        {
            var list = this.items.Where(p => p.selected).ToList();
            this.sellPopup.Show(this.panelMode, list, _loaders, RequestSell);
        }
        #endregion
    }
}
