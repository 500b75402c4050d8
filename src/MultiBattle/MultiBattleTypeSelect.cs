using UnityEngine;

namespace MultiBattle
{
	/// <summary>
	/// The TYPESELECT panel: the chosen area's levels (their power advice); the level picked becomes the battle level
	/// of the room made next, "return" goes back to the areas.
	/// </summary>
	public class MultiBattleTypeSelect : MultiBattlePanel
	{
		[SerializeField] UILabel levelsLabel;

		public override void OnActive()
		{
			var sb = new System.Text.StringBuilder();
			foreach (LevelData level in areaData.levels)
			{
				if (sb.Length > 0) sb.Append('\n');
				sb.Append(string.Format("Lv{0} {1}", level.level, level.recommend));
			}
			levelsLabel.text = sb.ToString();
		}

		/// <summary>A level's button: the area's level of that number, then the room's name.</summary>
		public void OnSelectLevel(int level)
		{
			LevelData data = areaData.levels.Find(l => l.level == level);
			if (data == null) return;
			battleLevel = data;
			if (string.IsNullOrEmpty(roomName)) roomName = battleData.defaultname;
			SetContent(CONTENT.ROOMCREATE);
		}

		public void OnPressButton(GameObject go)
		{
			if (go.name == "return") SetContent(CONTENT.AREASELECT);
		}
	}
}
