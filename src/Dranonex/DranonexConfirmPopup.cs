/*
 * Shows a confirmation popup for changing from one character to another. Show(from, to, callback)
 * stores both entries and the callback, queues icon assets for whichever entries are non-null and
 * starts the loader. OnLoadAsset then fills the icons and the message and only after that opens
 * the popup through the base Show. OnLoadAsset reads the fields that Show sets, so Show must run
 * first.
 */
using UnityEngine;

namespace Dranonex
{
	/// <summary>設定画面のパネル</summary>
	public class DranonexConfirmPopup : DranonexPopup
	{
		/// <summary>[AssetBundleLoader]アセットローダ</summary>
		[SerializeField]
		private AssetBundleLoader loader;

		/// <summary>[UILabel]確認画面メッセージラベル</summary>
		[SerializeField]
		private UILabel messageLabel;
		
		/// <summary>[CharaIcon]FromのCharaIcon</summary>
		[SerializeField]
		private CharacterIconBase fromIcon;
		
		/// <summary>[CharaIcon]ToのCharaIcon</summary>
		[SerializeField]
		private CharacterIconBase toIconIcon;
		
		private Callback callback;

		private CharacterIconAsset iconAsset;

		private MikoInfo fromInfo;

		private MikoInfo toInfo;

		/// <summary>
		/// Obsolete with error set to true, so any direct call fails to compile and callers must
		/// use the overload that takes both entries.
		/// </summary>
		[System.Obsolete("cannot use this function.", true)]
		public override void Show(Callback callback)
		{
		}

		/// <summary>変更前と変更後の巫女を指定して表示する</summary>
		/// <param name="from">変更前の巫女</param>
		/// <param name="to">変更後の巫女</param>
		/// <param name="callback">終了時のコールバック</param>
		public virtual void Show(MikoInfo from, MikoInfo to, Callback callback)
		{
			this.callback = callback;

			fromInfo = from;
			toInfo = to;

			// The loader is cleared so that only this pair's icons are queued. The icon asset is
			// created on the first call and reused after that.
			loader.Clear();
			if (iconAsset == null)
			{
				iconAsset = new CharacterIconAsset(loader);
			}
			if (fromInfo != null)
			{
				iconAsset.AddLoadMasterId(fromInfo.mid);
			}
			if (toInfo != null)
			{
				iconAsset.AddLoadMasterId(toInfo.mid);
			}
			loader.Load();
		}

		public void OnLoadAsset()
		{
			// A null side keeps the "--" name and leaves its icon untouched. For example, from
			// null and to named A give the format arguments "--" and A.
			string fromMessage = "--";
			string toMessage = "--";
			if (fromInfo != null)
			{
				fromIcon.Init(fromInfo, iconAsset);
				fromMessage = fromInfo.name;
			}
			if (toInfo != null)
			{
				toIconIcon.Init(toInfo, iconAsset);
				toMessage = toInfo.name;
			}
			messageLabel.text = Localization.Format("SK_NAVI_MSG_FORMAT", fromMessage, toMessage);

			// The popup opens only after the icons and message are set, using the callback stored
			// by Show.
			base.Show(callback);
		}
	}
}
