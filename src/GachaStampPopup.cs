/*
 * A popup with two content views, a reset confirmation and a reset result; each Show call makes
 * one visible, hides the other and then activates the popup. Data comes from a server dictionary,
 * and ShowResetConfirm keeps a callback that a tap on the "reset" button runs once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class GachaStampPopup : MonoBehaviour
{
	public class Data
	{
		public string title;

		public string maintxt;

		public string caution;

		public bool disableOK;

		/// <summary>
		/// A null dictionary leaves every field at its default, and "dsblok" equal to 1 sets
		/// disableOK.
		/// </summary>
		public Data(System.Collections.Generic.IDictionary<string, object> data)
		{
			if (data == null)
			{
				return;
			}
			if (data.TryGetValue("title", out var value))
			{
				title = value.ToString();
			}
			if (data.TryGetValue("maintxt", out value))
			{
				maintxt = value.ToString();
			}
			if (data.TryGetValue("caution", out value))
			{
				caution = value.ToString();
			}
			if (data.TryGetValue("dsblok", out value))
			{
				disableOK = int.Parse(value.ToString()) == 1;
			}
		}
	}

	[Serializable]
	public class PopupContentsView
	{
		public GameObject obj;

		public UILabel titleText;

		public UILabel meinText;

		public UILabel cautionText;

		/// <summary>
		/// Empty or null fields keep the label's previous text rather than clearing it.
		/// </summary>
		public void Show(Data data)
		{
			if (data != null)
			{
				if (!string.IsNullOrEmpty(data.title))
				{
					titleText.text = data.title;
				}
				if (!string.IsNullOrEmpty(data.maintxt))
				{
					meinText.text = data.maintxt;
				}
				if (!string.IsNullOrEmpty(data.caution))
				{
					cautionText.text = data.caution;
				}
			}
			obj.SetActive(true);
		}

		public void Hide()
		{
			obj.SetActive(false);
		}
	}

	public delegate void PopupCallback();

	[SerializeField]
	private PopupContentsView resetConfirmView;

	[SerializeField]
	private PopupContentsView resetResultView;

	[SerializeField]
	private Commons.LongTap resetBtn;

	private PopupCallback onExecuteReset;

	/// <summary>
	/// Unlike PopupContentsView.Show, this needs a non-null data, because disableOK is read from
	/// it.
	/// </summary>
	public void ShowResetConfirm(Data data, PopupCallback callback)
	{
		onExecuteReset = callback;
		resetBtn.isEnabled = !data.disableOK;
		resetConfirmView.Show(data);
		resetResultView.Hide();
		((Component)this).gameObject.SetActive(true);
	}

	public void ShowResetResult(Data data)
	{
		resetResultView.Show(data);
		resetConfirmView.Hide();
		((Component)this).gameObject.SetActive(true);
	}

	public void Hide()
	{
		((Component)this).gameObject.SetActive(false);
	}

	/// <summary>
	/// Buttons are told apart by GameObject name. The callback is cleared before it runs, so a
	/// second tap does nothing unless ShowResetConfirm has set a new one.
	/// </summary>
	public void OnTapButton(GameObject obj)
	{
		if (((UnityEngine.Object)obj).name == "close")
		{
			Hide();
		}
		else if (((UnityEngine.Object)obj).name == "reset" && onExecuteReset != null)
		{
			PopupCallback popupCallback = onExecuteReset;
			onExecuteReset = null;
			popupCallback();
		}
	}
}
