using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ability stock scene: the abilities one owned character (cid) has learnt, asked from the
/// server, of which the player picks the one set (CharacterDetailAbilitySelect does the picking
/// and the saving). The caller's onUpdate gets the new list; the scene closes with the picker.
/// </summary>
public class AbilityStock : MonoBehaviour
{
	public class Param
	{
		public string cid;
		public CharacterDetailAbilitySelect.OnUpdateCallback onUpdate;

		public Param(string cid, CharacterDetailAbilitySelect.OnUpdateCallback onUpdate)
		{
			this.cid = cid;
			this.onUpdate = onUpdate;
		}
	}

	[SerializeField] private CharacterDetailAbilitySelect abilitySelect;

	private Param param;
	private bool shown;

	void Awake()
	{
		abilitySelect.gameObject.SetActive(false);
	}

	public void OnStartScene(object param)
	{
		this.param = param as Param ?? new Param("0", null);
		var service = new ProtocolService.DefaultService();
		service.url = "card/carddetail/";
		service.request.param.Add("uid", "0");
		service.request.param.Add("cid", this.param.cid);
		service.onRecieveResponse += OnReceiveDetail;
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	private void OnReceiveDetail(ProtocolService.ProtocolServiceBase service)
	{
		MonoSingleton<SceneManager>.instance.HideLoading();
		abilitySelect.onUpdate = OnUpdate;
		abilitySelect.Show(new CharacterDetailData.Detail(service.responseObject.param));
		shown = true;
	}

	private void OnUpdate(List<CharacterDetailData.Skill> abilities)
	{
		if (param.onUpdate != null) param.onUpdate(abilities);
	}

	/// <summary>The picker hid itself (done or cancelled): the scene closes.</summary>
	void Update()
	{
		if (shown && !abilitySelect.gameObject.activeSelf)
		{
			shown = false;
			MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.AbilityStock);
		}
	}
}
