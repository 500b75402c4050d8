/*
 * Scene host that hides the ranking popup on wake, shows it when the scene starts, and removes the
 * ranking scene once the popup closes.
 */
namespace Ranking
{
	using UnityEngine;

	/// <summary>
	/// ダイアログ管理クラス
	/// </summary>
	internal class Ranking : MonoBehaviour
	{
		// ランキングダイアログ
		[SerializeField] RankingPopup mainPanel = null;

		/// <summary>
		/// 起動.
		/// </summary>
		private void Awake()
		{
			mainPanel.gameObject.SetActive(false);
		}

		private void OnStartScene(object bootParam)
		{
			mainPanel.Show(OnCloseCallback);
		}

		private void OnCloseCallback(object obj)
		{
			MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.Ranking);
		}
	}
}
