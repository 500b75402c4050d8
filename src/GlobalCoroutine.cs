/*
 * Runs a coroutine on a newly created GameObject holding its own GlobalCoroutine, and destroys
 * that object once the wrapped enumerator has no more steps.
 */
using UnityEngine;
using System.Collections;

public class GlobalCoroutine : MonoBehaviour {

	public static void Go(IEnumerator coroutine) {
		var g = new GameObject();
		g.name = "GlobalCoroutine";
        GlobalCoroutine gc = g.AddComponent<GlobalCoroutine>();
		if (gc != null) gc.StartCoroutine(gc.Do(coroutine));
	}

	IEnumerator Do(IEnumerator src) {
		while (src.MoveNext()) yield return src.Current;
		Destroy(gameObject);
	}

}
