/*
 * Lists the areas of the current battle mode as scrollable banner items and lets the player pick
 * one. IsReady copies either the event or the normal areas into contents and starts loading one
 * banner bundle per area. OnLoadAsset attaches each banner texture and reports ready, and OnActive
 * then fills a pooled scroll list from contents. Clicking an item stores its area and switches to
 * type selection, while the return button goes back to mode selection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MultiBattle
{
	public class MultiBattleAreaSelect : MultiBattlePanel
	{
		[SerializeField]
		private AssetBundleLoader loader;

		[SerializeField]
		private UIScrollView scrollView;

		[SerializeField]
		private GameObject itemPrefab;

		[SerializeField]
		private UISlider slider;

		/// <summary>
		/// Areas shown in the list, indexed by the scroll content's real index; IsReady rebuilds it
		/// and OnInActive clears it.
		/// </summary>
		private List<AreaData> contents = new List<AreaData>();

		public override bool IsReady()
		{
			contents.Clear();
			if (battleMode == BATTLEMODE.EVENT)
			{
				foreach (AreaData item in this.battleData.events)
				{
					contents.Add(item);
				}
			}
			else
			{
				foreach (AreaData normal in this.battleData.normals)
				{
					contents.Add(normal);
				}
			}
			loader.Clear();
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
			foreach (AreaData content in contents)
			{
				loader.Add("multibattle/banner/" + content.areaid.ToString());
			}
			loader.Load(true);
			// Returning false keeps the panel from showing until OnLoadAsset has read the banners
			// and called OnShowReady.
			return false;
		}

		public override void OnLoadAsset()
		{
			foreach (AreaData content in contents)
			{
				content.tex = (loader.LoadObject("multibattle/banner/" + content.areaid.ToString(), "L") as Texture2D);
			}
			OnShowReady();
		}

		public override void OnActive()
		{
			MonoSingleton<SceneManager>.instance.HideLoading();
			UIScrollContent component = this.scrollView.GetComponent<UIScrollContent>();
			component.ResetAll();
			this.scrollView.restrictWithinPanel = true;
			component.onInitializeItem = OnInitializeItem;
			component.minIndex = 0;
			// With no areas, maxIndex becomes -1 and the loop below creates no items.
			component.maxIndex = contents.Count - 1;
			// At most 16 item objects are created. With more areas, the scroll content reuses them
			// and rebinds data through OnInitializeItem using the real index.
			int num = Math.Min(this.contents.Count, 16);
			for (int i = 0; i < num; i++)
			{
				GameObject gameObject = NGUITools.AddChild(this.scrollView.gameObject, this.itemPrefab);
				MultiBattleAreaItem component2 = gameObject.GetComponent<MultiBattleAreaItem>();
				component2.onClick = OnClickItem;
				OnInitializeItem(gameObject, 0, i);
			}
			component.SortBasedOnScrollMovement();
			this.scrollView.ResetPosition();
			slider.value = 0f;
		}

		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			MultiBattleAreaItem component = obj.GetComponent<MultiBattleAreaItem>();
			component.data = contents[realIdx];
		}

		private void OnClickItem(MultiBattleAreaItem item)
		{
			if (item.data != null)
			{
				this.areaData = item.data;
				SetContent(CONTENT.TYPESELECT, null);
			}
		}

		public void OnPressButton(GameObject go)
		{
			string name = go.name;
			if (name != null && name == "return")
			{
				SetContent(CONTENT.MODESELECT, null);
			}
		}

		public override void OnInActive()
		{
			this.scrollView.GetComponent<UIScrollContent>().ResetAll();
			contents.Clear();
		}
	}
}
