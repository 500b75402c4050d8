/*
 * Runs the login bonus screen for one bonus entry. It reads the first dictionary of a BootParam
 * and builds item cells, either as a ten-cell block grid or as a paged long-span grid. After the
 * assets load it plays a sequence: navigator speech, a mark flying onto today's cell, a reward
 * popup, then a highlight of the next reward. Control moves through tween, typewriter and loader
 * callbacks plus public tap handlers, with CurrentState tracking the step and toggling the skip
 * mask, and todayGetItem, nextGetItem and toSkip shared between the steps. On finishing, any
 * remaining entries are shown by swapping in a new scene with the rest of the list; otherwise the
 * follow-up scene is chosen from afterLoginAction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LoginBonus : MonoBehaviour
{
	/// <summary>
	/// Step order. The numeric values matter because CurrentState is assigned numbers (0, 2, 4, 6)
	/// and advanced with ++. The first screen uses 0 to 3 and the long-span next-item view uses 4
	/// to 6.
	/// </summary>
	public enum LoginBonusState
	{
		MIKO_POPUP,
		FIRST_SPEAK,
		ITEM_POPUP,
		SECOND_SPEAK,
		LONG_SPAN_LB_MIKO_POPUP,
		LONG_SPAN_LB_MIKO_SPEAK,
		LONG_SPAN_LB_MIKO_END_SPEAKING
	}

	/// <summary>
	/// Set by casting the parsed longspan_lbtype int, so any non-zero value, even one with no
	/// member here, turns on the long-span layout.
	/// </summary>
	public enum LongSpanLBType : int
	{
		NONE,
		MONTHLY_LB
	}

	public delegate void OnFinishLoginBonus();

	/// <summary>
	/// Scene parameter. Each dictionary in loginBonusDatas describes one bonus screen; a scene pass
	/// reads only the first and hands the rest to the next pass in OnTapToFinish.
	/// </summary>
	public class BootParam
	{
		public List<IDictionary<string, object>> loginBonusDatas;
		public NoticeNumPrefab unreadAnnounceNoticeNumPrefab;
		public MyPage.LoginPopupSwitching afterLoginAction;
	}

	/// <summary>
	/// Speech balloon with two typewriter labels. The first speech of an instance uses
	/// firstSpeakAnim and every later one uses secondSpeakAnim, chosen by whether currentAnim has
	/// been set yet.
	/// </summary>
	[Serializable]
	private class MikoSpeak
	{
		public GameObject baseObject;

		[SerializeField]
		private LoginBonusNavi miko;

		[SerializeField]
		private TypewriterEffectEx firstSpeakAnim;

		[SerializeField]
		private TypewriterEffectEx secondSpeakAnim;

		private TypewriterEffectEx currentAnim;

		/// <summary>
		/// Coroutine that prepares the label, waits (0.5 s for the first speech, none afterwards),
		/// shows the balloon, waits 0.05 s and then enables the typewriter. del and a cleanup that
		/// ends the navigator's talking both run on onFinished; the cleanup then clears the list so
		/// the next Start does not fire old callbacks.
		/// </summary>
		public IEnumerator Start(string text, EventDelegate del)
		{
			firstSpeakAnim.gameObject.SetActive(false);
			secondSpeakAnim.gameObject.SetActive(false);
			float popupTime;
			if (currentAnim == null)
			{
				currentAnim = firstSpeakAnim;
				popupTime = 0.5f;
			}
			else
			{
				currentAnim = secondSpeakAnim;
				popupTime = 0f;
			}
			// Kept disabled while the text is swapped so the typewriter only starts at the enable
			// below, after the balloon is visible.
			currentAnim.enabled = false;
			EventDelegate.Add(currentAnim.onFinished, del);
			EventDelegate.Add(currentAnim.onFinished, delegate
			{
				miko.SpeakFinish();
				currentAnim.onFinished = null;
			});
			currentAnim.GetComponent<UILabel>().text = text;
			yield return new WaitForSeconds(popupTime);
			baseObject.SetActive(true);
			yield return new WaitForSeconds(0.05f);
			currentAnim.gameObject.SetActive(true);
			currentAnim.enabled = true;
			miko.SpeakStart();
		}

		/// <summary>
		/// Stops the typewriter mid-text and drops onFinished so the callback passed to Start never
		/// runs; it relies on Start having set currentAnim.
		/// </summary>
		public void ForceStopSpeak()
		{
			currentAnim.StopAllCoroutines();
			currentAnim.onFinished = null;
			miko.SpeakFinish();
		}
	}

	/// <summary>
	/// Get mark sequence: fade in, then move to the target while scaling, then hide itself when the
	/// move ends.
	/// </summary>
	[Serializable]
	private class GetMarkAnimationObject
	{
		[SerializeField]
		private GameObject baseObject;

		[SerializeField]
		private TweenAlpha alpha;

		public TweenPosition position;

		[SerializeField]
		private TweenScale scale;

		/// <summary>
		/// The move target is only written once the fade finishes. Callers that act after the move
		/// add to position.onFinished before calling this, as OnFinishedMikoSpeak does.
		/// </summary>
		public void Init(Vector3 targetPos)
		{
			baseObject.SetActive(true);
			EventDelegate.Add(alpha.onFinished, delegate
			{
				position.to = targetPos;
				position.enabled = true;
				scale.enabled = true;
				EventDelegate.Add(position.onFinished, delegate
				{
					baseObject.SetActive(false);
				});
			});
			alpha.enabled = true;
		}
	}

	/// <summary>
	/// Reward popup with a spine back light; OnLoadAsset must run before Show so that spineAsset
	/// and loaders are set.
	/// </summary>
	[Serializable]
	private class GetPopup
	{
		[SerializeField]
		private GameObject baseObject;

		[SerializeField]
		private MultiTypeIcon icon;

		[SerializeField]
		private UILabel numLabel;

		[SerializeField]
		private UILabel bonusNameLabel;

		[SerializeField]
		private SpineUtility spineBackLight;

		private SpineUtility.SpineAsset spineAsset;

		private BonusData.Loaders loaders;

		public void OnLoadAsset(BonusData.Loaders loaders)
		{
			this.loaders = loaders;
			// Loads from the bundle that OnStartScene queued on the loader, which is why this is
			// called from the loader's onLoad callback.
			SpineUtility.SpineAssetDirect asset_id = new SpineUtility.SpineAssetDirect("quest/result/first_bonus", "radiation");
			spineAsset = SpineUtility.Load(asset_id, loaders.loader);
		}

		public void Show(LoginBonusItem.Data data)
		{
			baseObject.SetActive(true);
			spineBackLight.Create(spineAsset, "radiation");
			icon.Init(loaders, data);
			numLabel.text = Localization.Format("CMN_NO_NAME_COUNT_FORMAT", data.num);
			bonusNameLabel.text = Localization.Format("CMN_ITEMS_FORMAT", data.name, data.num);
		}

		public void Hide()
		{
			baseObject.SetActive(false);
		}
	}

	[SerializeField]
	private MikoSpeak mikoSpeak;

	[SerializeField]
	private GetMarkAnimationObject AnimatedGetMark;

	[SerializeField]
	private GetPopup getPopup;

	[SerializeField]
	private GameObject getPopupHideMask;

	[SerializeField]
	private GameObject panelToLast;

	[SerializeField]
	private GameObject dummyPosition;

	[SerializeField]
	private LoginBonusItem dummyItem;

	[SerializeField]
	private GameObject tapObjectToLast;

	[SerializeField]
	private GameObject tapObjectToLongSpanNextItemView;

	[SerializeField]
	private GameObject tapObjectToLastInNextItemView;

	/// <summary>
	/// Cells of the ordinary grid; setItems and ShowGetPopup index into it by position within a
	/// block of ten.
	/// </summary>
	[SerializeField]
	private List<LoginBonusItem> items = new List<LoginBonusItem>();

	[SerializeField]
	private List<LoginBonusItem> longspanItems = new List<LoginBonusItem>();

	[SerializeField]
	private List<LoginBonusItem> longspanRecommendedItems = new List<LoginBonusItem>();

	/// <summary>
	/// One entry per element of the first dictionary's bonuses array, in server order; isGotten
	/// marks entries already claimed, and today's reward is the first unclaimed entry shown.
	/// </summary>
	private List<LoginBonusItem.Data> itemDatas = new List<LoginBonusItem.Data>();

	[SerializeField]
	private GameObject main;

	[SerializeField]
	private AssetBundleLoader loader;

	[SerializeField]
	private ImageLoader imageLoader;

	[Space(10)]
	[SerializeField]
	private GameObject normalTitle;

	[SerializeField]
	private GameObject longspanNormalTitle;

	[SerializeField]
	private UITexture eventTitle;

	[SerializeField]
	private UITexture bottomDescImage;

	[Space(10)]
	[SerializeField]
	private GameObject tapMarkRight;

	[SerializeField]
	private GameObject tapMarkBottom;

	[SerializeField]
	private GameObject tapMarkNextItemViewRight;

	[SerializeField]
	private GameObject tapMarkNextItemViewBottom;

	[SerializeField]
	private GameObject normalBG;

	[SerializeField]
	private GameObject longspanBG;

	[Space(10)]
	[SerializeField]
	private GameObject itemsArea;

	[SerializeField]
	private GameObject longspanItemsArea;

	[SerializeField]
	private GameObject longspanRecommendedItemArea;

	[Space(10)]
	[SerializeField]
	private GameObject longspanTermArea;

	[SerializeField]
	private UILabel longspanTermLabel;

	[SerializeField]
	private UILabel longspanPagerLabel;

	[SerializeField]
	private GameObject longspanNextItemView;

	[SerializeField]
	private LoginBonusItem longspanNextItemViewItem;

	[SerializeField]
	private GameObject normalRecommendedTitle;

	[SerializeField]
	private UITexture recommendedTitleEvImg;

	private string longspan_term = string.Empty;

	/// <summary>
	/// 1-based indexes into itemDatas of the first and last entries on the current long-span page;
	/// the defaults 1 and 10 hold when the server omits them.
	/// </summary>
	private int longspanDispItemsTermStart = 1;

	private int longspanDispItemsTermEnd = 10;

	private List<LoginBonusItem.Data> recommendedItemsData = new List<LoginBonusItem.Data>();

	private string lspanSpeakNextItem = string.Empty;

	[Space(10)]
	[SerializeField]
	private GameObject loginDayGroup;

	[SerializeField]
	private UISprite loginDaySprite;

	[SerializeField]
	private GameObject welcomeCountGroup;

	[SerializeField]
	private UILabel welcomeCountLabel;

	[SerializeField]
	private UITable welcomeCountAdjust;

	[Space(10)]
	[SerializeField]
	private LoginBonusNavi miko;

	[SerializeField]
	private TweenPosition mikoJumpAnim;

	[SerializeField]
	private GameObject NaviObject;

	[Space(10)]
	[SerializeField]
	private GameObject SkipMask;

	private LoginBonusState _current;

	/// <summary>
	/// Handle of the latest step coroutine, stopped by OnTapToSkip.
	/// </summary>
	private Coroutine toSkip;

	private BonusData.Loaders loaders;

	private int naviId;

	private string firstSpeak;

	private string secondSpeak;

	/// <summary>
	/// Cell holding the first unclaimed entry on screen, the one claimed this session; nextGetItem
	/// is the cell highlighted afterwards, or null when there is none.
	/// </summary>
	private LoginBonusItem todayGetItem;

	private LoginBonusItem nextGetItem;

	private bool isLoop;

	private bool isMiko;

	private bool isShopWelcomeBonus;

	private int shopWelcomeCount;

	private bool isLongSpanLB;

	private LongSpanLBType lspanLBType;

	private bool didGetAllLongSpanBonuses;

	private bool isLastDayOfTerm;

	private int longspanAllPagersNum;

	private int longspanCurrentPagerNum;

	/// <summary>
	/// Set when a bottom banner exists in long-span mode; the banner is hidden on the grid and
	/// shown again in the next-item view when there is no navigator.
	/// </summary>
	private bool willUseBottomImgInLongspanLB;

	private BootParam bootParam;

	public OnFinishLoginBonus onFinishLoginBonus;

	/// <summary>
	/// Int view of _current, so steps can be assigned by number and advanced with ++. The setter
	/// shows SkipMask only in FIRST_SPEAK and LONG_SPAN_LB_MIKO_SPEAK; numbers past 6 match no case
	/// and leave the mask as it was.
	/// </summary>
	private int CurrentState
	{
		get
		{
			return (int)_current;
		}
		set
		{
			_current = (LoginBonusState)value;
			switch (_current)
			{
			case LoginBonusState.FIRST_SPEAK:
			case LoginBonusState.LONG_SPAN_LB_MIKO_SPEAK:
				SkipMask.SetActive(true);
				break;
			case LoginBonusState.MIKO_POPUP:
			case LoginBonusState.ITEM_POPUP:
			case LoginBonusState.SECOND_SPEAK:
			case LoginBonusState.LONG_SPAN_LB_MIKO_POPUP:
			case LoginBonusState.LONG_SPAN_LB_MIKO_END_SPEAKING:
				SkipMask.SetActive(false);
				break;
			}
		}
	}

	/// <summary>
	/// main stays hidden until OnLoadAsset has filled it; loaders wraps the serialized loader and
	/// is shared by every Init call.
	/// </summary>
	private void Awake()
	{
		main.SetActive(false);
		mikoSpeak.baseObject.SetActive(false);
		loaders = new BonusData.Loaders(loader);
	}

	/// <summary>
	/// Parses only loginBonusDatas[0]. Numbers and flags are read with int.Parse on ToString, so a
	/// non-integer throws; flags are true only for 1. Absent keys leave the field defaults in
	/// place. The method ends by queuing the popup's bundle and starting the load, whose completion
	/// calls OnLoadAsset.
	/// </summary>
	public void OnStartScene(object param)
	{
		CurrentState = 0;
		// Navigator voice id. voice_id sets it, and in long-span mode lspan_voiceid_next_item
		// replaces it when the next-item view will be shown.
		int num = 0;
		bootParam = (param as BootParam);
		if (bootParam != null)
		{
			IDictionary<string, object> dictionary = bootParam.loginBonusDatas[0];
			object value;
			if (dictionary.TryGetValue("navi_id", out value))
			{
				naviId = int.Parse(value.ToString());
			}
			if (dictionary.TryGetValue("voice_id", out value))
			{
				num = int.Parse(value.ToString());
			}
			if (dictionary.TryGetValue("bonuses", out value))
			{
				object[] array = value as object[];
				object[] array2 = array;
				foreach (object data in array2)
				{
					itemDatas.Add(new LoginBonusItem.Data(loaders, data as IDictionary<string, object>));
				}
			}
			if (dictionary.TryGetValue("first_speak", out value))
			{
				firstSpeak = value.ToString();
			}
			if (dictionary.TryGetValue("second_speak", out value))
			{
				secondSpeak = value.ToString();
			}
			if (dictionary.TryGetValue("is_loop", out value))
			{
				isLoop = ((int.Parse(value.ToString()) == 1) ? true : false);
			}
			if (dictionary.TryGetValue("is_miko", out value))
			{
				isMiko = ((int.Parse(value.ToString()) == 1) ? true : false);
			}
			// An event banner replaces the plain title.
			if (dictionary.TryGetValue("banner_url", out value))
			{
				eventTitle.gameObject.SetActive(true);
				normalTitle.SetActive(false);
				imageLoader.LoadTexture(eventTitle, value.ToString());
			}
			if (dictionary.TryGetValue("bottom_banner", out value))
			{
				bottomDescImage.gameObject.SetActive(true);
				imageLoader.LoadTexture(bottomDescImage, value.ToString());
			}
			else
			{
				bottomDescImage.gameObject.SetActive(false);
			}
			if (dictionary.TryGetValue("welcome_count", out value))
			{
				isShopWelcomeBonus = true;
				shopWelcomeCount = int.Parse(value.ToString());
			}
			int num2 = 0;
			// Zero keeps the ordinary layout; any other value switches to long-span and reads
			// longspan_lb_info.
			if (dictionary.TryGetValue("longspan_lbtype", out value))
			{
				lspanLBType = (LongSpanLBType)int.Parse(value.ToString());
				if (lspanLBType != 0)
				{
					isLongSpanLB = true;
					if (dictionary.TryGetValue("longspan_lb_info", out value))
					{
						IDictionary<string, object> dictionary2 = value as IDictionary<string, object>;
						if (dictionary2.TryGetValue("term", out value))
						{
							longspan_term = value.ToString();
						}
						if (dictionary2.TryGetValue("disp_items_term_start", out value))
						{
							longspanDispItemsTermStart = int.Parse(value.ToString());
						}
						if (dictionary2.TryGetValue("disp_items_term_end", out value))
						{
							longspanDispItemsTermEnd = int.Parse(value.ToString());
						}
						if (dictionary2.TryGetValue("recommended_bonuses", out value))
						{
							object[] array3 = value as object[];
							object[] array2 = array3;
							foreach (object data2 in array2)
							{
								recommendedItemsData.Add(new LoginBonusItem.Data(loaders, data2 as IDictionary<string, object>));
							}
						}
						if (dictionary2.TryGetValue("did_get_all_bonuses", out value))
						{
							didGetAllLongSpanBonuses = ((int.Parse(value.ToString()) == 1) ? true : false);
						}
						if (dictionary2.TryGetValue("lspan_voiceid_next_item", out value))
						{
							num2 = int.Parse(value.ToString());
						}
						if (dictionary2.TryGetValue("lspan_speak_next_item", out value))
						{
							lspanSpeakNextItem = value.ToString();
						}
						if (dictionary2.TryGetValue("all_pagers_num", out value))
						{
							longspanAllPagersNum = int.Parse(value.ToString());
						}
						if (dictionary2.TryGetValue("current_pager_num", out value))
						{
							longspanCurrentPagerNum = int.Parse(value.ToString());
						}
						if (dictionary2.TryGetValue("is_lastday_of_term", out value))
						{
							isLastDayOfTerm = ((int.Parse(value.ToString()) == 1) ? true : false);
						}
						if (dictionary2.TryGetValue("recommended_title_evimg_url", out value))
						{
							recommendedTitleEvImg.gameObject.SetActive(true);
							normalRecommendedTitle.SetActive(false);
							imageLoader.LoadTexture(recommendedTitleEvImg, value.ToString());
						}
					}
				}
			}
			// Only one of the two layouts is visible. The next-item view and its tap target stay
			// off until OnTapToHidePopup and OnTapToLongspanNextItemView turn them on.
			normalBG.SetActive(!isLongSpanLB);
			itemsArea.SetActive(!isLongSpanLB);
			tapObjectToLast.SetActive(!isLongSpanLB);
			longspanBG.SetActive(isLongSpanLB);
			longspanItemsArea.SetActive(isLongSpanLB);
			longspanRecommendedItemArea.SetActive(isLongSpanLB);
			longspanTermArea.SetActive(isLongSpanLB);
			longspanPagerLabel.gameObject.SetActive(isLongSpanLB);
			longspanNextItemView.SetActive(false);
			tapObjectToLongSpanNextItemView.SetActive(false);
			if (isLongSpanLB)
			{
				longspanTermLabel.text = longspan_term;
				setLongSpanLBPager(longspanCurrentPagerNum, longspanAllPagersNum);
				if (eventTitle.gameObject.activeSelf)
				{
					// In long-span mode the event banner is moved up 60 units; without a banner,
					// the long-span title replaces the plain one.
					int num3 = 60;
					eventTitle.transform.localPosition = new Vector3(eventTitle.transform.localPosition.x, eventTitle.transform.localPosition.y + (float)num3, eventTitle.transform.localPosition.z);
				}
				else
				{
					normalTitle.SetActive(false);
					longspanNormalTitle.SetActive(true);
				}
				// The bottom banner is held back here and shown again in the next-item view when
				// willUseBottomImgInLongspanLB is set.
				if (bottomDescImage.gameObject.activeSelf)
				{
					willUseBottomImgInLongspanLB = true;
					bottomDescImage.gameObject.SetActive(false);
				}
				if (judgeWillShowItemInNextItemView())
				{
					num = num2;
				}
			}
		}
		// With the navigator, the tap hint sits at the right in the ordinary layout and at the
		// bottom in long-span mode; without the navigator it is always at the bottom.
		if (isMiko)
		{
			miko.AddAssets(loaders.loader, naviId, num);
			tapMarkRight.SetActive(!isLongSpanLB);
			tapMarkBottom.SetActive(isLongSpanLB);
		}
		else
		{
			tapMarkRight.SetActive(false);
			tapMarkBottom.SetActive(true);
		}
		// Queued before Load so that GetPopup.OnLoadAsset can load the back light from this
		// bundle.
		loaders.loader.Add("quest/result/first_bonus");
		EventDelegate.Add(loader.onLoad, OnLoadAsset);
		loader.Load();
	}

	/// <summary>
	/// Runs when the loader finishes. It fills the grid for the active layout, prepares the popup,
	/// shows either the welcome count or the login day, reveals main, and starts the sequence. An
	/// ordinary layout with the navigator begins with a jump; every other case goes straight to the
	/// claim animation. In long-span mode the navigator appears only later, in the next-item view.
	/// </summary>
	public void OnLoadAsset()
	{
		if (isLongSpanLB)
		{
			setLongSpanLBItems(longspanDispItemsTermStart);
			setRecommendedItems();
		}
		else
		{
			setItems();
		}
		getPopup.OnLoadAsset(loaders);
		if (isShopWelcomeBonus)
		{
			loginDayGroup.SetActive(false);
			welcomeCountGroup.SetActive(true);
			welcomeCountLabel.text = shopWelcomeCount.ToString();
			welcomeCountAdjust.Reposition();
		}
		else
		{
			welcomeCountGroup.SetActive(false);
			if (isLongSpanLB)
			{
				loginDayGroup.SetActive(false);
			}
			else
			{
				loginDayGroup.SetActive(true);
				// The day number is the claimed count mod 10 plus one; with 13 entries claimed the
				// sprite is common_text_4.
				loginDaySprite.spriteName = string.Format("common_text_{0}", itemDatas.Count((LoginBonusItem.Data a) => a.isGotten) % 10 + 1);
			}
		}
		main.SetActive(true);
		if (isMiko)
		{
			if (isLongSpanLB)
			{
				OnFinishedMikoSpeak();
			}
			else
			{
				miko.Init(loaders.loader, naviId);
				toSkip = StartCoroutine(mikoJump());
			}
		}
		else
		{
			OnFinishedMikoSpeak();
		}
		MonoSingleton<SceneManager>.instance.HideLoading();
	}

	/// <summary>
	/// Shows the block of ten that holds the next claim: the claimed count, rounded down to a
	/// multiple of ten, is used as the offset. With 13 claimed, cells 0 to 9 show entries 10 to 19.
	/// Cells beyond the data are hidden. The first unclaimed entry shown becomes todayGetItem and
	/// the second becomes nextGetItem.
	/// </summary>
	private void setItems()
	{
		int num = itemDatas.Count((LoginBonusItem.Data i) => i.isGotten);
		num -= num % 10;
		for (int i = 0; i < items.Count; i++)
		{
			if (itemDatas.Count > num + i)
			{
				items[i].Init(loaders, itemDatas[num + i]);
				if (!itemDatas[num + i].isGotten)
				{
					if (todayGetItem == null)
					{
						todayGetItem = items[i];
					}
					else if (nextGetItem == null)
					{
						nextGetItem = items[i];
					}
				}
			}
			else
			{
				items[i].gameObject.SetActive(false);
			}
		}
		// When the block holds no second unclaimed entry, cell 0 is marked as next if the bonus
		// loops or more than one entry is still unclaimed. With 9 of 20 claimed, today is cell 9
		// and cell 0 is next; ShowGetPopup then refills cell 0 with entry 10.
		if ((isLoop || itemDatas.Count((LoginBonusItem.Data i) => !i.isGotten) > 1) && nextGetItem == null)
		{
			nextGetItem = items[0];
		}
	}

	/// <summary>
	/// Long-span page fill. term_start is 1-based, so cell i shows itemDatas[term_start - 1 + i];
	/// with term_start 11, cell 0 shows entry index 10. Cells past the data are hidden. When
	/// will_change_to_next_items is true, the page is only redrawn and todayGetItem and nextGetItem
	/// stay as they are.
	/// </summary>
	private void setLongSpanLBItems(int term_start, bool will_change_to_next_items = false)
	{
		for (int i = 0; i < longspanItems.Count; i++)
		{
			if (itemDatas.Count > term_start - 1 + i)
			{
				longspanItems[i].Init(loaders, itemDatas[term_start - 1 + i], is_longspan: true);
				if (!will_change_to_next_items && !itemDatas[term_start - 1 + i].isGotten)
				{
					if (todayGetItem == null)
					{
						todayGetItem = longspanItems[i];
					}
					else if (nextGetItem == null)
					{
						nextGetItem = longspanItems[i];
					}
				}
			}
			else
			{
				longspanItems[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Fills the recommended cells in order and hides those without data.
	/// </summary>
	private void setRecommendedItems()
	{
		for (int i = 0; i < longspanRecommendedItems.Count; i++)
		{
			if (recommendedItemsData.Count > i)
			{
				longspanRecommendedItems[i].Init(loaders, recommendedItemsData[i], is_longspan: true, isRecommended: true);
			}
			else
			{
				longspanRecommendedItems[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Waits one frame, then rewinds the jump tween so it plays from the start each time, including
	/// the second run from the next-item view.
	/// </summary>
	private IEnumerator mikoJump()
	{
		yield return null;
		mikoJumpAnim.ResetToBeginning();
		mikoJumpAnim.PlayForward();
	}

	/// <summary>
	/// Advances one step: MIKO_POPUP to FIRST_SPEAK in the ordinary flow, or
	/// LONG_SPAN_LB_MIKO_POPUP to LONG_SPAN_LB_MIKO_SPEAK in the next-item view. The ordinary
	/// speech ends in the claim animation. The long-span speech ends at
	/// LONG_SPAN_LB_MIKO_END_SPEAKING with the finish tap target enabled.
	/// </summary>
	public void OnFinishMikoMove()
	{
		miko.PopupAnimation();
		miko.PlayVoice();
		CurrentState++;
		if (isLongSpanLB)
		{
			toSkip = StartCoroutine(mikoSpeak.Start(lspanSpeakNextItem, new EventDelegate(delegate
			{
				CurrentState = 6;
				tapObjectToLastInNextItemView.SetActive(true);
			})));
		}
		else
		{
			toSkip = StartCoroutine(mikoSpeak.Start(firstSpeak, new EventDelegate(OnFinishedMikoSpeak)));
		}
	}

	/// <summary>
	/// Starts the claim chain: the get mark flies to today's cell, the cell's GetNow runs when the
	/// move ends, and the reward popup coroutine starts when the cell's scale tween finishes. Both
	/// handlers are added before their tweens start so they catch the finish; todayGetItem must
	/// already be set.
	/// </summary>
	public void OnFinishedMikoSpeak()
	{
		SkipMask.SetActive(false);
		EventDelegate.Add(AnimatedGetMark.position.onFinished, delegate
		{
			EventDelegate.Add(todayGetItem.scale.onFinished, delegate
			{
				toSkip = StartCoroutine(ShowGetPopup(todayGetItem.data));
			});
			todayGetItem.GetNow();
		});
		AnimatedGetMark.Init(todayGetItem.transform.localPosition);
	}

	/// <summary>
	/// Sets ITEM_POPUP and shows the popup after 0.2 s. getPopupHideMask stays off until one second
	/// after the popup and any grid refill.
	/// </summary>
	private IEnumerator ShowGetPopup(LoginBonusItem.Data data)
	{
		CurrentState = 2;
		getPopupHideMask.SetActive(false);
		yield return new WaitForSeconds(0.2f);
		getPopup.Show(data);
		todayGetItem.GetMaskShowWhenSkip();
		// roop_now is the 1-based block of ten that today's claim lands in, and roop_last is the
		// number of blocks in the data, counting a partial last block. With 19 gotten and 30
		// entries, roop_now = 2 and roop_last = 3.
		int roop_now = itemDatas.Count((LoginBonusItem.Data i) => i.isGotten) / 10 + 1;
		int roop_last = (itemDatas.Count + 9) / 10;
		// This runs only when today's claim is the last slot of a block (gotten % 10 == 9) and a
		// later block exists. The grid is then refilled with the next entries while the popup
		// covers it, and cells past the end of the data are hidden.
		if (roop_last != roop_now && itemDatas.Count((LoginBonusItem.Data i) => i.isGotten) % 10 == 9)
		{
			for (int i = 0; i < 10; i++)
			{
				if (i + roop_now * 10 < itemDatas.Count)
				{
					yield return StartCoroutine(ResetIcons(i, i + roop_now * 10));
				}
				else
				{
					items[i].gameObject.SetActive(false);
				}
			}
		}
		yield return new WaitForSeconds(1f);
		getPopupHideMask.SetActive(true);
	}

	/// <summary>
	/// Refills one cell: prefabIndex is the cell from 0 to 9 and dataIndex is the entry in
	/// itemDatas. The coroutine yields whatever Init returns.
	/// </summary>
	private IEnumerator ResetIcons(int prefabIndex, int dataIndex)
	{
		yield return items[prefabIndex].Init(loaders, itemDatas[dataIndex]);
	}

	/// <summary>
	/// Closes the reward popup, moves on one step and highlights the next reward. In long-span
	/// mode, when the page has no next cell, the page after longspanDispItemsTermEnd is drawn and
	/// its first cell becomes next; when everything is claimed and the bonus loops, page 1 is drawn
	/// instead. With no next reward at all, the dummy highlight is hidden. Long-span mode then
	/// waits for a tap to open the next-item view.
	/// </summary>
	public void OnTapToHidePopup()
	{
		getPopup.Hide();
		CurrentState++;
		if (isLongSpanLB)
		{
			if (nextGetItem != null)
			{
				showupNextGetItem(nextGetItem);
			}
			else
			{
				if (!didGetAllLongSpanBonuses)
				{
					setLongSpanLBItems(longspanDispItemsTermEnd + 1, will_change_to_next_items: true);
					nextGetItem = longspanItems[0];
					setLongSpanLBPager(longspanCurrentPagerNum + 1, longspanAllPagersNum);
				}
				else if (didGetAllLongSpanBonuses && isLoop)
				{
					setLongSpanLBItems(1, will_change_to_next_items: true);
					nextGetItem = longspanItems[0];
					setLongSpanLBPager(1, longspanAllPagersNum);
				}
				if (nextGetItem != null)
				{
					showupNextGetItem(nextGetItem);
				}
				else
				{
					dummyPosition.SetActive(false);
				}
			}
			panelToLast.SetActive(true);
			tapObjectToLongSpanNextItemView.SetActive(true);
		}
		else
		{
			if (isMiko)
			{
				// Second speech in the ordinary flow; its own finish callback adds nothing beyond
				// the cleanup inside Start.
				toSkip = StartCoroutine(mikoSpeak.Start(secondSpeak, new EventDelegate(delegate
				{
				})));
			}
			if (nextGetItem != null)
			{
				showupNextGetItem(nextGetItem);
			}
			else
			{
				dummyPosition.SetActive(false);
			}
			panelToLast.SetActive(true);
		}
	}

	/// <summary>
	/// Marks the cell as next and places dummyItem, a copy of the cell's data with the back effect,
	/// at the cell's local position.
	/// </summary>
	private void showupNextGetItem(LoginBonusItem nextGetItem)
	{
		if (!(nextGetItem == null))
		{
			nextGetItem.GetNext();
			dummyItem.Init(loaders, nextGetItem.data);
			dummyItem.ShowBackEffect();
			dummyPosition.transform.localPosition = nextGetItem.transform.localPosition;
		}
	}

	/// <summary>
	/// If more entries remain, shows the next one by swapping to a new LoginBonus scene with the
	/// list minus its first element, carrying over the notice prefab and the after-login action. On
	/// the last entry, it opens the follow-up scene chosen by afterLoginAction and removes this
	/// scene.
	/// </summary>
	public void OnTapToFinish()
	{
		if (isMiko)
		{
			miko.StopVoice();
		}
		MonoSingleton<SceneManager>.instance.ShowLoading();
		if (bootParam != null)
		{
			if (bootParam.loginBonusDatas.Count > 1)
			{
				MonoSingleton<SceneManager>.instance.SwapScene(SceneId.LoginBonus, new BootParam
				{
					loginBonusDatas = bootParam.loginBonusDatas.Skip(1).ToList(),
					unreadAnnounceNoticeNumPrefab = bootParam.unreadAnnounceNoticeNumPrefab,
					afterLoginAction = bootParam.afterLoginAction
				});
			}
			else
			{
				// The announce scene needs the unread-notice prefab; without one, the pick-up
				// action falls through to the close message below.
				if (bootParam.afterLoginAction == MyPage.LoginPopupSwitching.ACTION_ID_SHOW_PICKUP && bootParam.unreadAnnounceNoticeNumPrefab != null)
				{
					MonoSingleton<SceneManager>.instance.AddScene(SceneId.Announce, bootParam.unreadAnnounceNoticeNumPrefab);
				}
				else if (bootParam.afterLoginAction == MyPage.LoginPopupSwitching.ACTION_ID_SHOW_CURRENT_EVENT)
				{
					MonoSingleton<SceneManager>.instance.AddScene(SceneId.EventPopup);
				}
				else
				{
					MonoSingleton<SceneManager>.instance.SendMessageAll("OnCloseAddedScene", GetComponent<SceneRoot>());
				}
				MonoSingleton<SceneManager>.instance.RemoveScene(GetComponent<SceneRoot>().sceneId);
			}
		}
	}

	/// <summary>
	/// Stops the running step coroutine and ends the current speech. In FIRST_SPEAK it jumps
	/// straight to the reward popup, skipping the get mark animation; in LONG_SPAN_LB_MIKO_SPEAK it
	/// enables the finish tap target. StartCoroutine runs ShowGetPopup up to its first wait at
	/// once, so CurrentState is already ITEM_POPUP before the increment below; in long-span mode
	/// the increment lands on LONG_SPAN_LB_MIKO_END_SPEAKING.
	/// </summary>
	public void OnTapToSkip()
	{
		if (toSkip != null)
		{
			StopCoroutine(toSkip);
		}
		if (toSkip != null)
		{
			StopCoroutine(toSkip);
		}
		if (_current == LoginBonusState.FIRST_SPEAK)
		{
			mikoSpeak.ForceStopSpeak();
			StartCoroutine(ShowGetPopup(todayGetItem.data));
		}
		if (_current == LoginBonusState.LONG_SPAN_LB_MIKO_SPEAK)
		{
			mikoSpeak.ForceStopSpeak();
			tapObjectToLastInNextItemView.SetActive(true);
		}
		CurrentState++;
	}

	/// <summary>
	/// Switches the long-span screen to the single next-item view, or finishes at once when
	/// judgeWillShowItemInNextItemView is false. With the navigator it sets LONG_SPAN_LB_MIKO_POPUP
	/// and replays the jump, so OnFinishMikoMove then moves to the speaking step. Without the
	/// navigator, the finish tap target is enabled right away.
	/// </summary>
	public void OnTapToLongspanNextItemView()
	{
		if (!judgeWillShowItemInNextItemView())
		{
			OnTapToFinish();
			return;
		}
		panelToLast.SetActive(false);
		tapObjectToLongSpanNextItemView.SetActive(false);
		longspanItemsArea.SetActive(false);
		longspanRecommendedItemArea.SetActive(false);
		longspanNextItemView.SetActive(true);
		longspanPagerLabel.gameObject.SetActive(false);
		longspanNextItemViewItem.Init(loaders, nextGetItem.data, is_longspan: false, isRecommended: true);
		if (isMiko)
		{
			CurrentState = 4;
			tapMarkNextItemViewRight.SetActive(true);
			tapMarkNextItemViewBottom.SetActive(false);
			// Deactivating and reactivating runs the navigator object's OnDisable and OnEnable
			// again before it is re-initialized.
			NaviObject.SetActive(false);
			NaviObject.SetActive(true);
			miko.Init(loaders.loader, naviId);
			toSkip = StartCoroutine(mikoJump());
		}
		else
		{
			tapMarkNextItemViewRight.SetActive(false);
			tapMarkNextItemViewBottom.SetActive(true);
			if (willUseBottomImgInLongspanLB)
			{
				bottomDescImage.gameObject.SetActive(true);
			}
			tapObjectToLastInNextItemView.SetActive(true);
		}
	}

	/// <summary>
	/// The next-item view is skipped only for a non-looping bonus that is on the last day of its
	/// term or has every reward claimed; a looping bonus always shows it.
	/// </summary>
	private bool judgeWillShowItemInNextItemView()
	{
		bool result = true;
		if (!isLoop && isLastDayOfTerm)
		{
			result = false;
		}
		else if (!isLoop && didGetAllLongSpanBonuses)
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Writes the current and total page numbers as strings into the localized pager text, for
	/// example 3 and 12.
	/// </summary>
	private void setLongSpanLBPager(int current, int all)
	{
		longspanPagerLabel.text = Localization.Format("MYPG_LONGSPAN_LOGIN_BONUS_PAGER", new string[2]
		{
			current.ToString(),
			all.ToString()
		});
	}
}
