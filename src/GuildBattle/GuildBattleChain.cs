/*
 * Plays a slot-reel animation that spins a ring of item widgets, stops it with the item at
 * chain.index in the middle, reveals that item, and then reports completion. Show stores the
 * per-slot data and starts asset loading. OnLoadAsset prepares the widgets and plays the light
 * wipe, and OnWipeLightsFinished zooms the panel in through Wipe. OnFadeIn then arms Update, which
 * runs three timed phases keyed on startTime, expldTime and endTime. Resume wipes the panel out,
 * shows the bonus popup when bonus data exists, invokes the finish callback, and deactivates the
 * object through EndSlot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GuildBattle {
	public class GuildBattleChain : MonoBehaviour
	{
		static float PI2 = Mathf.PI * 2;
		/// <summary>
		/// Spin speed in radians per second, which is three full turns per second, so after 0.5 s
		/// the reel has turned 3π radians.
		/// </summary>
		static float ROUNDRATE = PI2 * 3;
		/// <summary>
		/// Alpha of the side sprites while idle or settled; UpdateItem raises it towards ALPHA_END
		/// during the first half turn and lowers it back as the last item settles.
		/// </summary>
		static float ALPHA_START = 0.4f;
		static float ALPHA_END = 1.0f;
		 
		public AssetBundleLoader loader = null;
		public List<SlotItem> items = new List<SlotItem>();
		/// <summary>
		/// Holds the same items as the items list, re-sorted by scale every frame so that larger,
		/// nearer items get a higher depth.
		/// </summary>
		List<SlotItem> sortitems = new List<SlotItem>();
 
		event SlotDelegate onFinished;
		/// <summary>
		/// Keeps at most the first five slot names, so with 7 slots only 5 entries are stored. An
		/// empty or null name becomes a null entry, which InitAction shows as an empty capsule.
		/// </summary>
		public void Show(SlotDelegate sd, BattleChain chain)
		{
			this.onFinished = sd;
			this.slotdata = new List<SlotData>();
			for(int i=0; i<5; i++) {
				if(i < chain.slots.Count) {
					this.slotdata.Add(!string.IsNullOrEmpty(chain.slots[i]) ? new SlotData(chain.slots[i]) : null);
				}
			}
			// Index of the item the reel must stop on; OnLoadAsset resets out-of-range values to 0
			// before Update indexes items with it.
			this.target = chain.index;

			loader.Clear();
			this.bonusData = chain.data;
			if(this.bonusData != null) {
				bonusPopup.AddAssets(loader, this.bonusData);
			}

			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
			loader.Load(true);
		}

		public GuildBattleSlotBonus bonusPopup = null;
		/// <summary>
		/// Hides the loading indicator shown by Show, resets every item to the idle column and
		/// restarts the wipeLights tweens; the reel does not move until OnFadeIn sets update.
		/// </summary>
		public void OnLoadAsset()
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0, false);
			gameObject.SetActive(true);
			// 報酬分を読み込む
			if(this.bonusData != null) {
				bonusPopup.OnLoadAssets(loader);
			}
			targetPos = Vector3.zero;
			if(target < 0 || target >= items.Count) {
				target = 0;
			}
			update = false;
			InitAction();
			lights.gameObject.SetActive(false);
			revolver.gameObject.SetActive(false);
			wipeLights.gameObject.SetActive(true);
			wipeLights.transform.localPosition = targetPos;
			leftSprite.alpha = ALPHA_START;
			rightSprite.alpha = ALPHA_START;
			foreach(UITweener tw in wipeLights.GetComponents<UITweener>()) {
				tw.ResetToBeginning();
				tw.PlayForward();
			}
		}
		public void OnWipeLightsFinished()
		{
			wipeLights.gameObject.SetActive(false);
			// Zooms the panel in over 0.2 s, from scale 0 at targetPos to scale 4 at the origin,
			// with alpha going from 1 to 0.6, and then calls OnFadeIn.
			Wipe(0.2f, targetPos, new Vector3(0, 0, 0), Vector3.zero ,new Vector3(4, 4, 1), 1, 0.6f, OnFadeIn); 
		}

		public GameObject slotPanel;
		public GameObject leftSide;
		public GameObject rightSide;
		public UISprite leftSprite;
		public UISprite rightSprite;
		public UIWidget lights;
		public SpineUtility revolver;
		public UIAnimation wipeAnim;
		public UISprite wipeLights;
		public AnimationCurve positionCurve;
		public AnimationCurve angleCurve;

		/// <summary>
		/// Dropping onFinished here means a repeated OnCloseBonusPopup does not invoke the previous
		/// caller again.
		/// </summary>
		public void EndSlot()
		{
			gameObject.SetActive(false);
			update = false;
			onFinished = null;
		}

		void OnFadeIn()
		{
			wipeAnim.gameObject.SetActive(false);
			slotPanel.gameObject.SetActive(true);
			update = true;
			// Spinning starts 0.2 s later. A zero in expldTime or endTime means that phase has not
			// been reached, and Update checks those first.
			startTime = Time.time + 0.2f;
			expldTime = 0;
			endTime = 0;
			stopAngle = 0;
			stopRotate = false;
		}

		public class SlotData
		{
			public SlotData(string name){
				this.name = name;
			}
			public string name;
		}
		void Resume()
		{
			revolver.gameObject.SetActive(false);
			slotPanel.gameObject.SetActive(false);
			update = false;
			// Reverses the zoom-in, going from scale 4 to 0 and from alpha 0.6 to 1, and ends in
			// OnFadeOut.
			Wipe(0.2f, Vector3.zero, new Vector3(4, 4, 1), targetPos, new Vector3(0, 0, 0), 0.6f, 1, OnFadeOut); 
		}
		void OnFadeOut()
		{
			wipeAnim.gameObject.SetActive(false);
			if(this.bonusData != null) {
				// 演出後にボーナスがあれば表示する
				this.bonusPopup.Show(OnCloseBonusPopup);
			} else {
				OnCloseBonusPopup();			
			}
		}

		/// <summary>
		/// Final step of every run, reached directly or when the bonus popup closes; the callback
		/// runs before EndSlot deactivates the object.
		/// </summary>
		void OnCloseBonusPopup()
		{
			if(this.onFinished != null) {
				this.onFinished();
			}
			EndSlot();		
		}
		/// <summary>
		/// Items with an index below slotdata.Count are tinted pale green. Filled ones show the
		/// name and a type badge, null ones show a no-ability sprite, and items past slotdata use
		/// white with a third sprite set. Update later checks whether the type badge is active to
		/// choose the reveal animation.
		/// </summary>
		void InitAction()
		{
			slotPanel.gameObject.SetActive(false);
			sortitems.Clear();
			for(int i=0; i<items.Count; i++) {
				SlotItem item = items[i];
				sortitems.Add(item);
				lights.gameObject.SetActive(false);
				if(i < slotdata.Count) {
					item.color = new Color(0.7f, 1, 0.7f, 1);
					if(slotdata[i] != null) {
						item.noability.gameObject.SetActive(false);
						item.type.gameObject.SetActive(true);
						item.type.spriteName = "type_1";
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

		/// <summary>
		/// Phases are checked latest first. Once endTime is set, it waits 0.5 s and calls Resume;
		/// once expldTime is set, it waits 0.2 s and reveals the target; otherwise it spins the
		/// reel.
		/// </summary>
		void Update(){
			if(update == false) return;
			if(endTime != 0) {
				if(Time.time > endTime) {
					update = false;
					Resume();
				}
				return;
			}
			if(expldTime != 0) {
				if(Time.time > expldTime) {
					// Reveal: the capsule is hidden. Only for a filled slot (type badge active) is
					// the glow spun 135 degrees from a random start, and the B revolver clip plays
					// instead of A.
					SlotItem item = items[target];
					item.capsule.gameObject.SetActive(false);
					if(item.type.gameObject.activeSelf) {
						lights.gameObject.SetActive(true);
						TweenRotation tr = lights.GetComponent<TweenRotation>();
						if(tr != null) {
							float rad = UnityEngine.Random.Range(0, 360);
							tr.from = new Vector3(0, 0, rad);
							tr.to = new Vector3(0, 0, rad-135);
						}
						foreach(UITweener tw in lights.GetComponents<UITweener>()) {
							tw.ResetToBeginning();
							tw.PlayForward();
						}	
						
					}					
					revolver.gameObject.SetActive(true);
					revolver.defaultMix = 0;
					if(item.type.gameObject.activeSelf) {
						revolver.SetAnimation("revo_2-B", false);			
					} else {
						revolver.SetAnimation("revo_2-A", false);			
					}

					item.fix.gameObject.SetActive(true);
					foreach(UITweener tw in item.fix.GetComponents<UITweener>()) {
						tw.ResetToBeginning();
						tw.PlayForward();
					}
					endTime = Time.time + 0.5f;
				}
				return;
			}

			if(Time.time > startTime) {
				float t = Time.time - startTime;
				float rotate = ROUNDRATE * t;
				for(int i=0; i<items.Count; i++) {
					SlotItem item = items[i];
					// Items are spaced evenly around the circle and lag by their index; with 5
					// items, item 2 trails item 0 by 4π/5 and starts with a negative angle.
					item.angle = rotate - i * PI2/items.Count;
				}
				// After 0.8 s of spinning, the code watches tg, the item that RepositionItem maps
				// to per 0. Once that item passes the next whole turn, every item's resting slot
				// is fixed, and each item settles over the following half turn.
				if(t > 0.8f && stopRotate == false) {
					int tg = (target + items.Count/2 + 1)%items.Count;
					SlotItem item = items[tg];
					if(stopAngle == 0) {
						// ぴったり停止するまでの角度を１回転単位で算出する
						stopAngle = (int)((rotate+PI2)/PI2)*PI2;
					}
					if(item.angle > stopAngle) {
						stopRotate = true;
						RepositionItem();
					}
				}
				// True only once every item has settled. The target is then tweened, raised to
				// depth 40 above the 20-based sorted depths, and the reveal is scheduled 0.2 s
				// later. Until then, the looping revo_1 clip is started whenever the revolver is
				// inactive.
				if(UpdateItem(rotate)){
					leftSprite.alpha = ALPHA_START;
					rightSprite.alpha = ALPHA_START;
					revolver.gameObject.SetActive(false);
					SlotItem item = items[target];
					item.tween.ResetToBeginning();
					item.tween.PlayForward();
					item.depth = 40;
					expldTime = Time.time + 0.2f;
				} else {
					if(revolver.gameObject.activeSelf == false) {
						revolver.gameObject.SetActive(true);
						revolver.defaultMix = 0;
						revolver.SetAnimation("revo_1", true);
					}
				}
			}
		}

		/// <summary>
		/// Re-enters the reveal phase 0.2 s from now; endTime must still be 0, or Update goes
		/// straight to the end phase.
		/// </summary>
		public void ResumeHook()
		{
			expldTime = Time.time + 0.2f;
			update = true;
		}

		/// <summary>
		/// Slot entries from Show, at most five; null entries mark empty slots.
		/// </summary>
		List<SlotData> slotdata = null;
		bool update = false;
		int target = 0;
		float startTime = 0;
		float expldTime = 0;
		float endTime = 0;
		float stopAngle = 0;
		bool stopRotate = false;
		Vector3 targetPos;
		BonusData.Loaders loaders;
		IDictionary<string,object> bonusData;


		/// <summary>
		/// Places items in an idle column spaced evenly from y = -180 to 180 at scale 1, and clears
		/// the spin state. With 5 items the positions are -180, -90, 0, 90 and 180. Because per
		/// divides by Count - 1, at least two items are needed.
		/// </summary>
		void InitItem() 
		{
			float IDLEL_SCALE = 1.0f;
			for(int i=0; i<items.Count; i++) {
				SlotItem item = items[i];
				float per = (float)i / (float)(items.Count-1);
				item.angle = 0;
				item.end = 0;
				item.stop = false;
				item.pos = Mathf.Lerp(-180, 180, per);
				item.scale = IDLEL_SCALE;
				item.transform.localPosition = new Vector3(0, item.pos, 0);
				item.transform.localScale = new Vector3(IDLEL_SCALE, IDLEL_SCALE, 0);
			}
			leftSide.transform.localRotation = Quaternion.Euler(0, 70, 0);
			rightSide.transform.localRotation = Quaternion.Euler(0, -70, 0);
		}

		/// <summary>
		/// Walks the ring starting at tg, so with 5 items and target 0, items 3, 4, 0, 1 and 2 get
		/// per 0, 0.25, 0.5, 0.75 and 1. Scale is 0.8 + 0.2·cos(π·per − π/2), so the ends get 0.8
		/// and the target in the middle gets 1.0. end records each item's current angle, from which
		/// UpdateItem measures the settling half turn.
		/// </summary>
		void RepositionItem()
		{
			for(int i=0;i<items.Count;i++) {
				int tg = (target + items.Count/2 + 1 + i)%items.Count;
				SlotItem item = items[tg];
				float per = (float)i / (float)(items.Count-1);
				item.pos = Mathf.Lerp(-180, 180, positionCurve.Evaluate(per));
				item.scale = 0.80f + Mathf.Lerp(0, 0.20f, Mathf.Cos(Mathf.PI * per -Mathf.PI*0.5f));
				item.end = item.angle;
			}
		}
		public void OnTweenFinished(SlotItem item)
		{
		}

		/// <summary>
		/// Each item follows a circle of radius 100 in y, with y = −100·sin(angle) and scale 0.75 +
		/// 0.25·cos(angle), so the scale is 1.0 at angle 0 and 0.5 at π. This path is blended with
		/// the idle column during the first half turn and with the RepositionItem slot after end.
		/// The method returns true only when every item is marked stop.
		/// </summary>
		bool UpdateItem(float angle ) 
		{
			bool res = true;
			SlotItem last = null;
			int i;
			for(i=0; i<items.Count; i++) {
				SlotItem item = items[i];
				float sin = Mathf.Sin(item.angle + Mathf.PI);
				float cos = Mathf.Cos(item.angle + Mathf.PI);
				float y = sin * 100;
				float s = 0.75f;
				s += cos > 0? -Mathf.Lerp(0,0.25f, cos) : Mathf.Lerp(0,0.25f, -cos);
				if(item.angle < Mathf.PI) {
					// 通過を遅延させる
					// 左側の中央が通過
					float percent = item.angle / (Mathf.PI);
					y = Mathf.Lerp(item.pos, y, percent);
					s = Mathf.Lerp(item.scale, s, percent);
				} else {
					if(item.end > 0 && item.angle > item.end) {
						if(last == null || item.end > last.end) {
							last = item;
						}
						// Settling progress over half a turn past end: p = 0.5 means the item has
						// turned π/2 since RepositionItem; angleCurve shapes the blend.
						float p = (item.angle - item.end)/Mathf.PI;
						y = Mathf.Lerp(y, item.pos, angleCurve.Evaluate(p));
						s = Mathf.Lerp(s, item.scale, angleCurve.Evaluate(p));
						if(p >= 1) {
							item.stop = true;
						}
					}
				}
				item.transform.localPosition = new Vector3(0, y, 0);
				item.transform.localScale = new Vector3(s, s, 1);
				if(item.stop == false) {
					res = false;
				}
			}
			// The side sprites brighten from 0.4 to 1 during the first half turn. They then dim as
			// the item with the largest end settles, returning to 0.4 once it has turned π past
			// end.
			float a = 0;
			if(angle < Mathf.PI) {
				a = angle / Mathf.PI;
			} else {
				if(last != null){
					a = 1.0f - (last.angle - last.end)/Mathf.PI;
				} else {
					a= 1;
				}
			}
			a = Mathf.Lerp(ALPHA_START, ALPHA_END, Mathf.Clamp01(a));
			leftSprite.alpha = a;
			rightSprite.alpha = a;
			// The side panels roll with the reel, one degree of z per degree of spin, in opposite
			// directions.
			leftSide.transform.localRotation = Quaternion.Euler(0, 70, 360*angle/PI2);
			rightSide.transform.localRotation = Quaternion.Euler(0, -70, -360*angle/PI2);
			// 深度計算
			// 画面手前に近いほど深度を上げる
			sortitems.Sort((lhs, rhs) => {
				Vector3 p = lhs.transform.localScale;
				// Scale differences are multiplied by 100 and truncated, so items within 0.01 of
				// each other compare equal and may come out in any relative order.
				return (int)((p.x - rhs.transform.localScale.x) * 100);
			});
			for(i=0; i<sortitems.Count; i++) {
				// 上下左右のメニューより前面に表示するため十分な深度値+10
				sortitems[i].depth = i + 20;
			}

			return res;
		}

		/// <summary>
		/// Rewrites the legacy clip named wipe with two-key curves over duration seconds for
		/// position x/y, scale x/y and the sprite colour's alpha. It then plays the clip with
		/// callback as the only onFinished handler.
		/// </summary>
		void Wipe(float duration, Vector3 fromPos, Vector3 fromScale, Vector3 toPos, Vector3 toScale, float fromAlpha, float toAlpha, EventDelegate.Callback callback)
		{
			wipeAnim.gameObject.SetActive(true);
			string clipName = "wipe";
			AnimationClip clip = wipeAnim.anim.GetClip(clipName);
			if(clip == null) {
			 	clip = new AnimationClip();
			}
			clip.legacy = true;
			clip.ClearCurves();
			AnimationCurve curveposx = new AnimationCurve();
			AnimationCurve curveposy = new AnimationCurve();
			AnimationCurve curvescalex = new AnimationCurve();
			AnimationCurve curvescaley = new AnimationCurve();
			AnimationCurve curvealpha = new AnimationCurve();
			curveposx.AddKey(0, fromPos.x);
			curveposx.AddKey(duration, toPos.x);
			curvescalex.AddKey(0, fromScale.x);
			curvescalex.AddKey(duration, toScale.x);
			curveposy.AddKey(0, fromPos.y);
			curveposy.AddKey(duration, toPos.y);
			curvescaley.AddKey(0, fromScale.y);
			curvescaley.AddKey(duration, toScale.y);
			curvealpha.AddKey(0, fromAlpha);
			curvealpha.AddKey(duration, toAlpha);
			clip.SetCurve(string.Empty, typeof(Transform), "localPosition.x", curveposx);
			clip.SetCurve(string.Empty, typeof(Transform), "localPosition.y", curveposy);
			clip.SetCurve(string.Empty, typeof(Transform), "localScale.x", curvescalex);
			clip.SetCurve(string.Empty, typeof(Transform), "localScale.y", curvescaley);
			clip.SetCurve(string.Empty, typeof(UISprite), "mColor.a", curvealpha);
			wipeAnim.anim.AddClip(clip, clipName);

			wipeAnim.onFinished.Clear();
			EventDelegate.Add(wipeAnim.onFinished, callback);
			wipeAnim.Play(clipName, true, false);			
		}
		public delegate void SlotDelegate();
	}
}
