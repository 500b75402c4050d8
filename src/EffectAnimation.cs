/*
 * Keeps one shared, static cache of Spine assets per effect category, keyed by id, and plays them
 * on a component. AddAssets clears the caches, registers every asset a battle direction needs and
 * queues each asset's name on the loader. LoadAssetAll then loads every registered asset. The
 * instance methods look up an id in one category, need the asset to be enabled, build the skeleton
 * and start an animation. When building fails, most of them hide the object. Assets must be
 * registered and loaded before any Set, Play or Create call can find them.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Spine;

public class EffectAnimation : SpineUtility
{
	public static Dictionary<string, SpineAsset> effect = new Dictionary<string, SpineAsset>();
	public static Dictionary<string, SpineAsset> aria = new Dictionary<string, SpineAsset>();
	public static Dictionary<string, SpineAsset> area = new Dictionary<string, SpineAsset>();
	public static Dictionary<string, SpineAsset> aura = new Dictionary<string, SpineAsset>();
	public static Dictionary<string, SpineAsset> awake = new Dictionary<string, SpineAsset>();
	public static Dictionary<string, SpineAsset> cursor = new Dictionary<string, SpineAsset>();
	public static Dictionary<string, SpineAsset> target = new Dictionary<string, SpineAsset>();
	public static Dictionary<string, SpineAsset> dead = new Dictionary<string, SpineAsset>();

	/// <summary>
	/// Holds the same eight dictionaries as the fields above, so Clear and LoadAssetAll reach every
	/// category.
	/// </summary>
	private static List<Dictionary<string, SpineAsset>> spineAssets = new List<Dictionary<string, SpineAsset>> { effect, aria, area, aura, awake, cursor, target, dead };

	/// <summary>
	/// Each wrapper pairs a category with its path prefix; cursor and target always use id "1", so
	/// repeat calls return the same cached asset.
	/// </summary>
	public static SpineAsset AddEffectAsset(string id)
	{
		return AddAsset(effect, "effect/", id, "effect");
	}
	public static SpineAsset AddAriaAsset(string id)
	{
		return AddAsset(aria, "aria/", id, "effect");
	}
	public static SpineAsset AddAreaAsset(string id)
	{
		return AddAsset(area, "area/", id, "effect");
	}
	public static SpineAsset AddAuraAsset(string id)
	{
		return AddAsset(aura, "aura/", id, "effect");
	}
	public static SpineAsset AddAwakeAsset(string id)
	{
		return AddAsset(awake, "awake/", id, "effect");
	}
	public static SpineAsset AddDeadAsset(string id)
	{
		return AddAsset(dead, "dead/", id, "effect");
	}
	public static SpineAsset AddCursorAsset()
	{
		return AddAsset(cursor, "common/cursor_", "1", "cursor");
	}
	public static SpineAsset AddTargetAsset()
	{
		return AddAsset(target, "common/target_", "1", "target");
	}

	public static void AddAssets(BattleData.BattleDirection direct, AssetBundleLoader loader)
	{
		// Clearing first drops assets registered for an earlier battle.
		Clear();

		// Parties that share a deadmotion share one cached entry; with two deadmotion 3 parties
		// there is one "3" asset, but its name is passed to loader.Add twice.
		foreach (var party in direct.players.Values)
			loader.Add(AddDeadAsset(party.deadmotion.ToString()).assetName);
		foreach (var party in direct.enemies.Values)
			loader.Add(AddDeadAsset(party.deadmotion.ToString()).assetName);

		foreach (var act in direct.actions)
		{
			foreach (var prm in act.prms)
			{
				foreach (var tgt in prm.target)
				{
					if (!string.IsNullOrEmpty(tgt.effect.spine))
						loader.Add(AddEffectAsset(tgt.effect.spine).assetName);
				}
			}
			// An aria needs an effect with a nonzero id, while an area needs both area_effect and
			// area_anim nonzero and is keyed by area_anim.
			if (act.effect != null && act.effect.id != 0)
				loader.Add(AddAriaAsset(act.effect.id.ToString()).assetName);
			if (act.area_effect != 0 && act.area_anim != 0)
				loader.Add(AddAreaAsset(act.area_anim.ToString()).assetName);
			if (act.swap != null && !string.IsNullOrEmpty(act.swap.spine))
				loader.Add(AddEffectAsset(act.swap.spine).assetName);
		}

		// These fixed ids are queued for every battle, whatever its actions.
		loader.Add(AddAuraAsset("1").assetName);
		loader.Add(AddAwakeAsset("4").assetName);
		loader.Add(AddCursorAsset().assetName);
		loader.Add(AddTargetAsset().assetName);
	}

	public static void Clear()
	{
		foreach ( var assets in spineAssets )
			assets.Clear();
	}

	public static void LoadAssetAll(AssetBundleLoader loader)
	{
		foreach ( var assets in spineAssets )
			Load(assets, loader);
	}

	/// <summary>
	/// Get-or-create: the first registration of an id wins, and the name and objname of later calls
	/// for that id are ignored.
	/// </summary>
	public static SpineAsset AddAsset(Dictionary<string, SpineAsset> assets, string name, string id, string objname)
	{
		SpineAsset asset;
		if (!assets.TryGetValue(id, out asset))
		{
			asset = new SpineAsset(name, id, objname);
			assets.Add(id, asset);
		}
		return asset;
	}

	static void Load(Dictionary<string, SpineAsset> assets, AssetBundleLoader loader)
	{
		foreach (var asset in assets)
			SpineUtility.Load(asset.Value, loader);
	}

	#region StopPlay.

	public void Stop()
	{
		// Reset runs before the object is hidden.
		Reset();
		gameObject.SetActive(false);
	}

	#endregion

	#region Normal Animation. (effect area)

	public TrackEntry SetEffect(bool flip, string id, int skin, string anim = null, bool loop = false)
	{
		return SetMotion(effect, flip, id, skin, loop, anim);
	}

	public TrackEntry SetAria(bool flip, string id, int skin, string anim, bool loop = false)
	{
		return SetMotion(aria, flip, id.ToString(), skin, loop, anim);
	}

	public TrackEntry AddAria(bool flip, string id, int skin, string anim, bool loop = false)
	{
		return AddMotion(aria, flip, id.ToString(), skin, loop, anim);
	}

	public TrackEntry SetArea(bool flip, int id, int skin, string anim, bool loop = false)
	{
		return SetMotion(area, flip, id.ToString(), skin, loop, anim);
	}

	/// <summary>
	/// Watches track 0 only. If nothing is queued after the current entry, the object stays active
	/// only when that entry loops. With no current entry, the object is hidden.
	/// </summary>
	void OnComplete(AnimationState state, int trackIndex, int loopCount)
	{
		TrackEntry current = state.GetCurrent(0);

		if (current != null)
		{
			if (current.next == null)
			{
				gameObject.SetActive(current.loop);
			}
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	#endregion

	#region SetMotion.

	/// <summary>
	/// Returns null when the id is not registered or not enabled. It rebuilds the skeleton on every
	/// call, plays "normal" unless anim is given, and hooks OnComplete. Any exception hides the
	/// object and returns null.
	/// </summary>
	TrackEntry SetMotion(Dictionary<string, SpineAsset> assets, bool flip, string id, int skin, bool loop, string anim = null)
	{
		SpineAsset asset;
		if (!assets.TryGetValue(id, out asset) || !asset.enable)
			return null;

		TrackEntry entry = null;

		try
		{
			this.gameObject.SetActive(true);

			Create(asset, string.Empty, null, -1);

			FlipX = flip;

			entry = SetAnimation(anim == null ? "normal" : anim, loop);
			entry.Complete += OnComplete;
		}
		catch (Exception)
		{
			this.gameObject.SetActive(false);
			return null;
		}

		return entry;
	}

	/// <summary>
	/// Unlike SetMotion, this builds the skeleton only when none exists and queues the animation
	/// after the current one with delay 0. flip is applied only when building, and OnComplete is
	/// not hooked.
	/// </summary>
	public TrackEntry AddMotion(Dictionary<string, SpineAsset> assets, bool flip, string id, int skin, bool loop, string anim = null)
	{
		SpineAsset asset;
		if (!assets.TryGetValue(id, out asset) || !asset.enable)
			return null;

		TrackEntry entry = null;

		try
		{
			this.gameObject.SetActive(true);
			if (!created)
			{
				Create(asset, string.Empty, null, -1);
				FlipX = flip;
			}

			entry = AddAnimation(anim == null ? "normal" : anim, loop, 0);
		}
		catch (Exception)
		{
			this.gameObject.SetActive(false);
			return null;
		}

		return entry;
	}

	#endregion

	#region Create only.

	public bool CreateEffect(string id)
	{
		return CreateEffect(effect, id);
	}

	public bool CreateAria(string id)
	{
		return CreateEffect(aria, id);
	}

	public bool CreateArea(string id)
	{
		return CreateEffect(area, id);
	}

	public bool CreateAura(string id)
	{
		return CreateEffect(aura, id);
	}

	public bool CreateAwake(string id)
	{
		return CreateEffect(awake, id);
	}

	/// <summary>
	/// Builds the skeleton without starting an animation and returns true on success; an unknown or
	/// disabled id returns false and leaves the object as it was.
	/// </summary>
	bool CreateEffect(Dictionary<string, SpineAsset> assets, string id)
	{
		SpineAsset asset;
		if (!assets.TryGetValue(id, out asset) || !asset.enable)
			return false;

		try
		{
			this.gameObject.SetActive(true);

			Create(asset, string.Empty, null, -1);
		}
		catch (Exception)
		{
			this.gameObject.SetActive(false);
			return false;
		}
		return true;
	}

	#endregion

	/// <summary>
	/// level is used as the animation name, played looped. Each call draws a speed between 0.9 and
	/// 1.1, so auras started together drift apart. On an exception the object stays active and null
	/// is returned.
	/// </summary>
	public TrackEntry PlayAura(string id = "1", string level = "1")
	{
		try
		{
			SpineAsset asset;
			if (!aura.TryGetValue(id, out asset) || !asset.enable)
				return null;

			this.gameObject.SetActive(true);

			Create(asset, string.Empty, null, -1);

			FlipX = false;
			timeScale = UnityEngine.Random.Range(0.9f, 1.1f);

			return SetAnimation(level, true);
		}
		catch (Exception)
		{
		}
		return null;
	}

	/// <summary>
	/// Always plays the looped animation "n", at a random speed like PlayAura.
	/// </summary>
	public TrackEntry PlayAwake(string id = "1", string level = "1")
	{
		try
		{
			SpineAsset asset;
			if (!awake.TryGetValue(id, out asset) || !asset.enable)
				return null;
			this.gameObject.SetActive(true);

			Create(asset, string.Empty, null, -1);

			FlipX = false;
			timeScale = UnityEngine.Random.Range(0.9f, 1.1f);

			return SetAnimation("n", true);
		}
		catch (Exception)
		{
		}
		return null;
	}
	
	/// <summary>
	/// The skeleton is built only on the first call; later calls just switch the animation, so id
	/// matters only the first time.
	/// </summary>
	public bool PlayCursor(string animName = "loop", string id = "1")
	{
		try
		{
			if (!created)
			{
				SpineAsset asset;
				if (!cursor.TryGetValue(id, out asset) || !asset.enable)
					return false;
				this.gameObject.SetActive(true);

				Create(asset, string.Empty, null, -1);

				FlipX = false;
			}

			SetAnimation(animName, true);

			return true;
		}
		catch (Exception)
		{
		}
		return false;
	}

	/// <summary>
	/// Works like PlayCursor but always loops "loop" on the target asset.
	/// </summary>
	public bool PlayTarget(string id = "1")
	{
		try
		{
			if (!created)
			{
				SpineAsset asset;
				if (!target.TryGetValue(id, out asset) || !asset.enable)
					return false;
				this.gameObject.SetActive(true);

				Create(asset, string.Empty, null, -1);

				FlipX = false;
			}

			SetAnimation("loop", true);

			return true;
		}
		catch (Exception)
		{
		}
		return false;
	}

	/// <summary>
	/// Plays "deadeffect" once; OnComplete then hides the object because the entry does not loop.
	/// </summary>
	public bool PlayDead(string id)
	{
		SpineAsset asset;
		if (!dead.TryGetValue(id, out asset) || !asset.enable)
			return false;

		TrackEntry entry = null;

		try
		{
			this.gameObject.SetActive(true);

			Create(asset, string.Empty, null, -1);

			FlipX = false;

			entry = SetAnimation("deadeffect", false);
			entry.Complete += OnComplete;
		}
		catch (Exception)
		{
			this.gameObject.SetActive(false);
		}

		return false;
	}
}
