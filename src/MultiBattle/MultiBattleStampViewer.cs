using System.Collections;
using UnityEngine;

namespace MultiBattle
{
	/// <summary>One room member's stamp balloon: shows the stamps that member sends for a while, with a sound.</summary>
	public class MultiBattleStampViewer : MonoBehaviour
	{
		[SerializeField] private UISprite stampSprite;
		[SerializeField] private UILabel nameLabel;
		[SerializeField] private float showSeconds = 2f;

		private string uid;
		private AudioClip se;

		/// <summary>Follows the member uid (empty: nobody); name is shown beside the stamp when given.</summary>
		public void Init(string uid, AudioClip se, string name)
		{
			this.uid = uid;
			this.se = se;
			if (nameLabel != null) nameLabel.text = name;
			HideStamp();
		}

		/// <summary>Stamps sent by someone else, or text that is no stamp, are ignored.</summary>
		internal void ShowStamp(Commons.ChatStampUtility utility, string senderUid, string text)
		{
			if (string.IsNullOrEmpty(uid) || senderUid != uid || utility == null || !utility.TryToSetStampSprite(text, stampSprite)) return;
			gameObject.SetActive(true);
			stampSprite.gameObject.SetActive(true);
			if (se != null) MonoSingleton<SoundManager>.instance.PlaySE(se);
			StopAllCoroutines();
			StartCoroutine(HideLater());
		}

		public void HideStamp()
		{
			StopAllCoroutines();
			if (stampSprite != null) stampSprite.gameObject.SetActive(false);
		}

		private IEnumerator HideLater()
		{
			yield return new WaitForSeconds(showSeconds);
			stampSprite.gameObject.SetActive(false);
		}
	}
}
