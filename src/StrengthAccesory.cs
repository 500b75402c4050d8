/*
 * Plays an accessory strengthening animation. Start hooks ReceiveEvent to the static
 * StrengthAccesoryEvent delegate and runs the CreateCard coroutine. CreateCard shows an EXP slider
 * and a level label, wraps each material object in a new card placed on a circle, and sends every
 * card to a destination with StrengthCard.MoveTo. It then runs EXPGuageEffect to fill the gauge
 * level by level before calling onFinish. Sound requests go through ReceiveEvent to the onPlayBGM
 * and onPlaySE callbacks, and iTween drives the slider through SetSliderValue.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class StrengthAccesory : MonoBehaviour {

	public enum EventType {
		PlayBGM = 0,
		PlaySE = 1,
	}

	public delegate void OnFinish();
	public delegate void OnPlayBGMCallback(int soundID);
	public delegate void OnPlaySECallback(int soundID);

	public float _delayTime = 0.5f;

	public int _fromLevel = 1;
	public int _toLevel = 5;

	/// <summary>
	/// Gauge values are in percent and are scaled by 0.01 for the slider, so 50 becomes a slider
	/// value of 0.5.
	/// </summary>
	public int _fromExpPercent;
	public int _toExpPercent = 50;

	public GameObject _cardPrefab;
	public GameObject _destinationObject;
	public Transform _frontPanel;

	public GameObject _sliderPrefab;
	public UILabel _levelBaseText;
	public UILabel _levelupText;
	public GameObject _levelupPrefab;

	public UITexture _baseCardTexture;

	public int _appearMaterialSEID = 502;

	public List<GameObject> _materials = new List<GameObject>();
	[HideInInspector] 
	public List<GameObject> accessoryIconList = new List<GameObject>();
	public OnFinish onFinish;
	public OnPlayBGMCallback onPlayBGM;
	public OnPlaySECallback onPlaySE;

	private UISlider _slider;

	private bool _expSkipFlag;

	private void Start() 
	{
		// Removed again in OnDestroy, so the static delegate stops calling into this component
		// once it is gone.
		StrengthAccesoryEvent.__sendEventDelegate += ReceiveEvent;

		StartCoroutine(CreateCard(_delayTime));
	}

	private void OnDestroy()
	{
		StrengthAccesoryEvent.__sendEventDelegate -= ReceiveEvent;
	}

	IEnumerator CreateCard(float delayTime)
	{		
		GameObject sliderObj = EmitEffectPrefab(_sliderPrefab, 0, 0);
		sliderObj.transform.localPosition = new Vector3(0f, -153f, 0f);

		_levelBaseText.text = "Lv. " + _fromLevel.ToString ();
		_levelupText.text = string.Empty;

		yield return new WaitForSeconds(delayTime);

		_slider = sliderObj.GetComponent<UISlider>();
		_slider.value = 0.01f * _fromExpPercent;

		var cardList = new List<GameObject> ();

		float r = 260f;
		float offsety = 110f;
		for (int i = 0; i < _materials.Count; i ++)
		{
			GameObject cardObj = GameObject.Instantiate (_cardPrefab) as GameObject;

			cardObj.transform.parent = this.transform.parent;
			cardObj.transform.localScale = Vector3.one;

			_materials[i].gameObject.SetActive(true);
			_materials[i].transform.parent = cardObj.transform;
			_materials[i].transform.localScale = Vector3.one;

			ReceiveEvent (EventType.PlaySE, _appearMaterialSEID);

			cardList.Add (cardObj);

			Vector3 pos = cardObj.transform.localPosition;
			// The angle is 2πi/n, measured from the top. With 4 materials, i = 0 sits at (0, 370)
			// and i = 1 at (260, 110), relative to the card's starting position.
			float rad = Mathf.PI * 2 * i * (1f / _materials.Count);
			cardObj.transform.localPosition = new Vector3 (pos.x + r * Mathf.Sin (rad), pos.y + r * Mathf.Cos (rad) + offsety, pos.z);

			if (i < accessoryIconList.Count) {
				accessoryIconList [i].SetActive (true);
				accessoryIconList [i].transform.parent = cardObj.transform;
				accessoryIconList [i].transform.localScale = Vector3.one;
				accessoryIconList [i].transform.localPosition = Vector3.zero;
			}
		}

		foreach (var card in cardList)
		{
			StrengthCard strengthCard = card.GetComponent <StrengthCard>();
			if( _destinationObject == null )
			{
				_destinationObject = this.gameObject;
			}
			
			strengthCard.MoveTo (_destinationObject );
		}

		yield return new WaitForSeconds(1f);

		yield return StartCoroutine(EXPGuageEffect(_fromLevel, _toLevel, _fromExpPercent, _toExpPercent));

		if( onFinish != null ){ onFinish (); }
	}

	IEnumerator EXPGuageEffect(int fromLevel, int toLevel, int fromExpPercent, int toExpPercent)
	{
		const float time = 0.4f;

		// When the level does not change, one tween runs from the current slider value to the
		// _toExpPercent field with no wait. The coroutine therefore ends, and onFinish runs, while
		// that tween is still playing.
		if (fromLevel == toLevel) {
			iTween.ValueTo(this.gameObject, iTween.Hash (
				"from", 	_slider.value,
				"to", 		0.01f * _toExpPercent,
				"time", 	time,
				"onupdate", "SetSliderValue"
				));
		} else {
			iTween.ValueTo(this.gameObject, iTween.Hash (
				"from", 	_slider.value,
				"to", 		1f,
				"time", 	time,
				"onupdate", "SetSliderValue"
				));

			yield return new WaitForSeconds(time);

			_levelBaseText.text = "Lv. " + (fromLevel + 1).ToString();
			_levelupText.text = string.Format ("+1");

			EmitEffectPrefab(_levelupPrefab, time * 1.15f, 0f);

			// Covers the levels between the first and last step. From level 1 to 5 the labels go
			// Lv. 2 +1, then Lv. 3 +2, Lv. 4 +3 and Lv. 5 +4, each after a full 0-to-1 fill.
			for (int i = fromLevel+1; i < toLevel; i ++) {
				iTween.ValueTo (this.gameObject, iTween.Hash (
					"from", 0f,
					"to", 1f,
					"time", time,
					"onupdate", "SetSliderValue"
				));

				yield return new WaitForSeconds (time);

				_levelBaseText.text = "Lv. " + (i+1).ToString ();
				_levelupText.text = string.Format ("+" + (i - fromLevel + 1).ToString ());

				EmitEffectPrefab (_levelupPrefab, time * 1.15f, 0f);
			}

			iTween.ValueTo (this.gameObject, iTween.Hash (
				"from", 0f,
				"to", 0.01f * toExpPercent,
				"time", time,
				"onupdate", "SetSliderValue"
			));

			yield return new WaitForSeconds (time);
		}
	}

	private void SetSliderValue(float v)
	{
		_slider.value = v;
	}

	/// <summary>
	/// Returns null without creating anything when prefab is null. Otherwise the copy is parented
	/// under _frontPanel at unit scale, and a positive time schedules its destruction after that
	/// many seconds.
	/// </summary>
	private GameObject EmitEffectPrefab(GameObject prefab, float time = 0f, float offsety = 0f)
	{
		GameObject obj = null;

		if (prefab != null) 
		{
			obj = Instantiate (prefab) as GameObject;

			obj.transform.parent = _frontPanel.transform;
			obj.transform.localScale = Vector3.one;

			if( 0f < time )
			{
				Destroy (obj, time);
			}
		}

		return obj;
	}

	/// <summary>
	/// index is passed on as the sound ID; nothing happens when the matching callback is unset.
	/// </summary>
	private void ReceiveEvent(EventType e, int index = 0)
	{
		switch( e )
		{
		case EventType.PlayBGM:
			if (onPlayBGM != null) {
				onPlayBGM (index);
			}
			break;
		case EventType.PlaySE:
			Debug.LogWarning("soundID : " + index);
			if (onPlaySE != null) {
				onPlaySE (index);
			}
			break;
		}
	}

}
