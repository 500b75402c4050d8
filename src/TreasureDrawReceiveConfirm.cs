/*
 * Runs the popup flow for confirming and claiming treasure prizes. Show hides both panels and
 * requests the confirm data; the response builds the prize list and totals and shows the main
 * panel. OnTapDone sends a claim request when the prizes are not yet received, and that response
 * shows the result texts in the prize popup; otherwise it closes. OnTapDone relies on the confirm
 * response having set confirmData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TreasureDrawReceiveConfirm : MonoBehaviour
{
	[SerializeField] private GameObject main = null;
	[SerializeField] private UIScrollView scrollView = null;
	[SerializeField] private UITable prizeTable = null;
	[SerializeField] private GameObject prizeItem = null;
	[SerializeField] private GameObject borderItem = null;
	[SerializeField] private UITable labelTable = null;
	[SerializeField] private UILabel totalLabel = null;
	[SerializeField] private UILabel unitLabel = null;
	[SerializeField] private Commons.LongTap receiveBtn = null;
	[SerializeField] private GameObject prizePop = null;
	[SerializeField] private UIScrollView prizeScrollView = null;
	[SerializeField] private UILabel prizeLabel = null;

	private TreasureDrawData.ConfirmData confirmData = null;

	public void Show()
	{
		// Both panels stay hidden until the response arrives.
		main.SetActive(false);
		prizePop.SetActive(false);
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "colosseum/treasure/confirm/";
		service.onRecieveResponse += OnReceiveResponse;
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading();
	}

	private void OnReceiveResponse(ProtocolService.ProtocolServiceBase service)
	{
		IDictionary<string, object> param = service.responseObject.param;
		confirmData = new TreasureDrawData.ConfirmData(param);
		totalLabel.text = confirmData.total;
		unitLabel.text = confirmData.unit;

		// Removing the rows from an earlier Show keeps items from piling up.
		NGUITools.DestroyChildren(prizeTable.transform);
		MonoSingleton<SceneManager>.instance.HideLoading();
		main.SetActive(true);
		// The label table is repositioned only after main is active.
		labelTable.Reposition();
		for(int i = 0; i < confirmData.prizeTickets.Count; i++)
		{
			TreasureDrawData.PrizeTicket data = confirmData.prizeTickets[i];
			TreasureDrawPrizeItem item = NGUITools.AddChild(prizeTable.gameObject, prizeItem).GetComponent<TreasureDrawPrizeItem>();
			item.Init(data);

			// Borders go only between items, so 3 tickets give 3 items and 2 borders.
			if(i + 1 < confirmData.prizeTickets.Count)
			{
				NGUITools.AddChild(prizeTable.gameObject, borderItem);
			}
		}
		// Layout runs once all rows exist, and then the scroll view returns to its start.
		prizeTable.Reposition();
		scrollView.ResetPosition();
	}

	public void OnTapDone()
	{
		// If the prizes are not yet received, this sends a claim request; if they are already
		// received, the panels just close.
		if(!confirmData.isReceived)
		{
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "colosseum/treasure/recieve/";
			service.onRecieveResponse += OnReceivePrizeResponse;
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading();
		}
		else
		{
			main.SetActive(false);
			prizePop.SetActive(false);
		}
	}

	private void OnReceivePrizeResponse(ProtocolService.ProtocolServiceBase service)
	{
		IDictionary<string, object> param = service.responseObject.param;
		TreasureDrawData.ReceivedPrizeData data = new TreasureDrawData.ReceivedPrizeData(param);
		// Each result entry becomes one line of the popup text.
		prizeLabel.text = string.Join("\n", data.texts.ToArray());

		MonoSingleton<SceneManager>.instance.HideLoading();
		main.SetActive(false);
		prizePop.SetActive(true);
		// The collider is resized to the new text before the scroll position is reset.
		prizeLabel.ResizeCollider();
		prizeScrollView.ResetPosition();
	}

	public void OnTapPrizeDone()
	{
		main.SetActive(false);
		prizePop.SetActive(false);
	}
}
