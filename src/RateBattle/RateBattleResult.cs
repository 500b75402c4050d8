/*
 * Shows the result screen after a rate battle in two stages. Show queues every asset the screen
 * needs on the shared loader and starts loading. OnLoadAsset then fills in the opponent, the rate
 * change and the stage, and plays the win or lose effect. When the stage changed, a rank-up or
 * rank-down animation plays first: its Spine events play the queued sound clips in order and
 * reveal the old and new stage icons one by one. The panel tween is restarted only when there is
 * no stage change or no animation entry. OnPressButton hides the screen and reports the pressed
 * button's name.
 */
using System.Collections.Generic;
using UnityEngine;


namespace RateBattle
{
	public class RateBattleResult : MonoBehaviour
	{
		public delegate void OnFinished(string name);

		[SerializeField]
		AssetBundleLoader loader;

		[SerializeField]
		GameObject mainPanel;

		[SerializeField]
		SpineUtility spineEffect;

		[SerializeField]
		SpineUtility spineRankup;

		[SerializeField]
		ColosseumNavi naviChar;

		[SerializeField]
		UITweener tween;

		[SerializeField]
		CharacterIconBase vsIcon;

		[SerializeField]
		Commons.UserTitlePrefab vsTitle;

		[SerializeField]
		UILabel vsName;

		[SerializeField]
		UILabel vsGuild;

		[SerializeField]
		UILabel vsRank;

		[SerializeField]
		GameObject rateInfo;

		[SerializeField]
		UISprite stageSprite;

		[SerializeField]
		UILabel rateLabel;

		[SerializeField]
		UILabel stageLabel;

		[SerializeField]
		UILabel nowRateLabel;

		[SerializeField]
		UILabel stepLabel;

		[SerializeField]
		UISprite b_sprite;

		[SerializeField]
		UILabel b_label;

		[SerializeField]
		UISprite n_sprite;

		[SerializeField]
		UILabel n_label;

		/// <summary>
		/// Sound clips for the stage change, in the order of change_stage.seids; seIndex is the
		/// next one to play.
		/// </summary>
		private List<AudioClip> clips = new List<AudioClip>();
		private OnFinished onFinished;
		private ResultInfo resultData;
		/// <summary>
		/// Created once, on the first Show, and reused on later calls with the same loader.
		/// </summary>
		private CharacterIconAsset charAsset;
		private int seIndex;

		/// <summary>
		/// Only queues assets and starts loading; OnLoadAsset expects every asset named here to be
		/// loaded already. The main panel and both Spine objects stay hidden until then.
		/// </summary>
		public void Show(ResultInfo data, OnFinished callback)
		{
			gameObject.SetActive(true);
			mainPanel.SetActive(false);
			MonoSingleton<SceneManager>.instance.HideHeader(false);
			MonoSingleton<SceneManager>.instance.HideFooter(false);
			spineEffect.gameObject.SetActive(false);
			spineRankup.gameObject.SetActive(false);

			resultData = data;
			onFinished = callback;

			if (!string.IsNullOrEmpty(resultData.navi_pos))
			{
				// navi_pos must be integer text; for example "120" places the navigator at (-160,
				// 120, 0).
				naviChar.transform.localPosition = new Vector3(-160f, int.Parse(resultData.navi_pos), 0f);
			}

			// Cleared before queuing, so assets from an earlier result are not loaded again.
			loader.Clear();

			if (charAsset == null)
			{
				charAsset = new CharacterIconAsset(loader);
			}

			loader.Add(resultData.win ? "battle/result/win_2" : "battle/result/lose_2");
			loader.Add("ratebattle/up");
			// Sound clips are queued here under "se/<id>", and OnLoadAsset reads them back under
			// the same paths.
			if (resultData.rateinfo.change_stage != null)
			{
				foreach (var ids in resultData.rateinfo.change_stage.seids)
				{
					loader.Add("se/" + ids);
				}
			}

			if (resultData.navi_id != 0)
			{
				naviChar.AddAssets(loader, resultData.navi_id, null);
			}
			if (resultData.vsdata != null && resultData.vsdata.favorite.mid != 0)
				charAsset.AddLoadMasterId(resultData.vsdata.favorite.mid);
			loader.Load();
		}

		private void SetEnemyInfo()
		{
			if (resultData.vsdata == null)
				return;

			vsIcon.Init(resultData.vsdata.favorite, charAsset, null);
			vsTitle.Init(resultData.vsdata.title1, resultData.vsdata.title2);
			vsName.text = resultData.vsdata.uname;
			vsGuild.text = !string.IsNullOrEmpty(resultData.vsdata.guildname) ? resultData.vsdata.guildname : Localization.Get("GLD_NOT_BELONG");
			vsRank.text = resultData.vsdata.level.ToString();
		}

