/*
 * Two-page tournament help popup: Show stores its arguments, resets the pages and starts loading
 * both background textures behind a loading indicator, and OnLoadAsset then applies the textures,
 * picks the entry or reward button and displays the popup. The arrow handlers slide the pages by
 * 640 units with paired tweens.
 */
using UnityEngine;

using Pd;

namespace Tournament
{
	/// <summary>
	/// トーナメントのヘルプ
	/// </summary>
	public class Help : TournamentPopup
	{
		[SerializeField]
		private AssetBundleLoader loader;

		[SerializeField]
		private TweenPosition page1;

		[SerializeField]
		private TweenPosition page2;

		[SerializeField]
		private UITexture page1BG;

		[SerializeField]
		private UITexture page2BG;

		[SerializeField]
		private Reward rewardPopup;

		[SerializeField]
		private UIButton entryButton;

		[SerializeField]
		private UIButton rewardButton;

		private UIPopup.Callback callback;

		/// <summary>
		/// When true, OnLoadAsset shows the reward button instead of the entry button.
		/// </summary>
		private bool entry = false;

		[System.Obsolete("cannot use this function.", true)] // 廃止
		public override void Show(TournamentData data, Pd.UIPopupManager.UIPopup.Callback callback) { }

		public virtual void Show(TournamentData data, Pd.UIPopupManager.UIPopup.Callback callback, bool entry)
		{

			tdata = data;
			this.callback = callback;
			this.entry = entry;

			// Reset to page 1 at rest, undoing any offsets or visibility left by earlier slides.
			page1.gameObject.SetActive(true);
			page2.gameObject.SetActive(false);
			page1.transform.localPosition = Vector3.zero;
			page2.transform.localPosition = Vector3.zero;

			loader.Clear();
			loader.Add("tournament/helpbg/1");
			loader.Add("tournament/helpbg/2");
			// The indicator stays up until OnLoadAsset hides it; the popup itself is not shown
			// yet.
			SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0);
			loader.Load();
		}

		public void OnLoadAsset()
		{
			SceneManager.instance.HideLoading(0, false);

			entryButton.gameObject.SetActive(!entry);
			rewardButton.gameObject.SetActive(entry);

			// A loaded object that is not a Texture2D leaves the background as null.
			page1BG.mainTexture = loader.LoadObject("tournament/helpbg/1", "tex") as Texture2D;
			page2BG.mainTexture = loader.LoadObject("tournament/helpbg/2", "tex") as Texture2D;

			base.Show(tdata, callback);
		}

		/// <summary>
		/// ヘルプ画面をページ番号が大きくなる方へ
		/// 右から左へアニメーション
		/// </summary>
		public void OnPressRight()
		{
			page1.gameObject.SetActive(true);
			page2.gameObject.SetActive(true);

			// Only page1's finish hides it, leaving page2 alone; clearing page2's handler drops an
			// OnLeftFinish left from a previous left slide.
			EventDelegate.Set(page1.onFinished, OnRightFinish);
			page2.onFinished.Clear();

			page1.from = Vector3.zero;
			page1.to = new Vector3(-640.0f, 0, 0);
			page1.ResetToBeginning();

			page2.from = new Vector3(640.0f, 0, 0);
			page2.to = Vector3.zero;
			page2.ResetToBeginning();

			page1.PlayForward();
			page2.PlayForward();
		}

		/// <summary>
		/// ヘルプ画面をページ番号が小さくなる方へ
		/// 左から右へアニメーション
		/// </summary>
		public void OnPressLeft()
		{
			page1.gameObject.SetActive(true);
			page2.gameObject.SetActive(true);

			page1.onFinished.Clear();
			// Mirror of OnPressRight: page2 slides back out to +640 and then hides, while page1
			// returns from -640.
			EventDelegate.Set(page2.onFinished, OnLeftFinish);

			page1.from = new Vector3(-640.0f, 0, 0);
			page1.to = Vector3.zero;
			page1.ResetToBeginning();

			page2.from = Vector3.zero;
			page2.to = new Vector3(640.0f, 0, 0);
			page2.ResetToBeginning();

			page1.PlayForward();
			page2.PlayForward();
		}

		public void OnPressReward()
		{
			rewardPopup.Show(tdata, null);
		}

		private void OnRightFinish()
		{
			page1.gameObject.SetActive(false);
		}

		private void OnLeftFinish()
		{
			page2.gameObject.SetActive(false);
		}
	}
}
