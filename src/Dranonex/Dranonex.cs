/*
 * Runs the main screen of this scene. Awake gives the top and profile panels this object as their
 * owner and hides the main and mask panels. OnStartScene then highlights the home footer button,
 * shows the main panel and opens the top panel. Each switch to a panel turns the mask on before
 * the panel's Show and the animation-finished handler turns it off again, so the mask is up only
 * while a panel transition runs.
 */
using UnityEngine;

namespace Dranonex
{
	/// <summary>神巫女メインUI</summary>
	public class Dranonex : MonoBehaviour, IDranonexPanel
	{
		/// <summary>[GameObject]メインパネル</summary>
		[SerializeField]
		private GameObject mainPanel;

		/// <summary>[DranonexPanel]設定トップパネル</summary>
		[SerializeField]
		private DranonexPanel topPanel;
		
		/// <summary>[DranonexPanel]プロフィールパネル</summary>
		[SerializeField]
		private DranonexPanel favoritePanel;

		/// <summary>[GameObject]マスクパネル</summary>
		[SerializeField]
		private GameObject maskPanel;

		private void Awake()
		{
			topPanel.Init(this);
			favoritePanel.Init(this);
			mainPanel.gameObject.SetActive(false);
			maskPanel.gameObject.SetActive(false);
		}
		
		/// <summary>開始</summary>
		public void OnStartScene(object param)
		{
			MonoSingleton<SceneManager>.instance.GetFooter().SetActiveButton(Footer.TYPE.HOME);
			mainPanel.gameObject.SetActive(true);
			// null is passed as the source panel because no panel has been shown yet when the
			// scene starts.
			this.SetTop(null);
		}

		/// <summary>トップ画面を表示する</summary>
		public void SetTop(DranonexPanel from)
		{
			maskPanel.gameObject.SetActive(true);
			topPanel.Show(from, OnAnimationFinished);
		}

		/// <summary>プロフィール画面を表示する</summary>
		public void SetFavorite(DranonexPanel from)
		{
			maskPanel.gameObject.SetActive(true);
			favoritePanel.Show(from, OnAnimationFinished);
		}

		/// <summary>パネルアニメーション終了時のハンドラ</summary>
		private void OnAnimationFinished(DranonexPanel panel)
		{
			maskPanel.gameObject.SetActive(false);
		}

		/// <summary>戻るボタンのハンドラ</summary>
		public void OnPressReturn()
		{
			// Return leaves this scene for MyPage with no parameter.
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage, null);
		}
		
		/// <summary>削除された時通知</summary>
		private void OnRemoveScene()
		{
			// Stops any voice still playing when the scene is removed.
			MonoSingleton<SoundManager>.instance.StopVoice();
		}

	}//end class

}//end namespace Dranonex
