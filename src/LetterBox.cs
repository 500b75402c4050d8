/*
 * Sizes the two side bars that fill the screen beyond the base layout width. With scaling on, it
 * compares the left bar's distance from the centre at the raw scale with its distance at the base
 * scale. Only when the raw distance is larger does it move both bars to the base position and
 * widen them by the difference. With scaling off, it simply shows the bars and the textures.
 */
using UnityEngine;
using System.Collections.Generic;

public class LetterBox : MonoBehaviour
{
	[SerializeField]
	UISprite left;
	[SerializeField]
	UISprite right;
	[SerializeField]
	List<UITexture> textures = new List<UITexture>();

	void Start()
	{
		if (UIScaler.enableScaler) {
			UIRoot root = GetComponentInParent<UIRoot>();
			float wBase = UIScaler.GetScale(root);
			float wCurr = UIScaler.GetRawScale(root);

			Vector3 leftPos = left.transform.localPosition;
			Vector3 rightPos = right.transform.localPosition;

			if ((int)Mathf.Abs(leftPos.x * wCurr) > (int)Mathf.Abs(leftPos.x * wBase)) {
				left.gameObject.SetActive(true);
				right.gameObject.SetActive(true);

				left.transform.localPosition = new Vector3(leftPos.x * wBase, leftPos.y, leftPos.z);
				right.transform.localPosition = new Vector3(rightPos.x * wBase, rightPos.y, rightPos.z);
				// Width is the gap rounded to the nearest whole number; e.g. x -500 at base scale
				// 1 and raw scale 1.2 gives 600 - 500 = 100.
				left.width = (int)(Mathf.Abs(leftPos.x * wCurr) - Mathf.Abs(leftPos.x * wBase) + 0.5f);
				right.width = (int)(Mathf.Abs(rightPos.x * wCurr) - Mathf.Abs(rightPos.x * wBase) + 0.5f);
			}
		} else {
			left.gameObject.SetActive(true);
			right.gameObject.SetActive(true);
			foreach (var tex in textures) {
				tex.gameObject.SetActive(true);
			}
		}
	}
}
