/*
 * Claims the pending campaign present: it sends the stored campaign's cid and code to
 * "campaign/present/", clears the stored campaign on reply, and shows main only when status is 0.
 * Otherwise it removes its own scene.
 */
using UnityEngine;
using Commons;
using System.Collections;
using System.Collections.Generic;

// キャンペーンプレゼント.
public class CampaignPresent : MonoBehaviour
{
	// 本体.
	public GameObject main;

	// Awake.
	private void Awake()
	{
		this.main.SetActive(false);
	}

	// シーン開始.
	public void OnStartScene()
	{
		//キャンペーン情報がnullならば、閉じる。
		if (MonoSingleton<DataManager>.instance.campaignData == null)
		{
			this.OnClose();
			return;
		}

		// リクエスト生成.
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url		   = "campaign/present/";
		service.request.param.Add("cid", MonoSingleton<DataManager>.instance.campaignData.cid);
		service.request.param.Add("code", MonoSingleton<DataManager>.instance.campaignData.code);
		// 通信完了時のコールバック.
		service.onRecieveResponse += OnReceive;
		// 新しい通信リクエストの登録.
		ProtocolManager.Request(service);
	}

	// 通信受け取り.
	private void OnReceive(ProtocolService.ProtocolServiceBase service)
	{
		// Cleared on every reply, so the same campaign is not sent again.
		MonoSingleton<DataManager>.instance.campaignData = null;

		IDictionary<string, object> data = service.responseObject.param;

		object temp    = null;
		// Status defaults to 1, so a reply without "status" closes the scene.
		int    status  = 1;

		if (data.TryGetValue("status", out temp))
		{
			status = int.Parse(temp.ToString());
		}

		// 0=警告なし
		if (status == 0)
		{
			this.main.SetActive(true);
		}
		else
		{
			this.OnClose();
		}
	}

	// 閉じる.
	public void OnClose()
	{
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.CampaignPresent);
	}
}
