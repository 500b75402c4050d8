/*
 * Component whose Start and Update methods have empty bodies.
 */
using UnityEngine;

public class LinkFieldButtleResult : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
