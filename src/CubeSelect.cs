using UnityEngine;

public class CubeSelect : MonoBehaviour {
	private GameObject cube;
	
	// Subscribe to events
	void OnEnable(){
		EasyTouch.On_SimpleTap += On_SimpleTap;
	}
	
	void OnDisable(){
		EasyTouch.On_SimpleTap -= On_SimpleTap;
	}
	
	void OnDestroy(){
		EasyTouch.On_SimpleTap -= On_SimpleTap;
	}
	
	void Start(){
		cube = null;
	}
	
	#region Events
	// Simple tap
	void On_SimpleTap(Gesture gesture){
		// If the finger is on a 2D or 3D GameObject
		if (gesture.pickedObject != null){
			// Only objects named exactly "Cube" are selected.
			if ( gesture.pickedObject.name == "Cube" ){
				// Restores the previously selected cube's colour before it is replaced, so at most
				// one cube shows red.
				ResteColor();
				cube = gesture.pickedObject;
				cube.GetComponent<Renderer>().material.color = Color.red;
			}
		}
	}
	#endregion

	
	#region Methods
	// Reste color for the selected cube
	private void ResteColor(){
		if ( cube != null){
			cube.GetComponent<Renderer>().material.color = new Color(0.2352941f, 0.5607843f, 0.7882353f);
		}
	}
	#endregion
}
