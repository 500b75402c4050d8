/*
 * Base for objects that react to popup events; every hook is an empty virtual method, and
 * IsUnloadAssetOnRemoveScene returns false unless a subclass overrides it.
 */
using UnityEngine;

public class PopupParentInterface : MonoBehaviour {
	public virtual void OnOpenPopup(){
	}
	public virtual void OnClosePopup(){
	}
	public virtual void OnCancelPopup(){
	}

	// バトル編成に対するLock状態変更関数
	public virtual void OnChangeLockState(string cid, bool lockState){
	}

	// バトル編成に対する書を付けておくかの
	public virtual void OnChangeBookLockState(int skillid, bool lockState){
	}

	//ポップアップ終了時にアセットのキャッシュがあれば破棄するか
	public virtual bool IsUnloadAssetOnRemoveScene(){return false;}
}
