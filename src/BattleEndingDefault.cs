/*
 * Shows the end-of-battle ranking as either damage panels or action-rank panels, chosen by whether
 * the direction has an actRank list. AddAssets stores the direction and queues icon loads.
 * StartAnimation shows the matching container and plays the main tween. OnFadeIn then lays out the
 * panels and starts them one after another. When the last panel finishes, the screen waits for a
 * press, a one-second auto-skip or a PERIOD timeout; the first of these to arrive hides the screen
 * and calls the finish callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public class BattleEndingDefault : BattleEnding
{
	[SerializeField]
	private UITweener mainPanel;

	[SerializeField]
	private List<BattleDamagePanel> dmgPanels = new List<BattleDamagePanel>();
	[SerializeField]
	private GameObject dmgContainer;
	[SerializeField]
	private GameObject actContainer;
	[SerializeField]
	private GameObject dmgSprite;
	[SerializeField]
	private GameObject actSprite;
	[SerializeField]
	private List<BattleActionPanel> actPanels = new List<BattleActionPanel>();
	[SerializeField]
	private UILabel turnLabel = null;
	[SerializeField]
	private GameObject touchSprite = null;

	private bool isRec;
	private bool autoSkip;
	/// <summary>
	/// True only between the last panel finishing and the first accepted press; it gates both
	/// OnPress and the timeout in Update.
	/// </summary>
	private bool isWait;
	private BattleData.BattleDirection battleDirecttion;
	private CharacterIconAsset iconAsset;
	private AssetBundleLoader loader;

	/// <summary>
	/// Zero means no timeout is running; OnAnimationFinished sets it to the finish time.
	/// </summary>
	private float startTime;
	/// <summary>
	/// Seconds to wait after the panels finish before the screen closes itself (30 unless set in
	/// the inspector).
	/// </summary>
	[SerializeField]
	float PERIOD = 30.0f;

	/// <summary>
	/// Every panel starts hidden; PlayDamage and PlayAction init only as many panels as there are
	/// entries.
	/// </summary>
	void Awake()
	{
		foreach (var panel in dmgPanels)
		{
			panel.gameObject.SetActive(false);
		}
		foreach (var panel in actPanels)
		{
			panel.gameObject.SetActive(false);
		}
	}

	public override void AddAssets(BattleData.BattleDirection direct, AssetBundleLoader loader)
	{
		battleDirecttion = direct;
		this.loader = loader;

		// The icon helper is kept across calls while icons are used and dropped when they are not,
		// so later code tests iconAsset for null instead of use_icon.
		if (battleDirecttion.use_icon)
		{
			if (iconAsset == null)
				iconAsset = new CharacterIconAsset(loader);
		}
		else
		{
			iconAsset = null;
		}

		if (iconAsset != null)
		{
			if (direct.actRank != null)
			{
				// Each entry's index points into players or enemies by is_player; a party with mid
				// 0 has no icon to load.
				foreach (var maxDamage in battleDirecttion.actRank)
				{
					var party = maxDamage.is_player ? battleDirecttion.players[maxDamage.index] : battleDirecttion.enemies[maxDamage.index];
					if (party.mid != 0)
						iconAsset.AddLoadMasterId(party.mid);
				}
			}
			else
			{
				foreach (var maxDamage in battleDirecttion.maxDamages)
				{
					var party = maxDamage.is_player ? battleDirecttion.players[maxDamage.index] : battleDirecttion.enemies[maxDamage.index];
					if (party.mid != 0)
						iconAsset.AddLoadMasterId(party.mid);
				}
			}
		}

		turnLabel.text = Localization.Format("BTL_TURN_FORMAT", direct.turnnum);
	}

	public override void LoadAssets(AssetBundleLoader loader)
	{
	}

	public override void StartAnimation(OnFinishDelegate onFinish, bool isRec, bool autoSkip)
	{
		this.onFinish = onFinish;
		this.isRec = isRec;
		this.autoSkip = autoSkip;
		// Clears any wait left over from an earlier run, so a stray press cannot finish this one
		// early.
		isWait = false;

		gameObject.SetActive(true);

		if (battleDirecttion.actRank != null)
		{
			dmgContainer.SetActive(false);
			actContainer.SetActive(true);
			dmgSprite.SetActive(false);
			actSprite.SetActive(true);
		}
		else
		{
			dmgContainer.SetActive(true);
			actContainer.SetActive(false);
			dmgSprite.SetActive(true);
			actSprite.SetActive(false);
		}
		mainPanel.ResetToBeginning();
		mainPanel.PlayForward();
	}

	public void OnFadeIn()
	{
		if (battleDirecttion.actRank != null)
		{
			PlayAction();
		}
		else
		{
			PlayDamage();
		}
	}

	private void PlayDamage()
	{
		var panels = new List<BattleDamagePanel>();
		// Uses min(prefab panels, entries) panels: with 5 panels and 3 maxDamages, only the first
		// 3 are used.
		for (int i = 0; i < dmgPanels.Count; i++)
		{
			if (i < battleDirecttion.maxDamages.Count)
			{
				panels.Add(dmgPanels[i]);
			}
		}
		startTime = 0.0f;

		//pos
		var height = 0f;
		foreach (var panel in panels)
		{
			height += panel.widget.height;
		}

		float y = height / 2f;
		int w = 1;
		int d = 200;
		for (int i = 0; i < panels.Count; i++)
		{
			var panel = panels[i];
			// Clearing the callback stops handlers from an earlier run from piling up on a reused
			// panel.
			panel.onFinished = null;
			// Panels are stacked from the top, centred on zero: three 100-high panels give height
			// 300 and y 150, so their centres are 100, 0 and -100.
			panel.transform.localPosition = new Vector3(0, y - panel.widget.height / 2, 0);

			var maxDamage = battleDirecttion.maxDamages[i];

			var party = maxDamage.is_player ? battleDirecttion.players[maxDamage.index] : battleDirecttion.enemies[maxDamage.index];
			panel.Init(party, maxDamage, iconAsset, loader, w, d);

			// w counts 1, 2, 3… and d goes 200, 210, 220… per panel, passed to Init.
			w++;
			d += 10;

			y -= panel.widget.height;
		}
		
		var len = 0.0f;
		var last = panels.Count > 0 ? panels[panels.Count - 1] : null;
		if (last != null)
		{
			// Only the last panel reports completion; it started with the longest delay.
			last.onFinished += OnAnimationFinished;
		}
		for (int i = 0; i < panels.Count; i++)
		{
			var panel = panels[i];

			var maxDamage = battleDirecttion.maxDamages[i];

			panel.StartAnimation(maxDamage.is_player, len);
			// Starts are staggered by 0.1 s, so the third panel begins at 0.2 s.
			len += 0.1f;

			last = panel;
		}

		// With no entries no panel will ever call back, so the wait starts at once.
		if (last == null)
			OnAnimationFinished();
	}

	private void PlayAction()
	{
		var panels = new List<BattleActionPanel>();
		for (int i = 0; i < actPanels.Count; i++)
		{
			if (i < battleDirecttion.actRank.Count)
			{
				panels.Add(actPanels[i]);
			}
		}

		//pos
		var height = 0f;
		foreach (var panel in panels)
		{
			height += panel.widget.height;
		}

		// Three 100-high panels give y = 150 - 90 = 60, so their centres fall at 10, -90 and -190.
		float y = height / 2 - 90f;		// 下に90f分移動したかったから。

		int w = 1;
		int d = 200;
		for (int i = 0; i < panels.Count; i++)
		{
			var panel = panels[i];
			panel.onFinished = null;
			panel.transform.localPosition = new Vector3(0, y - panel.widget.height / 2, 0);

			var actRank = battleDirecttion.actRank[i];

			var party = actRank.is_player ? battleDirecttion.players[actRank.index] : battleDirecttion.enemies[actRank.index];
			panel.Init(party, actRank, iconAsset, loader, w, d);

			w++;
			d += 10;

			y -= panel.widget.height;
		}
		
		var len = 0.0f;
		var last = panels.Count > 0 ? panels[panels.Count - 1] : null;
		if (last != null)
		{
			last.onFinished += OnAnimationFinished;
		}
		for (int i = 0; i < panels.Count; i++)
		{
			var panel = panels[i];

			var actRank = battleDirecttion.actRank[i];

			panel.StartAnimation(actRank.is_player, len);
			len += 0.1f;

			last = panel;
		}

		if (last == null)
			OnAnimationFinished();
	}

	private void OnAnimationFinished()
	{
		if (battleDirecttion.actRank == null)
		{
			// The touch prompt is shown only in damage mode.
			touchSprite.SetActive(true);
		}
		startTime = Time.time;

		isWait = true;

		Observable.NextFrame().Subscribe((_) => StopCapture());
		if (autoSkip)
		{
			// Invoked by name, so renaming OnAutoSkip stops auto-skip without any compile error.
			Invoke("OnAutoSkip", 1.0f);
		}
	}

	private void Update()
	{
		// Time is measured from the finish time stored in startTime; resetting startTime to 0
		// makes the timeout fire once.
		if (isWait && startTime > 0.0f && Time.time - startTime > PERIOD)
		{
			startTime = 0.0f;
			OnPress(true);
		}
	}

	void StopCapture()
	{
		if (isRec)
		{
			isRec = false;
		}
	}
	void OnAutoSkip()
	{
		OnPress(true);
	}

	void OnPress(bool isDown)
	{
		// Timeout, auto-skip and a real press all come here, and only the first one finishes,
		// because isWait is cleared before anything else runs.
		if (isDown && isWait)
		{
			isWait = false;

			StopCapture();

			gameObject.SetActive(false);
			touchSprite.SetActive(false);

			OnFinish();
		}
	}
}
