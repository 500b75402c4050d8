using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The accessory detail scene: one accessory, an owned one (eid: its detail is asked from the
/// server) or one of the master table (isMaster or no eid: built from mid); its icon, name,
/// parameters, skills and profile. Closing tells the opener (parent) and removes the scene.
/// </summary>
public partial class AcceDetail : MonoBehaviour
{
	public class BootParam
	{
		public PopupParentInterface parent;
		public string eid;
		public long mid;
		public bool isMaster;
		/// <summary>Opened from the accessory list: the level reset runs here.</summary>
		public bool isFromAcceList;
	}

	[SerializeField] private AssetBundleLoader loader;
	[SerializeField] private GameObject main;
	[SerializeField] private AccessoryIconBase acceIcon;
	[SerializeField] private UILabel acceName;
	[SerializeField] private AcceDetailViewProf viewProf;
	[SerializeField] private AcceDetailSkillPanel skillPanel;
	[SerializeField] private AcceDetailViewHowto viewHowto;

	private BootParam bootParam;
	private AcceDetailData.Detail detailData;
	private AccessoryIconAsset iconAsset;

	public AcceDetailData.Detail data { get { return detailData; } }

	void Awake()
	{
		main.SetActive(false);
		iconAsset = new AccessoryIconAsset(loader);
	}

	/// <summary>
	/// An owned accessory's detail is asked by eid (equipment/detail/); one of the master table is
	/// built from mid, and where to get it is asked (equipment/howtoget/).
	/// </summary>
	public void OnStartScene(object param)
	{
		bootParam = param as BootParam ?? new BootParam();
		bool master = bootParam.isMaster || string.IsNullOrEmpty(bootParam.eid) || bootParam.eid == "0";
		if (master && MonoSingleton<DataManager>.instance.GetEquipment(bootParam.mid) == null)
		{
			// Neither an owned accessory nor one of the master table: nothing to show.
			OnClickClose();
			return;
		}
		var service = new ProtocolService.DefaultService();
		service.url = master ? "equipment/howtoget/" : "equipment/detail/";
		if (master) service.request.param.Add("mid", bootParam.mid);
		else service.request.param.Add("eid", bootParam.eid);
		service.onRecieveResponse += OnReceiveDetail;
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	private void OnReceiveDetail(ProtocolService.ProtocolServiceBase service)
	{
		MonoSingleton<SceneManager>.instance.HideLoading();
		var res = service.responseObject.param;
		var detail = service.url.StartsWith("equipment/howtoget") ? new AcceDetailData.Detail(bootParam.mid) : new AcceDetailData.Detail(res);
		object list;
		if (res.TryGetValue("howtoget", out list) && list is object[])
		{
			foreach (var info in (object[])list) detail.howtoInfos.Add(new AcceDetailData.HowtoGetInfo(info as IDictionary<string, object>));
		}
		Show(detail);
	}

	private void Show(AcceDetailData.Detail detail)
	{
		detailData = detail;
		main.SetActive(true);
		acceIcon.Init(detail, iconAsset);
		acceIcon.LockMark(detail.flock == 1);
		acceName.text = detail.master != null ? detail.master.name : string.Empty;
		ShowParam(detail);
		viewProf.Init(loader, detail);
		skillPanel.Init(detail.mid);
		viewHowto.Init(loader, detail);
		if (bootParam.parent != null) bootParam.parent.OnOpenPopup();
	}

	/// <summary>The level, parameters, skill and level reset view (AcceDetail.Param.cs, which needs the Party scene's types).</summary>
	partial void ShowParam(AcceDetailData.Detail detail);

	/// <summary>Locks or unlocks the owned accessory (the server keeps flock); the opener is told.</summary>
	public void OnClickLock()
	{
		if (detailData == null || detailData.isMaster || string.IsNullOrEmpty(detailData.eid)) return;
		var service = new ProtocolService.DefaultService();
		service.url = "equipment/lock/";
		service.request.param.Add("eid", detailData.eid);
		service.request.param.Add("flock", detailData.flock == 1 ? 0 : 1);
		service.onRecieveResponse += OnReceiveLock;
		ProtocolManager.Request(service);
	}

	private void OnReceiveLock(ProtocolService.ProtocolServiceBase service)
	{
		object flock;
		detailData.flock = service.responseObject.param.TryGetValue("flock", out flock) ? int.Parse(flock.ToString()) : 0;
		acceIcon.LockMark(detailData.flock == 1);
		if (bootParam.parent != null) bootParam.parent.OnChangeLockState(detailData.eid, detailData.flock == 1);
	}

	public void OnClickClose()
	{
		main.SetActive(false);
		if (bootParam != null && bootParam.parent != null) bootParam.parent.OnClosePopup();
		// The scene it was opened as: AcceDetail, or the gacha's AccessoryDetail and the disposal's AcceSpecialDetail.
		var root = GetComponent<SceneRoot>();
		MonoSingleton<SceneManager>.instance.RemoveScene(root != null ? root.sceneId : SceneId.AcceDetail);
	}
}
