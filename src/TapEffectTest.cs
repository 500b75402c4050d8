/*
 * Spawns a tap effect under this object's parent wherever a click falls through to this object,
 * optionally destroying it after a set time.
 */
using UnityEngine;

public class TapEffectTest : MonoBehaviour
{
	public GameObject _tapEffectPrefab;

	public float _durationSeconds;

	private void OnEnable()
	{
		// Routes clicks that hit no other collider to this object; OnDisable clears the route.
		UICamera.fallThrough = gameObject;
	}


	private void OnDisable()
	{
		UICamera.fallThrough = null;
	}


	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnClick() {
		Debug.Log ("!!!"+UICamera.currentTouch.pos.x+"  "+UICamera.currentTouch.pos.y);
		Debug.Log ("!!!"+Screen.width+"  "+Screen.height);


		if (_tapEffectPrefab != null) {
			float uiScale = 1136f/(float)Screen.height;
			GameObject tapEffectobj = (GameObject)Instantiate (_tapEffectPrefab);
			tapEffectobj.transform.parent = this.transform.parent;
			tapEffectobj.transform.localScale = Vector3.one;
			// On an 1136-pixel-tall screen uiScale is 1, so a touch at (320,568) lands at local
			// (0,0).
			tapEffectobj.transform.localPosition = new Vector3 (UICamera.currentTouch.pos.x*uiScale-320, UICamera.currentTouch.pos.y*uiScale-568, 0);

			// A zero or negative duration leaves the effect in place.
			if (0f < this._durationSeconds) {
				Destroy(tapEffectobj, this._durationSeconds);
			}
		}

	}
		
}
