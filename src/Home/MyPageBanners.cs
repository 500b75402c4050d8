using System.Collections.Generic;
using UnityEngine;

namespace Home
{
	/// <summary>
	/// My Page's banner column: one row per entry of the home/ answer's "banners" ({url, scene}),
	/// its image fetched by url; a tap opens the row's scene.
	/// </summary>
	public class MyPageBanners : MonoBehaviour
	{
		[SerializeField]
		private UITable table;

		[SerializeField]
		private GameObject prefab;

		internal class Item : MonoBehaviour
		{
			internal SceneId scene = SceneId.None;

			private void OnClick()
			{
				if (scene != SceneId.None) MonoSingleton<SceneManager>.instance.ChangeScene(scene, null);
			}
		}

		internal void Init(ImageLoader imgLoader, IDictionary<string, object> response)
		{
			NGUITools.DestroyChildren(table.transform);
			object obj;
			var rows = response.TryGetValue("banners", out obj) ? obj as object[] : null;
			gameObject.SetActive(rows != null && rows.Length > 0);
			if (rows == null) return;
			foreach (var r in rows)
			{
				var row = r as IDictionary<string, object>;
				var go = NGUITools.AddChild(table.gameObject, prefab);
				var item = go.AddComponent<Item>();
				if (row.TryGetValue("scene", out obj)) item.scene = (SceneId)int.Parse(obj.ToString());
				if (row.TryGetValue("url", out obj)) imgLoader.LoadTexture(go.GetComponent<UITexture>(), obj.ToString(), true);
			}
			table.Reposition();
		}
	}
}
