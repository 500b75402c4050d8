/*
 * Lays out child GameObjects in one evenly spaced row or column centred on the container, and
 * sizes the container's own widget to fit. AddItem instantiates a prefab under a given parent,
 * takes the cell size from the first item when none is set, and appends it to items. RemoveItem
 * drops and destroys a listed item. Neither call moves anything, so ResetPosition must be called
 * afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 整列コンテナ.
/// </summary>
public class ItemContainer : UIWidget {

	//================================
	// enum.
	//================================
	/// <summary> 並び順. </summary>
	public enum Arrangement {
		Horizontal,
		Vertical,
	}
	//================================
	// parameter.
	//================================
	/// <summary> 並び方向. </summary>
	public Arrangement arrangement;
	/// <summary> 項目の幅. </summary>
	public float itemWidth;
	/// <summary> 項目の高さ. </summary>
	public float itemHeight;
	/// <summary> 余白. </summary>
	public Vector2 padding = Vector2.zero;
	/// <summary> アイテムリスト. </summary>
	public List<GameObject> items = new List<GameObject>();

	//================================
	// method.
	//================================
	/// <summary> インデックスのアイテム取得. </summary>
	public T Item<T>(int index) {
		// Throws for an index outside items; gives null when that item has no T component.
		return items[index].GetComponent<T>();
	}

	/// <summary> アイテムリスト取得. </summary>
	public IEnumerable<T> Items<T>() {
		return items.Select(s => s.GetComponent<T>());
	}

	/// <summary> アイテム数. </summary>
	public int Count { get { return items.Count; } }

	/// <summary> 配置の再計算. </summary>
	public void ResetPosition() {

		int count = items.Count;

		float startPosition = 0.0f;
		if (arrangement == Arrangement.Horizontal) {
			// Each cell spans the item size plus padding on both sides; the totals are truncated
			// to whole units.
			width = (int)((itemWidth + padding.x * 2) * count);
			height = (int)(itemHeight + padding.y * 2);
			// Centre of the first cell, measured from the container centre. For itemWidth 100,
			// padding.x 10 and three items: cell 120, width 360, start 60 - 180 = -120, so the
			// items sit at -120, 0 and 120.
			startPosition = (itemWidth + (padding.x * 2)) / 2 - (width / 2);
		} else {
			width = (int)(itemWidth + padding.x * 2);
			height = (int)((itemHeight + padding.y * 2) * count);
			startPosition = (itemHeight + (padding.y * 2)) / 2 - (height / 2);
		}

		//ポジションを再配置.
		for (int i = 0; i < count; i++) {
			Transform t = items[i].transform;
			if (arrangement == Arrangement.Horizontal) {
				t.localPosition = new Vector3((itemWidth + padding.x * 2) * i + startPosition, 0.0f, 0.0f);
			} else {
				t.localPosition = new Vector3(0.0f, (itemHeight + padding.y * 2) * i + startPosition, 0.0f);
			}
		}
	}

	/// <summary> 追加. </summary>
	public T AddItem<T>(GameObject parent, GameObject prefab) {
		GameObject go = AddItem(parent, prefab);
		return go.GetComponent<T>();
	}

	/// <summary> 追加. </summary>
	public GameObject AddItem(GameObject parent, GameObject prefab) {
		GameObject go = NGUITools.AddChild(parent, prefab);
		// Only a zero size is filled in, so the first added item fixes the cell size for all later
		// ones; without a UIWidget, 100 is used.
		if (itemWidth == 0.0f) {
			UIWidget widget = go.GetComponent<UIWidget>();
			itemWidth = widget != null ? widget.width : 100;
		}
		if (itemHeight == 0.0f) {
			UIWidget widget = go.GetComponent<UIWidget>();
			itemHeight = widget != null ? widget.height : 100;
		}
		NGUITools.SetChildLayer(go.transform, go.layer);
		items.Add(go);
		return go;
	}

	/// <summary> アイテム削除. </summary>
	public void RemoveItem(GameObject go) {
		// Objects not in the list are left alone.
		if (items.Contains(go)) {
			items.Remove(go);
			UnityEngine.Object.Destroy(go);
		}
	}

	//とりあえずstaticな生成方法、コレクションしたい時にはコンポーネントとして使ってnormalな生成を使う.
	/// <summary> 生成. </summary>
	public static ItemContainer Create(GameObject parent) {

		//赤っちゃん作る.
		GameObject container = NGUITools.AddChild(parent);
		container.name = "ItemContainer";
		return container.AddComponent<ItemContainer>();
	
	}

}
