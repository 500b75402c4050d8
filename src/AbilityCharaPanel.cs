using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A fighter's plate in the opening ability show: slides in (Play), glows while its ability fires,
/// shows the ability's title, badges and the stat changes it causes.
/// </summary>
public class AbilityCharaPanel : MonoBehaviour
{
	[SerializeField] UILabel nameLabel;
	[SerializeField] UILabel titleLabel;
	[SerializeField] GameObject glow;
	[SerializeField] UIGrid badgeGrid;
	[SerializeField] UILabel statusLabel;

	[NonSerialized] public Action<AbilityCharaPanel> onFinish;
	[NonSerialized] public BattleData.BattleParty data;

	BattleAnimation battle;
	int viewIndex;

	public void Init(BattleAnimation battle, AssetBundleLoader loader, int viewIndex, int depth, BattleData.BattleParty data)
	{
		this.battle = battle;
		this.viewIndex = viewIndex;
		this.data = data;
		var master = MonoSingleton<DataManager>.instance.GetCharacter(data.mid);
		nameLabel.text = master == null ? string.Empty : master.name;
		nameLabel.depth = depth;
		glow.SetActive(false);
		titleLabel.gameObject.SetActive(false);
		statusLabel.gameObject.SetActive(false);
		NGUITools.DestroyChildren(badgeGrid.transform);
	}

	/// <summary>Enters after delay, taking duration; then onEnd(this).</summary>
	public void Play(float delay, float duration, Action<AbilityCharaPanel> onEnd)
	{
		onFinish = onEnd;
		StartCoroutine(CoAfter(delay + duration, () => { if (onFinish != null) onFinish(this); }));
	}

	public void Stop()
	{
		StopAllCoroutines();
	}

	/// <summary>Glows for duration, then calls onEnd(this).</summary>
	public void Glow(float duration, Action<AbilityCharaPanel> onEnd)
	{
		glow.SetActive(true);
		StartCoroutine(CoAfter(duration, () => onEnd(this)));
	}

	public void GlowStop()
	{
		glow.SetActive(false);
	}

	/// <summary>Shows the ability's name for duration.</summary>
	public void PlayTitle(float duration, int type, MasterData.Skill2 skill)
	{
		titleLabel.text = skill == null ? ((BattleData.ABILITYTYPE)type).ToString() : skill.name;
		titleLabel.gameObject.SetActive(true);
		StartCoroutine(CoAfter(duration, () => titleLabel.gameObject.SetActive(false)));
	}

	/// <summary>Adds a badge naming the ability kind (and its extension) after delay.</summary>
	public void AddBadge(GameObject prefab, BattleData.ABILITYTYPE type, BattleData.ABILITYTYPE extType, float delay)
	{
		StartCoroutine(CoAfter(delay, () =>
		{
			var badge = NGUITools.AddChild(badgeGrid.gameObject, prefab);
			var label = badge.GetComponentInChildren<UILabel>();
			if (label != null) label.text = extType == BattleData.ABILITYTYPE.NONE ? type.ToString() : type + "+" + extType;
			badgeGrid.Reposition();
		}));
	}

	/// <summary>Pops up a stat change ("HP +120", "SPEED -30") after delay.</summary>
	public void PlayStatusUpDown(BattleData.STATEUSTYPE type, int value, float delay)
	{
		StartCoroutine(CoAfter(delay, () =>
		{
			statusLabel.text = string.Format("{0} {1}{2}", type, value >= 0 ? "+" : string.Empty, value);
			statusLabel.gameObject.SetActive(true);
		}));
	}

	IEnumerator CoAfter(float seconds, Action action)
	{
		if (seconds > 0f) yield return new WaitForSeconds(seconds);
		action();
	}
}
