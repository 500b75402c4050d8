using UnityEngine;

public class MutliFingersScreenTouch : MonoBehaviour {
	public GameObject touchGameObject;
	
	// Subscribe to event
	void OnEnable(){
		EasyTouch.On_TouchStart += On_TouchStart;
	}
	
	// Unsubscribe from event while disabled
	void OnDisable(){
		EasyTouch.On_TouchStart -= On_TouchStart;
	}
	
	// Unsbscribe fo event
	void OnDestroy(){
		EasyTouch.On_TouchStart -= On_TouchStart;
	}
	
	
	void On_TouchStart(Gesture gesture){	
		// Ignore if the GameObject is touch
		if (gesture.pickedObject == null){
			// Instentiate a new GameObject at the touch point
			Vector3 vector3 = gesture.GetTouchToWorldPoint(5);
			GameObject go = Instantiate(touchGameObject, vector3, Quaternion.identity) as GameObject;
			// touchGameObject must carry a FingerTouch component, which receives this touch's
			// finger index.
			go.GetComponent<FingerTouch>().InitTouch(gesture.fingerIndex);
		}
	}
}
