using System.Collections;
using UnityEngine;

namespace RateBattle
{
	/// <summary>
	/// Shows, beside one player on the rate battle's ready screen, the stamps that player sends:
	/// the stamp's sprite for a few seconds with its sound.
	/// </summary>
	public class RateBattleStampViewer : MonoBehaviour
	{
		[SerializeField] private UISprite stampSprite;
		[SerializeField] private float showSeconds = 2f;

		private string uid;
		private AudioClip se;

		public void Init(string uid, AudioClip se)
		{
			this.uid = uid;
			this.se = se;
			stampSprite.gameObject.SetActive(false);
		}

		/// <summary>Stamps sent by someone else, or text that is no stamp, are ignored.</summary>
		internal void ShowStamp(Commons.ChatStampUtility utility, string senderUid, string text)
		{
			if (senderUid != uid || utility == null || !utility.TryToSetStampSprite(text, stampSprite)) return;
			stampSprite.gameObject.SetActive(true);
			if (se != null) MonoSingleton<SoundManager>.instance.PlaySE(se);
			StopAllCoroutines();
			StartCoroutine(HideLater());
		}

		private IEnumerator HideLater()
		{
			yield return new WaitForSeconds(showSeconds);
			stampSprite.gameObject.SetActive(false);
		}
	}
}
