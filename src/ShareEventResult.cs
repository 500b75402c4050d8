/*
 * Popup presenting a single bonus reward over a glowing spine backdrop, with an optional sound.
 * Callers use three steps in order: AddAssets queues the reward's, backdrop's and sound's bundles;
 * OnLoadAssets fills the labels, icon, spine and clip once loading has finished; Show displays the
 * popup, reveals the button row after the delay and plays the sound. The pressed button's
 * GameObject name is passed to the finish callback as the key.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShareEventResult : MonoBehaviour
{
	public delegate void OnFinishedCallback(string key);

	[SerializeField]
	private MultiTypeIcon icon;

	[SerializeField]
	private UILabel numLabel;

	[SerializeField]
	private UILabel bonusNameLabel;

	[SerializeField]
	private UILabel commentLabel;

	[SerializeField]
	private SpineUtility spineBackLight;

	[SerializeField]
	private Commons.LongTap questButton;

	[SerializeField]
	private UIGrid buttonGrid;

	[SerializeField]
	private UILabel buttonLabel;

	private OnFinishedCallback onFinished;
	private BonusData.Loaders loaders;
	private AudioClip seClip;
	private bool showQuest;

	public class Data
	{
		public BonusData.Item bonus;
		public float delayTime;
		public string seid;

		/// <summary>
		/// Missing keys keep the defaults: null bonus, zero delay and null seid. delay is parsed
		/// from its string form, so a non-numeric value throws.
		/// </summary>
		public Data(IDictionary<string, object> data)
		{
			object o;
			if (data.TryGetValue("bonus", out o)) {
				bonus = new BonusData.Item(null, (o as IDictionary<string, object>));
			}
			if (data.TryGetValue("delay", out o)) {
				delayTime = float.Parse(o.ToString());
			}
			if (data.TryGetValue("seid", out o)) {
				seid = o.ToString();
			}
		}
	}

	public void AddAssets(AssetBundleLoader loader, Data data)
	{
		// loaders is created once, from the first loader passed, and later calls reuse it;
		// data.bonus must be non-null here.
		if (loaders == null) {
			loaders = new BonusData.Loaders(loader);
		}
		data.bonus.AddAssets(loaders);
		loader.Add("quest/result/first_bonus");
		if (!string.IsNullOrEmpty(data.seid)) {
			loader.Add("se/" + data.seid);
		}
	}

	public void OnLoadAssets(AssetBundleLoader loader, Data data)
	{
		icon.Init(loaders, data.bonus, false);
		numLabel.text = Localization.Format("CMN_NO_NAME_COUNT_FORMAT", 
			data.bonus.num);
		bonusNameLabel.text = Localization.Format("CMN_ITEMS_FORMAT", 
			data.bonus.name, data.bonus.num);
		commentLabel.text = data.bonus.comment;
		SpineUtility.SpineAssetDirect asset = new SpineUtility.SpineAssetDirect("quest/result/first_bonus", "radiation");
		SpineUtility.SpineAsset spine = SpineUtility.Load(asset, loader);
		spineBackLight.Create(spine);
		if (!string.IsNullOrEmpty(data.seid)) {
			seClip = loader.LoadObject("se/" + data.seid, data.seid) as AudioClip;
		}
	}

	public void Show(OnFinishedCallback callback, Data data, bool showQuest)
	{
		onFinished = callback;
		this.showQuest = showQuest;
		gameObject.SetActive(true);
		buttonGrid.gameObject.SetActive(false);
		spineBackLight.SetAnimation("radiation", true);
		// A zero or negative delay shows the buttons at once; otherwise Invoke calls ShowTouch by
		// name after delayTime seconds.
		if (0f < data.delayTime) {
			Invoke("ShowTouch", data.delayTime);
		} else {
			ShowTouch();
		}
		if (seClip != null) {
			MonoSingleton<SoundManager>.instance.PlaySE(seClip);
		}
	}
	
	private void ShowTouch()
	{
		// showQuest picks the button label and whether the quest button appears; the grid is
		// repositioned after the toggle so that the visible buttons are laid out.
		if (showQuest) {
			buttonLabel.text = Localization.Get("CMN_EVENT_PAGE");
			questButton.gameObject.SetActive(true);
		} else {
			buttonLabel.text = Localization.Get("CMN_RETURN");
			questButton.gameObject.SetActive(false);
		}
		buttonGrid.gameObject.SetActive(true);
		buttonGrid.Reposition();
	}

	public void OnPressButton(GameObject go)
	{
		if (onFinished != null) {
			onFinished(go.name);
		}
	}
}
