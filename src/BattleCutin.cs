/*
 * Plays a character cut-in as a Spine animation during battle. AddAssets registers the sprite ids
 * needed by the battle's cut-in actions and queues the shared skeleton bundle. LoadAssetAll builds
 * the skeleton asset after loading, and StartCutin shows it with the character's sprite. The
 * caller's delegate runs at most once per cut-in: at the skill_start event, on completion, or
 * immediately when nothing can play.
 */
using UnityEngine;
using System.Collections.Generic;
using BattleData;

public class BattleCutin : MonoBehaviour
{
	public delegate void CutinDelegate();

	public TweenAlpha _alpha;
	public SpineUtility _spine;

	private CutinDelegate onFinished;
	private SpineUtility.SpineAsset asset;

	public void AddAssets(BattleDirection direct, AssetBundleLoader loader, Dictionary<long, Sprite> sprites)
	{
		bool has_cutin = false;
		foreach (BattleAction act in direct.actions)
		{
			if (act.cutin != 0)
			{
				BattleParty party = direct.GetActionParty(act);
				if (party.mid != 0)
				{
					// Registers the acting member's mid as a key with no sprite yet; StartCutin
					// later looks the sprite up by the same mid.
					sprites[party.mid] = null;
					has_cutin = true;
				}
			}
		}
		if (has_cutin)
		{
			// Queued once, however many cut-in actions the battle has.
			loader.Add("cutin_motion/1");
		}
	}

	public void LoadAssetAll(AssetBundleLoader loader)
	{
		asset = new SpineUtility.SpineAssetDirect("cutin_motion/1", "skeleton");
		asset = SpineUtility.Load(asset, loader);
	}

	// --------------------------------------
	// spine event callback(spine callback)

	private void OnSpineEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		if (e.ToString() == "skill_start")
		{
			Callback();
		}
	}

	private void OnSpineComplete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		OnMoveOut();
	}

	public void StartCutin(Dictionary<long, Sprite> sprites, CutinDelegate sd, BattleCharacter bc, int cutinId)
	{
		onFinished = sd;

		Sprite sprite = null;
		sprites.TryGetValue(bc.Data.mid, out sprite);
		// A missing or still-null sprite skips the visuals entirely: the delegate runs at once and
		// the object is never activated.
		if (sprite == null)
		{
			Callback();
			return;
		}
		else
		{
			gameObject.SetActive(true);

			// 中央に寄せる
			transform.localPosition = new Vector3(0, bc.transform.localPosition.y, 0);

			// 何もループしないアニメ使用する
			Spine.TrackEntry track = null;
			_spine.sortingOrder = -1;
			_spine.Create(asset);

			// spine capture
			SpriteAttachmentLoader spl = new SpriteAttachmentLoader(
				sprite,
				Shader.Find("Spine/SkeletonGhost")
				);
			Spine.RegionAttachment ghost = spl.NewRegionAttachment(null, sprite.name, string.Empty);
			_spine.skeletonAnimation.skeleton.FindSlot("illust").Attachment = ghost;
			_spine.skeletonAnimation.skeleton.FindSlot("illust_add").Attachment = ghost;

			// A player character with cutinId 3 plays cutin_L_3; an enemy with the same id plays
			// cutin_R_3.
			string anim = (bc.is_player ? "cutin_L_" : "cutin_R_") + cutinId.ToString();
			track = _spine.SetAnimation(anim, false);
			if (track != null)
			{
				// 内部のタイムラインにあるイベントを検知するため、View側は直接渡す
				track.Event += OnSpineEvent;
				track.Complete += OnSpineComplete;
			}
			else
			{
				OnMoveOut();
			}
		}
	}

	// ----------------------
	// spine event callback
	private void OnMoveIn()
	{
	}

	private void OnInvoke()
	{
	}

	private void OnMoveOut()
	{
		gameObject.SetActive(false);

		Callback();
		EndCutin();
	}

	public void EndCutin()
	{
		gameObject.SetActive(false);
		onFinished = null;
	}

	private void Callback()
	{
		if (onFinished != null)
		{
			// onFinished is cleared before the call, so when skill_start has already fired, the
			// later completion path finds nothing to run.
			CutinDelegate cd = onFinished;
			onFinished = null;
			cd();
		}
	}
}
