using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Battalion editor (scene PartyBnEdit): shows a battalion's platoons with their members, steps
/// between battalions, opens a platoon in the platoon editor (PartyPnEdit) and goes back to the
/// scene it came from.
/// </summary>
public class PartyBn : MonoBehaviour
{
	public class BootParam
	{
		public SceneId returnScene;
		public object returnParam;
		public BootParam(SceneId returnScene, object returnParam)
		{
			this.returnScene = returnScene;
			this.returnParam = returnParam;
		}
	}

	[SerializeField] AssetBundleLoader loader;
	[SerializeField] UILabel battalionName;
	[SerializeField] UIGrid platoonGrid;
	// A platoon row: its UILabel lists the members.
	[SerializeField] GameObject platoonPrefab;

	BootParam bootParam;
	PartyBnData data;
	int current;

	public void OnStartScene(object param)
	{
		bootParam = param as BootParam ?? new BootParam(SceneId.Party, null);
		var service = new ProtocolService.DefaultService();
		service.url = "party/battalion/";
		service.onRecieveResponse += s =>
		{
			data = new PartyBnData(loader, s.responseObject.param, new CharacterIconAsset(loader));
			current = System.Math.Max(0, data.bnParties.FindIndex(b => b.is_main));
			Show();
		};
		ProtocolManager.Request(service);
	}

	void Show()
	{
		NGUITools.DestroyChildren(platoonGrid.transform);
		PartyBnData.PartyBattalion bn = data.Get(current);
		battalionName.text = bn == null ? string.Empty : bn.name;
		if (bn == null) return;
		foreach (PartyData.Party p in bn.party.parties)
		{
			GameObject row = NGUITools.AddChild(platoonGrid.gameObject, platoonPrefab);
			row.name = "Platoon" + p.pid;
			var names = new List<string>();
			foreach (PartyData.Char c in p.chars)
			{
				MasterData.Character m = c.mid == 0 ? null : MonoSingleton<DataManager>.instance.GetCharacter(c.mid);
				if (m != null) names.Add(m.name);
			}
			row.GetComponent<UILabel>().text = p.GetName() + ": " + (names.Count == 0 ? "-" : string.Join(", ", names));
		}
		platoonGrid.Reposition();
	}

	public void OnClickNext()
	{
		if (data != null && current + 1 < data.bnParties.Count) { current++; Show(); }
	}

	public void OnClickPrev()
	{
		if (data != null && 0 < current) { current--; Show(); }
	}

	/// <summary>Opens platoon PID (1-based) of the shown battalion in the platoon editor.</summary>
	public void OnClickPlatoon(int pid)
	{
		PartyBnData.PartyBattalion bn = data == null ? null : data.Get(current);
		if (bn != null)
		{
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.PartyPnEdit, new PartyPnBootParam { battalion = bn, selectPid = pid });
		}
	}

	/// <summary>The platoon editor hands back the edited battalion when it closes.</summary>
	void OnPartyEditClose(PartyBnData.PartyBattalion battalion)
	{
		if (data != null) Show();
	}

	public void OnClickReturn()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(bootParam.returnScene, bootParam.returnParam);
	}
}
