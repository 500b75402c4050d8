/*
 * Toggles EasyTouch picking options and whether 3D layers 8, 9 and 10 can be picked. Each layer
 * method reads the current pickable mask, sets or clears its one bit, and writes the mask back,
 * leaving other layers as they were.
 */
using UnityEngine;

public class MultiLayerUI : MonoBehaviour {
	public void SetAutoSelect(bool value){
		EasyTouch.SetEnableAutoSelect(value);
	}
	
	public void SetAutoUpdate(bool value){
		EasyTouch.SetAutoUpdatePickedObject(value);
	}
	
	public void Layer1(bool value){
		LayerMask pickableLayer = EasyTouch.Get3DPickableLayer();
		if (value){
			pickableLayer = pickableLayer | 1<<8;
		}
		else{
			// The double inversion clears the bit: ~(~mask | bit) equals mask & ~bit, so mask
			// 0x700 with layer 8 becomes 0x600.
			pickableLayer = ~pickableLayer;
			pickableLayer = ~ (pickableLayer | 1<<8);
		}
		
		EasyTouch.Set3DPickableLayer(pickableLayer);
	}
	
	public void Layer2(bool value){
		LayerMask pickableLayer = EasyTouch.Get3DPickableLayer();
		if (value){
			pickableLayer = pickableLayer | 1<<9;
		}
		else{
			pickableLayer = ~pickableLayer;
			pickableLayer = ~ (pickableLayer | 1<<9);
		}
		
		EasyTouch.Set3DPickableLayer(pickableLayer);
	}
	
	public void Layer3(bool value){
		LayerMask pickableLayer = EasyTouch.Get3DPickableLayer();
		if (value){
			pickableLayer = pickableLayer | 1<<10;
		}
		else{
			pickableLayer = ~pickableLayer;
			pickableLayer = ~ (pickableLayer | 1<<10);
		}
		
		EasyTouch.Set3DPickableLayer(pickableLayer);
	}
}
