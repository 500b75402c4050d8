/*
 * Runs a weekly bonus slot: item capsules spin on a drum, the player taps to start and stop it,
 * and the reel settles on the chosen index before a result popup appears. Show stores the callback
 * and data, queues popup and sound assets on the loader, and starts loading. OnLoadAsset
 * optionally downloads a banner; OnLoadImage then fills the sound table, lays out the items and
 * plays the light wipe. OnWipeLightsFinished wipes the panel in, and OnTouch moves slotState from
 * IDLE to ROTATE to STOP. While update is true, Update runs the spin, reveal and end phases, and
 * Resume wipes out into bonusPopup, whose close calls EndSlot and onFinished.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class WeeklyBonusRevolver : MonoBehaviour {
	private static float PI2 = Mathf.PI * 2f;
	/// <summary>
	/// Angular speed in radians per second, three full turns; the spin angle is this times the
	/// seconds elapsed.
	/// </summary>
	private static float ROUNDRATE = PI2 * 3f;

	/// <summary>
	/// Bounds for the side sprites' alpha, interpolated in UpdateItem.
	/// </summary>
	private static float ALPHA_START = 0.4f;
	private static float ALPHA_END = 1f;

	/// <summary>
	/// Each value is also the asset name loaded under "se/" and the key used in seList.
	/// </summary>
	public enum SEID {
		REVOLVER_START = 124,
		SLOT_START = 10001,
		SLOT_FIX = 10002
	}

	/// <summary>
	/// レバーに表示するリスト用のデータ.
	/// </summary>
	public class SlotData {
		public string name;

		public SlotData(string name) {
			this.name = name;
		}
	}

	public AssetBundleLoader loader;
	
	public WeeklyBonusResult bonusPopup;

	public GameObject slotPanel;

	public GameObject leftSide;
	public GameObject rightSide;

	public UISprite leftSprite;
	public UISprite rightSprite;

	public UIWidget lights;

	public List<SlotItem> items = new List<SlotItem>();
	/// <summary>
	/// Copy of items that is re-sorted by scale every spin frame so depths can be reassigned.
	/// </summary>
	private List<SlotItem> sortitems = new List<SlotItem>();

	public SpineUtility revolver;

	public UIAnimation wipeAnim;

	public UISprite wipeLights;

	public AnimationCurve positionCurve;
	public AnimationCurve angleCurve;

	public GameObject mainPanel;
	public UILabel msgLabel;

	/// <summary>
	///  SEデータ.
	/// </summary>
	Dictionary<int, AudioClip> seList = new Dictionary<int, AudioClip>();

	/// <summary>
	/// イベントで使用するバナーテクスチャ.
	/// </summary>
	public UITexture evBanner;
	public GameObject defaultSprite;

	/// <summary>
	/// スロットの決定のdelegate
	/// </summary>
	public delegate void SlotDelegate();
	event SlotDelegate onFinished;

	WeeklyBonus.WeeklyBonusData bonusData;

	private List<SlotData> slotdata; // 表示するリスト

	private enum STATE {
		NONE,
		IDLE,
		ROTATE,
		STOP
	}

	/// <summary>
	/// Gates Update. StartSlot and ResumeHook set it; EndSlot, Resume and the end timer clear it.
	/// </summary>
	bool update = false;
	/// <summary>
	/// Clamped to 0 in OnLoadImage if it is outside items.
	/// </summary>
	int target; // ターゲットが止まる番号
	/// <summary>
	/// startTime, expldTime and endTime pick the phase in Update: a non-zero endTime wins, then a
	/// non-zero expldTime, otherwise the spin runs.
	/// </summary>
	float startTime;
	float expldTime;
	float endTime;
	/// <summary>
	/// Next whole multiple of a full turn above the angle at which stopping began; 0 means not yet
	/// set.
	/// </summary>
	float stopAngle;
	bool stopRotate;
	/// <summary>
	/// Seconds of spin before the stop sequence may begin. OnTouch during ROTATE sets it to 0, so
	/// stopping starts on the next Update.
	/// </summary>
	float stopTime = 60;
	Vector3 targetPos;

	BonusData.Loaders loaders;

	STATE slotState = STATE.NONE;

	/// <summary>
	/// スロットの開始.
	/// </summary>
	/// <param name="sd">完了時に実行するメソッド.</param>
	/// <param name="bdata">ボーナスデータ.</param>
	public void Show(SlotDelegate sd, WeeklyBonus.WeeklyBonusData bdata) {
		onFinished = sd;
		bonusData = bdata;

		slotState = STATE.NONE;

		msgLabel.text = string.Empty;

		// リストに表示するアイテムを作る
		slotdata = new List<SlotData>();
		// At most the first five names are taken. Items past slotdata.Count are drawn as empty
		// capsules by InitAction.
		for (int i = 0; i < 5; i++) {
			if (i < bonusData.slots.Count) {
				slotdata.Add(new SlotData(bonusData.slots[i]));
			}
		}

		// 一巡するときの終了位置をセット
		target = bonusData.index;

		// 必要アセットの追加
		this.loader.Clear();

		// ボーナス画面のアセット
		bonusPopup.AddAssets(this.loader, bonusData.result);

		// SEの情報
		this.seList.Clear();
		// Each sound ID gets a null placeholder key so OnLoadImage knows which clips to fetch, and
		// its asset path is queued on the loader.
		foreach (SEID other in System.Enum.GetValues(typeof(SEID))) {
			this.seList[(int)other] = null;
			this.loader.Add("se/" + ((int)other).ToString());
		}

		// ローディングを表示する
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0);

		// アセット読み込み後 --> OnLoadAsset
		this.loader.Load(true);
	}

	/// <summary>
	/// アセット読み込みが終わったら.
	/// </summary>
	public void OnLoadAsset() {
		// The object is activated first because coroutines cannot start on an inactive GameObject.
		// On every branch, OnLoadImage runs once, either directly or after a download ends,
		// whether it succeeded or failed.
		gameObject.SetActive(true);
		mainPanel.gameObject.SetActive(false);

		// バナーを生成
		if (!string.IsNullOrEmpty(bonusData.banner_url)) {
			StartCoroutine(DownloadImage(bonusData, OnLoadImage));
		} else if (bonusData.is_event && !string.IsNullOrEmpty(bonusData.ev_banner_url)) {
			defaultSprite.SetActive(false);
			evBanner.gameObject.SetActive(true);
			StartCoroutine(DownloadEvBanner(bonusData.ev_banner_url, OnLoadImage));
		} else {
			OnLoadImage();
		}
	}

	/// <summary>
	/// バナーの読み込み後.
	/// </summary>
	private void OnLoadImage() {
		SceneManager.instance.HideLoading();
		mainPanel.gameObject.SetActive(true);

		// SEの取得
		foreach (int id in this.seList.Keys.ToArray()) {
			this.seList[id] = this.loader.LoadObject("se/" + id.ToString(), id.ToString()) as AudioClip;
		}

		if (bonusData != null)
			bonusPopup.OnLoadAssets(loader);

		targetPos = Vector3.zero;

		if (target < 0 || target >= items.Count) {
			target = 0;
		}

		// The spin stays idle until the first tap calls StartSlot.
		update = false;

		InitAction();

		lights.gameObject.SetActive(false);

		revolver.gameObject.SetActive(false);

		wipeLights.gameObject.SetActive(true);
		wipeLights.transform.localPosition = targetPos;

		leftSprite.alpha = ALPHA_START;
		rightSprite.alpha = ALPHA_START;

		foreach (UITweener tweener in wipeLights.GetComponents<UITweener>()) {
			tweener.ResetToBeginning();
			tweener.PlayForward();
		}

		PlaySE(SEID.REVOLVER_START);
	}
	
	#region DownloadBanner
	/// <summary>
	/// バナーのダウンロード.
	/// </summary>
	/// <returns>The image.</returns>
	/// <param name="bdata">Bdata.</param>
	/// <param name="callback">Callback.</param>
	private IEnumerator DownloadImage(WeeklyBonus.WeeklyBonusData bdata, EventDelegate.Callback callback)
	{
		// Clearing the texture first means a failed download leaves null rather than an earlier
		// image. The callback still runs afterwards.
		bdata.result.tex = null;
		string url = CommonURL.Filter(bdata.banner_url);
		// The request URL is the protocol domain followed by the filtered path.
		using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(string.Format("{0}{1}", ProtocolManager.instance.GetDomain(), url))) {
			yield return www.SendWebRequest();
			if (www.isNetworkError || www.isHttpError) {
				Debug.LogError("www Error:" + www.error);
			}
			else {
				bdata.result.tex = ImageLoader.GetTexture2DFromBytes(www.downloadHandler.data);
			}
		}

		if (callback != null)
			callback();
	}

	/// <summary>
	/// イベントバナーのダウンロード.
	/// </summary>
	/// <returns>The image.</returns>
	/// <param name="ev_banner_url">Event banner url.</param>
	private IEnumerator DownloadEvBanner(string ev_banner_url, EventDelegate.Callback callback){
		using( UnityWebRequest www = UnityWebRequestTexture.GetTexture(string.Format("{0}{1}", ProtocolManager.instance.GetDomain(), CommonURL.Filter(ev_banner_url)))) {
			yield return www.SendWebRequest();
			if(www.isNetworkError || www.isHttpError) {
				Debug.LogError("www Error:" + www.error);
			} else {
				evBanner.mainTexture = ImageLoader.GetTexture2DFromBytes(www.downloadHandler.data);
			}
		}

		// The widget is resized to the texture's pixel size only when a texture with a non-zero
		// width is present.
		if (evBanner.mainTexture != null && evBanner.mainTexture.width > 0) {
			evBanner.height = evBanner.mainTexture.height;
			evBanner.width = evBanner.mainTexture.width;
		}

		if (callback != null) {
			callback ();
		}
	}
	#endregion

	#region Animation
	/// <summary>
	/// 光の演出が終わったら.
	/// </summary>
	public void OnWipeLightsFinished() {
		wipeLights.gameObject.SetActive(false);

		// Grows the wipe from zero scale at targetPos to four times size at the origin over 0.2 s,
		// with alpha going from 1 to 0.6, then calls OnFadeIn.
		Wipe(0.2f, targetPos, new Vector3(0f, 0f, 0f), Vector3.zero, new Vector3(4f, 4f, 1f), 1f, 0.6f, OnFadeIn);
	}
	#endregion

	#region State
	public void EndSlot() {
		gameObject.SetActive(false);
		update = false;
	}
	#endregion

	#region Parts
	/// <summary>
	/// Ends the wipe and enters IDLE, so the next tap starts the spin.
	/// </summary>
	private void OnFadeIn() {
		wipeAnim.gameObject.SetActive(false);
		slotPanel.gameObject.SetActive(true);

		msgLabel.text = Localization.Get("MYPG_WEEKLY_TOUCH_START");
		slotState = STATE.IDLE;
	}
	private void StartSlot() {
		update = true;
		
		// The spin begins 0.2 s after the tap. Zeroing the timers and stop values returns Update
		// to the spin phase.
		startTime = Time.time + 0.2f;
		
		expldTime = 0f;
		endTime = 0f;
		stopAngle = 0f;
		stopRotate = false;
	}

	private void Resume() {
		revolver.gameObject.SetActive(false);
		slotPanel.gameObject.SetActive(false);
		update = false;

		// Reverse of the opening wipe: shrinks back to targetPos while alpha rises to 1, then
		// calls OnFadeOut.
		Wipe(0.2f, Vector3.zero, new Vector3(4f, 4f, 1f), targetPos, new Vector3(0f, 0f, 0f), 0.6f, 1f, OnFadeOut);
	}

	private void OnFadeOut() {
		wipeAnim.gameObject.SetActive(false);

		// Without bonus data, the popup is skipped and the slot closes at once.
		if (bonusData != null)
			bonusPopup.Show(OnCloseBonusPopup);
		else
			OnCloseBonusPopup();
	}

	private void OnCloseBonusPopup() {
		EndSlot();

		if (onFinished != null)
			onFinished();
	}

	/// <summary>
	/// Taps in NONE and STOP are ignored. A tap during ROTATE only requests the stop, and Update
	/// performs it.
	/// </summary>
	public void OnTouch() {
		if (slotState == STATE.IDLE) {
			msgLabel.text = Localization.Get("MYPG_WEEKLY_TOUCH_STOP");

			slotState = STATE.ROTATE;
			StartSlot();
		} else if (slotState == STATE.ROTATE) {
			slotState = STATE.STOP;
			stopTime = 0;
		}
	}
	#endregion
	
	private void InitAction() {
		
		slotPanel.gameObject.SetActive(false);
		
		sortitems.Clear();

		for (int i = 0; i < items.Count; i++) {
			SlotItem item = items[i];
			sortitems.Add(item);
			
			lights.gameObject.SetActive(false);

			// Items with a name get a green tint, the type icon and the name. Items past the data
			// count get the white "no ability" look.
			if (i < slotdata.Count) {
				item.color = new Color(0.7f, 1f, 0.7f);
				if (slotdata[i] != null) {
					item.noability.gameObject.SetActive(false);
					
					item.type.gameObject.SetActive(true);
					item.type.spriteName = "type_6";
					
					item.name.text = slotdata[i].name;

					item.capsule.gameObject.SetActive(true);
					item.capsule.spriteName = "ability_item2";
					
					item.fix.gameObject.SetActive(false);

				} else {
					item.noability.gameObject.SetActive(true);
					item.noability.spriteName = "no_ability2";

					item.type.gameObject.SetActive(false);

					item.capsule.gameObject.SetActive(true);
					item.capsule.spriteName = "ability_item3";

					item.fix.gameObject.SetActive(false);
				}
			} else {
				item.color = Color.white;
				item.noability.gameObject.SetActive(true);
				item.noability.spriteName = "no_ability1";
				
				item.type.gameObject.SetActive(false);
				
				item.capsule.gameObject.SetActive(true);
				item.capsule.spriteName = "ability_item1";

				item.fix.gameObject.SetActive(false);
			}
		}

		InitItem();
	}
	
	
	private void Update() {
		if (!update)
			return;

		// Timers are checked in the order end, reveal, spin, so a later phase overrides the
		// earlier ones once set.
		if (endTime != 0f) {
			if (Time.time > endTime) {
				update = false;

				Resume();
			}
		} else if (expldTime != 0f) {
			if (Time.time > expldTime) {
				// Reveal phase: the capsule opens, and items showing a type icon also get the
				// lights and the "B" revolver animation.
				SlotItem item = items[target];
				item.capsule.gameObject.SetActive(false);
				
				if (item.type.gameObject.activeSelf) {
					
					lights.gameObject.SetActive(true);
					
					TweenRotation rotation = lights.GetComponent<TweenRotation>();
					if (rotation != null) {
						// Randomises the start so the lights turn 135 degrees back from a random
						// angle each time.
						float eulerAngles = UnityEngine.Random.Range(0, 360);
						rotation.from = new Vector3(0, 0, eulerAngles);
						rotation.to = new Vector3(0, 0, eulerAngles - 135);
					}

					foreach (UITweener tweener in lights.GetComponents<UITweener>()) {
						tweener.ResetToBeginning();
						tweener.PlayForward();
					}
				}

				revolver.gameObject.SetActive(true);
				revolver.defaultMix = 0f;
				if (item.type.gameObject.activeSelf) {
					revolver.SetAnimation("revo_2-B", false);
				} else {
					revolver.SetAnimation("revo_2-A", false);
				}

				item.fix.gameObject.SetActive(true);
				foreach (UITweener tweener in item.fix.GetComponents<UITweener>()) {
					tweener.ResetToBeginning();
					tweener.PlayForward();
				}

				PlaySE(SEID.SLOT_FIX);

				// One second after the reveal, the end phase calls Resume.
				endTime = Time.time + 1;
			}
		} else if (Time.time > startTime) {

			float now = Time.time - startTime;

			float angle = ROUNDRATE * now;

			for (int i = 0; i < items.Count; i++) {
				SlotItem item = items[i];
				// Items are spaced evenly behind one another. With 5 items, each trails the
				// previous by 2π/5, so later items start at negative angles.
				item.angle = angle - (i * PI2 / items.Count);
			}

			if (now > stopTime && !stopRotate) {

				// 止まる位置
				int index = (target + items.Count / 2 + 1) % items.Count;
				SlotItem stopItem = items[index];
				
				if (stopAngle == 0f) {
					// Rounds up to the next full turn: at angle 7, (int)(13.28/6.28) = 2, so
					// stopAngle is 4π ≈ 12.57.
					stopAngle = (int)((angle + PI2) / PI2) * PI2;
				}

				// Waits until the first item in stop order passes that whole turn, so final
				// positions are assigned at the same drum phase every time.
				if (stopItem.angle > stopAngle) {
					
					stopRotate = true;

					RepositionItem();
				}
			}

			// UpdateItem returns true once every item has finished easing into its final place.
			if (UpdateItem(angle)) {
				
				leftSprite.alpha = ALPHA_START;
				rightSprite.alpha = ALPHA_START;
				
				revolver.gameObject.SetActive(false);
				
				SlotItem item = items[target];

				item.tween.ResetToBeginning();
				item.tween.PlayForward();
				// Depth 40 lifts the target above the 20-and-up depths from UpdateItem. UpdateItem
				// no longer runs once expldTime is set, so the depth holds.
				item.depth = 40;

				expldTime = Time.time + 0.2f;
			} else if (!revolver.gameObject.activeSelf) {
				revolver.gameObject.SetActive(true);
				revolver.defaultMix = 0f;
				revolver.SetAnimation("revo_1", true);

				PlaySE(SEID.SLOT_START);
			}
		}
	}

	public void ResumeHook() {
		// Jumps straight to the reveal phase 0.2 s from now.
		expldTime = Time.time + 0.2f;
		update = true;
	}
	
	private void InitItem() {
		float targetScaleMax = 1.0f;
		for (int i = 0; i < items.Count; i++) {
			SlotItem item = items[i];
			// Example: with 5 items, pos is 0, 0.25, 0.5, 0.75 and 1, giving y values of -180,
			// -90, 0, 90 and 180.
			float pos = (float)i / (float)(items.Count - 1);
			
			item.angle = 0f;
			item.end = 0f;
			item.stop = false;

			item.pos = Mathf.Lerp(-180, 180, pos);
			item.scale = targetScaleMax;

			item.transform.localPosition = new Vector3(0f, item.pos);
			item.transform.localScale = new Vector3(targetScaleMax, targetScaleMax);
		}

		leftSide.transform.localRotation = Quaternion.Euler(0, 70, 0);
		rightSide.transform.localRotation = Quaternion.Euler(0, -70, 0);
	}

	private void RepositionItem() {
		for (int j = 0; j < items.Count; j++) {
			// Visits items in stop order starting from the index used in Update.
			int stopindex = (target + items.Count / 2 + 1 + j) % items.Count;
			SlotItem stopItem = items[stopindex];
			
			float pos = (float)j / (float)(items.Count - 1);
			stopItem.pos = Mathf.Lerp(-180, 180, positionCurve.Evaluate(pos));
			// Equals 0.8 plus 0.2 times sin(π·pos): 0.8 at both ends and 1.0 in the middle.
			stopItem.scale = 0.8f + Mathf.Lerp(0f, 0.2f, Mathf.Cos((Mathf.PI * pos) - Mathf.PI / 2));

			// Records the current angle so UpdateItem eases each item from this point over the
			// next half turn.
			stopItem.end = stopItem.angle;
		}
	}
	
	public void OnTweenFinished(SlotItem item) {
	}

	private bool UpdateItem(float angle) {
		bool stopAll = true;
		
		SlotItem otherStopItem = null;
		for (int i = 0; i < items.Count; i++) {
			SlotItem item = items[i];
			
			// Drum projection: y offset up to ±100 units. Scale runs from 1.0 at angle 0 down to
			// 0.5 at angle π.
			float x = Mathf.Sin(item.angle + Mathf.PI);
			float y = Mathf.Cos(item.angle + Mathf.PI);
			float _pos = x * 100;
			float _scale = 0.75f + ((y > 0) ? -Mathf.Lerp(0, 0.25f, y) : Mathf.Lerp(0, 0.25f, -y));
			
			// During the first half turn, each item blends from its InitItem place into the drum.
			// Mathf.Lerp clamps, so items with a negative angle stay where they are.
			if (item.angle < Mathf.PI) {
				float s = item.angle / Mathf.PI;
				
				_pos = Mathf.Lerp(item.pos, _pos, s);
				_scale = Mathf.Lerp(item.scale, _scale, s);
			} else if (item.end > 0 && item.angle > item.end) {
				
				// Tracks the item that began stopping last; its easing progress drives the side
				// alpha.
				if (otherStopItem == null || item.end > otherStopItem.end) {
					otherStopItem = item;
				}
				
				float r = (item.angle - item.end) / Mathf.PI;
				
				_pos = Mathf.Lerp(_pos, item.pos, angleCurve.Evaluate(r));
				_scale = Mathf.Lerp(_scale, item.scale, angleCurve.Evaluate(r));
				
				// Only this branch marks an item stopped, so the method returns false until every
				// item has eased in.
				if (r >= 1f) {
					item.stop = true;
				}
			}

			item.transform.localPosition = new Vector3(0f, _pos, 0f);
			item.transform.localScale = new Vector3(_scale, _scale, 1f);

			if (!item.stop) {
				stopAll = false;
			}
		}
		
		// Side sprites fade in over the first half turn, fade back out as the last item settles,
		// and the result is mapped onto 0.4 to 1.
		float alpha = 0;
		if (angle < Mathf.PI) {
			alpha = (float)angle / (float)Mathf.PI;
		} else if (otherStopItem != null) {
			alpha = 1 - (otherStopItem.angle - otherStopItem.end) / Mathf.PI;
		} else {
			alpha = 1;
		}

		alpha = Mathf.Lerp(ALPHA_START, ALPHA_END, Mathf.Clamp01(alpha));
		leftSprite.alpha = alpha;
		rightSprite.alpha = alpha;

		// The side pieces roll by the spin angle converted to degrees, in opposite directions.
		leftSide.transform.localRotation = Quaternion.Euler(0, 70, (360 * angle) / PI2);
		rightSide.transform.localRotation = Quaternion.Euler(0, -70, -(360 * angle) / PI2);
		
		// Sorts ascending by scale, so larger items get higher depths and draw in front.
		// Differences under 0.01 truncate to 0 and count as equal.
		sortitems.Sort(delegate(SlotItem a, SlotItem b) {
			return (int)((a.transform.localScale.x - b.transform.localScale.x) * 100);
		});
		
		for (int i = 0; i < sortitems.Count; i++) {
			sortitems[i].depth = i + 20;
		}
		
		return stopAll;
	}

	/// <summary>
	/// The animation.
	/// </summary>
	///<param name="duration">Duration.</param>
	/// <param name="fromPos">From position.</param>
	/// <param name="fromScale">From scale.</param>
	/// <param name="toPos">To position.</param>
	/// <param name="toScale">To scale.</param>
	/// <param name="fromAlpha">From alpha.</param>
	/// <param name="toAlpha">To alpha.</param>
	/// <param name="callback">Callback.</param>
	private void Wipe(float duration, Vector3 fromPos, Vector3 fromScale, Vector3 toPos, Vector3 toScale, float fromAlpha, float toAlpha, EventDelegate.Callback callback) {
		wipeAnim.gameObject.SetActive(true);
		
		string animName = "wipe";
		// The "wipe" clip is reused if present and its curves are rebuilt on every call, with two
		// keys per property.
		AnimationClip clip = wipeAnim.anim.GetClip (animName);
		if (clip == null) {
			clip = new AnimationClip ();
		}
		clip.legacy = true;
		clip.ClearCurves ();

		AnimationCurve posXCurve = new AnimationCurve ();
		AnimationCurve posYCurve = new AnimationCurve ();
		AnimationCurve scaleXCurve = new AnimationCurve ();
		AnimationCurve scaleYCurve = new AnimationCurve ();
		AnimationCurve alphaCurve = new AnimationCurve();
		
		posXCurve.AddKey (0f, fromPos.x);
		posXCurve.AddKey (duration, toPos.x);

		scaleXCurve.AddKey(0f, fromScale.x);
		scaleXCurve.AddKey (duration, toScale.x);

		posYCurve.AddKey (0f, fromPos.y);
		posYCurve.AddKey (duration, toPos.y);

		scaleYCurve.AddKey(0f, fromScale.y);
		scaleYCurve.AddKey (duration, toScale.y);
		
		alphaCurve.AddKey(0f, fromAlpha);
		alphaCurve.AddKey(duration, toAlpha);

		clip.SetCurve(string.Empty, typeof(Transform), "localPosition.x", posXCurve);
		clip.SetCurve(string.Empty, typeof(Transform), "localPosition.y", posYCurve);
		clip.SetCurve(string.Empty, typeof(Transform), "localScale.x", scaleXCurve);
		clip.SetCurve(string.Empty, typeof(Transform), "localScale.y", scaleYCurve);
		// Alpha is animated through the sprite's colour field on the wipe object itself.
		clip.SetCurve(string.Empty, typeof(UISprite), "mColor.a", alphaCurve);

		wipeAnim.anim.AddClip (clip, animName);
		
		// Clearing first ensures only this call's callback runs when the wipe finishes.
		wipeAnim.onFinished.Clear ();

		EventDelegate.Add (wipeAnim.onFinished, callback);
		wipeAnim.Play (animName, true, false);
	}

	/// <summary>
	/// SEを鳴らす.
	/// </summary>
	/// <param name="id">SEID.</param>
	public void PlaySE(SEID id) {
		AudioClip se;
		// Does nothing if the ID was never registered or its clip failed to load.
		if (seList.TryGetValue((int)id, out se) && se != null) {
			SoundManager.instance.PlaySE(se);
		}
	}
}