		/// <summary>
		/// Uses the loaded assets to fill the screen, then either starts the stage-change animation
		/// or goes straight to OnFinisheRankup.
		/// </summary>
		public void OnLoadAsset()
		{
			mainPanel.SetActive(true);
			naviChar.spine.sortingOrder = 3;

			SetEnemyInfo();

			// The rate block is hidden when isplace is true.
			rateInfo.SetActive(!resultData.rateinfo.isplace);

			// Colour tags use the [rrggbb]...[-] markup. A change of 15 gives "[0000bb]+15[-]",
			// and a change of 0 also gets a plus sign, as "+0".
			if (resultData.rateinfo.change_rate >= 0)
				rateLabel.text = string.Format("[0000bb]+{0}[-]", resultData.rateinfo.change_rate);
			else
				rateLabel.text = string.Format("[880000]{0}[-]", resultData.rateinfo.change_rate);// no '-',because this already contain '-'

			stageSprite.spriteName = RankItem.GetStageSpriteName(resultData.rateinfo.stage);
			stageLabel.text = RankItem.GetStage(resultData.rateinfo.stage);
			nowRateLabel.text = resultData.rateinfo.rate.ToString();
			stepLabel.text = resultData.rateinfo.info;

			string spineName = string.Empty;
			string animation = string.Empty;
			if (resultData.win)
			{
				if (resultData.navi_id != 0)
					naviChar.LoadAssets(loader, "001");
				spineName = "battle/result/win_2";
				animation = string.Format("win02",resultData);
			}
			else
			{
				if (resultData.navi_id != 0)
					naviChar.LoadAssets(loader, "003");
				spineName = "battle/result/lose_2";
				animation = "lose01";
			}

			spineEffect.gameObject.SetActive(true);
			spineEffect.Create(SpineUtility.Load(new SpineUtility.SpineAssetDirect(spineName, "skeleton"), loader), string.Empty, null);
			// Only the looping clip is played, so a win shows "win02_loop" and a loss shows
			// "lose01_loop".
			spineEffect.SetAnimation(animation + "_loop", true);
			spineEffect.sortingOrder = 1;

			// All four stage-change elements start hidden; OnSpineEvent reveals them as the
			// animation reaches each event.
			b_sprite.gameObject.SetActive(false);
			b_label.gameObject.SetActive(false);
			n_sprite.gameObject.SetActive(false);
			n_label.gameObject.SetActive(false);

			if (resultData.rateinfo.change_stage != null)
			{
				b_sprite.spriteName = RankItem.GetStageSpriteName(resultData.rateinfo.change_stage.b_stage);
				b_label.text = RankItem.GetStage(resultData.rateinfo.change_stage.b_stage);
				n_sprite.spriteName = RankItem.GetStageSpriteName(resultData.rateinfo.change_stage.n_stage);
				n_label.text = RankItem.GetStage(resultData.rateinfo.change_stage.n_stage);

				clips.Clear();
				foreach (var ids in resultData.rateinfo.change_stage.seids)
				{
					clips.Add(loader.LoadObject("se/" + ids, ids.ToString()) as AudioClip);
				}
				seIndex = 0;

				spineRankup.gameObject.SetActive(true);
				spineRankup.Create(SpineUtility.Load(new SpineUtility.SpineAssetDirect("ratebattle/up", "motion"), loader), string.Empty, null);
				Spine.TrackEntry te = null;
				if (resultData.rateinfo.change_stage.rankup)
				{
					te = spineRankup.SetAnimation("ratingbattle_rankup_in", false);
				}
				else
				{
					te = spineRankup.SetAnimation("ratingbattle_rankdown_in", false);
				}
				spineRankup.sortingOrder = 5;
				// With no track entry, no events or completion will arrive, so the method finishes
				// at once to avoid leaving the screen stalled.
				if (te != null)
				{
					te.Event += OnSpineEvent;
					te.Complete += OnSpineFinished;
				}
				else
				{
					OnFinisheRankup();
				}
			}
			else
			{
				OnFinisheRankup();
			}

		}
		/// <summary>
		/// "se" events play the next clip and are ignored once every clip has been played. The
		/// IN_image events reveal the old stage first on a rank-up and the new stage first on a
		/// rank-down, with sprites before labels.
		/// </summary>
		void OnSpineEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
		{
			switch (e.ToString())
			{
				case "se":
					if (seIndex < clips.Count)
					{
						MonoSingleton<SoundManager>.instance.PlaySE(clips[seIndex]);
						seIndex++;
					}
					break;
				case "IN_image_1":
					if (resultData.rateinfo.change_stage.rankup)
						b_sprite.gameObject.SetActive(true);
					else
						n_sprite.gameObject.SetActive(true);
					break;
				case "IN_image_2":
					if (resultData.rateinfo.change_stage.rankup)
						n_sprite.gameObject.SetActive(true);
					else
						b_sprite.gameObject.SetActive(true);
					break;
				case "IN_image_3":
					if (resultData.rateinfo.change_stage.rankup)
						b_label.gameObject.SetActive(true);
					else
						n_label.gameObject.SetActive(true);
					break;
				case "IN_image_4":
					if (resultData.rateinfo.change_stage.rankup)
						n_label.gameObject.SetActive(true);
					else
						b_label.gameObject.SetActive(true);
					break;
			}
		}

		/// <summary>
		/// When the intro animation completes, the matching loop animation takes over and keeps
		/// repeating.
		/// </summary>
		void OnSpineFinished(Spine.AnimationState state, int trackIndex, int loopCount)
		{
			if (resultData.rateinfo.change_stage.rankup)
			{
				spineRankup.SetAnimation("ratingbattle_rankup_loop", true);
			}
			else
			{
				spineRankup.SetAnimation("ratingbattle_rankdown_loop", true);
			}
		}

		/// <summary>
		/// Drops the sound clips and hides the rank-up animation, then replays the panel tween from
		/// its start.
		/// </summary>
		public void OnFinisheRankup()
		{
			clips.Clear();
			spineRankup.gameObject.SetActive(false);

			tween.ResetToBeginning();
			tween.PlayForward();
		}

		public void OnAnimationFinished()
		{
			if (resultData.navi_id != 0)
				naviChar.PlayPopup(null);
		}

		/// <summary>
		/// The pressed object's name is passed to the callback, so the caller can tell which button
		/// was used.
		/// </summary>
		public void OnPressButton(GameObject go)
		{
			gameObject.SetActive(false);
			if (onFinished != null)
			{
				onFinished(go.name);
			}
		}
	}
}
