/*
 * Replaces the running scene with the one named by the given string.
 */
using UnityEngine;

public class LoadExamples : MonoBehaviour {
	public void LoadExample(string level){
		Application.LoadLevel(level);
	}
}
