/*
 * Number picker popup that builds a wrap-around list of the values 1 to max in a newly created
 * panel and centers the first value. OnInitializeItem maps each scroll position to a value. Hide
 * returns the centered label's text for "ok" or "0" otherwise, then destroys the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// コマ送り番号入力.
public class PartyPagerPopup : UIPopup {
	[SerializeField] GameObject container;
	[SerializeField] GameObject panelPrefab;
	[SerializeField] GameObject itemPrefab;
	Commons.WrapContentPanel panel; 
	List<int> items = new List<int>();
	
	[System.Obsolete("cannot use this function.", true)]
	public override void Show(UIPopup.Callback callback) {}

	public virtual void Show(int max, UIPopup.Callback callback) {
		base.Show(callback);
		// The panel is built in a coroutine after the popup opens.
		StartCoroutine(InitContents(max, callback));
	}

	IEnumerator InitContents(int max, UIPopup.Callback callback) {
		panel = NGUITools.AddChild(container, panelPrefab).GetComponent<Commons.WrapContentPanel>();
		panel.gameObject.SetActive(true);
		
		items.Clear();
		for(int i = 0; i < max; ++i) {
			items.Add(i + 1);
		}
		
		panel.wrapContent.onInitializeItem = OnInitializeItem;
		panel.wrapContent.minIndex = 0;
		panel.wrapContent.maxIndex = 0;
		// At most 8 item objects are created, and wrapContent recycles them for longer lists.
		int childrenNum = System.Math.Min(items.Count, 8);
		// With fewer than 3 values, the items are filled in directly and wrapping is turned off;
		// otherwise the wrap component places and fills them.
		if(items.Count < 3) {
			Transform firstChildTrans = null;
			for(int i = 0; i < childrenNum; ++i) {
				GameObject child = NGUITools.AddChild(panel.grid.gameObject, itemPrefab);
				if(firstChildTrans == null) {
					firstChildTrans = child.transform;
				}
				OnInitializeItem(child, 0, i);
			}
			panel.scrollView.ResetPosition();
			panel.wrapContent.enabled = false;
			yield return null;
			if(firstChildTrans != null) {
				panel.centerOnChild.CenterOn(firstChildTrans);
			}
		}
		else {
			for(int i = 0; i < childrenNum; ++i) {
				NGUITools.AddChild(panel.grid.gameObject, itemPrefab);
			}
			panel.scrollView.ResetPosition();
			panel.wrapContent.SortBasedOnScrollMovement();
			yield return null;
			if(items.Count > 0) {
				string firstLabel = items[0].ToString();
				// The label showing "1" is found by its text because the wrap has reordered the
				// children.
				foreach(Transform childTrans in panel.wrapContent.childrens) {
					if(childTrans.GetComponent<UILabel>().text == firstLabel) {
						panel.centerOnChild.CenterOn(childTrans);
						break;
					}
				}
			}
		}
	}

	public void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex)
	{
		int itemCount = items.Count;
		if(itemCount == 0) {
			return;
		}
		int nowIndex;
		if(realIndex > 0) {
			// A positive realIndex counts downward through the values, and zero or a negative one
			// counts upward. With 5 items, realIndex 1 gives (0+1)*5-1 = 4, which is value 5, and
			// realIndex 6 gives (1+1)*5-6 = 4 again. realIndex 0 gives value 1, and -2 gives index
			// 2, which is value 3.
			nowIndex = ((realIndex / itemCount + 1) * itemCount - realIndex);
			nowIndex = nowIndex % itemCount;
		}
		else {
			nowIndex = (-realIndex) % itemCount;
		}
		UILabel indexLabel = obj.GetComponent<UILabel>();
		indexLabel.text = items[nowIndex].ToString();
	}
	 
	public virtual void Hide(GameObject go) {
		string value = "0";
		if(panel != null) {
			// Only the "ok" button returns a value; any other button, or no centered item, returns
			// "0".
			if(go.name == "ok" && panel.centerOnChild.centeredObject != null) {
				value = panel.centerOnChild.centeredObject.GetComponent<UILabel>().text;
			}
			Object.DestroyImmediate(panel.gameObject);
			panel = null;
		}
		Close(value);
	}
}
