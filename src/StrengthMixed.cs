/*
 * Plays a mixed strengthening animation in chained phases. Start hooks ReceiveEvent to the static
 * StrengthMixedEffectEvent delegate and starts EmitAPart, which shows the EXP slider, lays the
 * material cards on a circle, sends them to a destination and then runs the EXP gauge. EmitA2Part
 * removes the gauge UI and may show the ultimate skill effect. EmitBPart shows stars, rings and
 * one text effect per counted inheritance or evolution, and EmitCPart adds legend effects when
 * _shingiFlag is set, before onFinish. SkipExpPart can cut the A part short, and _expSkipFlag
 * makes sure EmitA2Part starts only once, from either the skip or the normal end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class StrengthMixed : MonoBehaviour {

	public enum EventType {
		PlayBGM = 0,
		PlaySE = 1,
	}

	public delegate void OnFinish();
	public delegate void OnPlayBGMCallback(int soundID);
	public delegate void OnPlaySECallback(int soundID);
	public delegate void OnStart();

	public int _fromLevel = 1;
	public int _toLevel = 5;

	public int _abilityInheritanceCount;
	public int _abilityEvolutionCount;
	public int _skillInheritanceCount;
	public int _skillEvolutionCount;
	public bool _ultimateSkillFlag;
	public bool _shingiFlag;

	public int _fromExpPercent;
	public int _toExpPercent = 50;

	/// <summary>
	/// Seconds the A part runs between laying out the cards and starting the gauge; also the
	/// lifetime of the first pyramid effect.
	/// </summary>
	public float _A_PartTime = 4.13f;
	public float _ultimateSkillTime = 2.0f;
	public float _B_PartTime = 4.0f;
	/// <summary>
	/// Delay before the second pyramid effect. Its lifetime is shortened by the same amount so it
	/// ends with the A part: 0.15 + 3.98 = 4.13 seconds.
	/// </summary>
	public float _delayPramidEffATime = 0.15f;
	
	public Transform _frontPanel;

	public int _materialCount = 1;

	[Header("----- A part ----")]
	public UILabel _levelBaseText;
	public UILabel _levelupText;
	public GameObject _destinationObject;
	public GameObject _aPartBasePrefab;
	public GameObject _auraPrefab;
	public GameObject _pramidPrefab;
	public GameObject _pramid_eff_a_prefab;
	public GameObject _ultimateSkillPrefab;
	public GameObject _levelupPrefab;

	public GameObject _materialCardPrefab;
	public List<GameObject> _material_cards = new List<GameObject> ();

	public GameObject _sliderPrefab;
	public int _appearCardSEID = 502;

	[Header("----- B part ----")]
	public GameObject _starPrefab;
	public GameObject _extendRhombusPrefab;
	public GameObject _ringPrefab;
	public GameObject _textPrefab;
	public GameObject _text2Prefab;
	public GameObject _text3Prefab;
	public GameObject _text4Prefab;

	[Header("----- C part ----")]
	public GameObject _legendExclamationPrefab;
	public GameObject _legendRainbowPrefab;
	public GameObject _legendRainbowCirclePrefab;

    public GameObject _dummycharacter;

    public GameObject _spinecharacter;

    public OnFinish onStart;
	public OnFinish onFinish;
	public OnPlayBGMCallback onPlayBGM;
	public OnPlaySECallback onPlaySE;

	private UISlider _slider;

	/// <summary>
	/// Effects created at the start of the A part; SkipExpPart destroys whatever is still alive in
	/// it.
	/// </summary>
	private List<GameObject> _skipObjectList;

	private Coroutine _A_PartCoroutine;

	private Coroutine _expGaugeCoroutine;

	private bool _expSkipFlag;

	private void Start() 
	{
		StrengthMixedEffectEvent.__sendEventDelegate += ReceiveEvent;

		_skipObjectList = new List<GameObject>();

		_A_PartCoroutine = StartCoroutine(EmitAPart());
	}

	private void OnDestroy()
	{
		StrengthMixedEffectEvent.__sendEventDelegate -= ReceiveEvent;
	}

	public void SkipExpPart()
	{
		// The flag makes repeat calls, and calls after the gauge already finished, return at once.
		if (_expSkipFlag) {
			return;
		}
		_expSkipFlag = true;

		foreach (var item in _skipObjectList) {
			if (item != null) {
				Destroy(item);
			}
		}
		_skipObjectList = new List<GameObject>();

		// The gauge runs as its own coroutine, so it is stopped separately from the A part that
		// waits on it.
		StopCoroutine (_A_PartCoroutine);
		if (_expGaugeCoroutine != null) {
			StopCoroutine (_expGaugeCoroutine);
		}

		StartCoroutine (EmitA2Part ());
	}

	public void SkipEffect()
	{
		Debug.Log("SkipEffect");
	}

	IEnumerator EmitAPart()
	{
		if( onStart != null )
		{
			onStart();
		}

		GameObject sliderObj = EmitEffectPrefab (_sliderPrefab, 0, 0);

		_levelBaseText.text = "Lv. " + _fromLevel.ToString ();
		_levelupText.text = string.Empty;

		// Base, aura and pyramid get no lifetime, so here only SkipExpPart destroys them.
		_skipObjectList.Add (EmitEffectPrefab (_aPartBasePrefab, 0, 0));
		_skipObjectList.Add (EmitEffectPrefab (_auraPrefab, 0, 0));
		_skipObjectList.Add (EmitEffectPrefab (_pramidPrefab, 0, 0));
		_skipObjectList.Add (EmitEffectPrefab (_pramid_eff_a_prefab, _A_PartTime));

		yield return null;

		sliderObj.transform.localPosition = new Vector3(0f, -153f, 0f);
		_slider = sliderObj.GetComponent<UISlider>();
		_slider.value = 0.01f * _fromExpPercent;

		// EmitCards yields once after starting the moves, so this waits a single frame, not for
		// the cards to arrive.
		yield return StartCoroutine (EmitCards (_materialCardPrefab, _material_cards));

		StartCoroutine (DelayEmit (_pramid_eff_a_prefab, _delayPramidEffATime, _A_PartTime - _delayPramidEffATime));
		yield return new WaitForSeconds(_A_PartTime);

		EmitEffectPrefab (_extendRhombusPrefab, 2f);

		_expGaugeCoroutine = StartCoroutine(EXPGuageEffect(_fromLevel, _toLevel, _fromExpPercent, _toExpPercent));
		yield return _expGaugeCoroutine;

		// Set before EmitA2Part so that a later SkipExpPart cannot start it a second time.
		_expSkipFlag = true;
		StartCoroutine (EmitA2Part ());
	}

	IEnumerator EmitA2Part()
	{
		// Half a second after the gauge ends, the level labels and the slider object are
		// destroyed; each null check skips one that is already removed.
		yield return new WaitForSeconds(0.5f);

		if (_levelupText != null && _levelupText.gameObject != null) {
			Destroy (_levelupText.gameObject);
		}

		if (_levelBaseText != null && _levelBaseText.gameObject != null) {
			Destroy (_levelBaseText.gameObject);
		}

		if (_slider != null && _slider.gameObject != null) {
			Destroy (_slider.gameObject);
		}

		if (_ultimateSkillFlag) {
			EmitEffectPrefab (_ultimateSkillPrefab, _ultimateSkillTime);
			yield return new WaitForSeconds (_ultimateSkillTime);
		}

		StartCoroutine (EmitBPart ());
	}

	IEnumerator EXPGuageEffect(int fromLevel, int toLevel, int fromExpPercent, int toExpPercent)
	{
		const float time = 0.4f;

		// The same-level case tweens once and returns with no wait. Otherwise the bar fills to
		// full, then fills once per level in between, then fills from empty to toExpPercent, each
		// step taking 0.4 seconds. From level 1 to 5 that is five tweens over 2 seconds, and the
		// labels end at Lv. 5 +4.
		if (fromLevel == toLevel) {
			iTween.ValueTo (this.gameObject, iTween.Hash (
				"from", 	_slider.value,
				"to", 		0.01f * toExpPercent,
				"time", 	time,
				"onupdate", "SetSliderValue"
			));
		} else {
			iTween.ValueTo (this.gameObject, iTween.Hash (
				"from", 	_slider.value,
				"to", 		1f,
				"time", 	time,
				"onupdate", "SetSliderValue"
			));

			yield return new WaitForSeconds (time);

			_levelBaseText.text = "Lv. " + (fromLevel+1).ToString ();
			_levelupText.text = string.Format ("+1");

			EmitEffectPrefab (_levelupPrefab, time * 1.15f, 0f);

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

	IEnumerator EmitBPart()
	{
		EmitEffectPrefab (_starPrefab, _B_PartTime);

		yield return new WaitForSeconds(1.0f);

		EmitEffectPrefab (_ringPrefab, _B_PartTime);

		yield return new WaitForSeconds(0.15f);

		EmitEffectPrefab (_ringPrefab, _B_PartTime);

		// Each call emits count text effects 0.4 seconds apart. Counts of 2, 1, 0 and 3 give six
		// effects over 2.4 seconds, and a zero count adds no wait.
		yield return StartCoroutine (EmitText (_textPrefab, _abilityInheritanceCount));
		yield return StartCoroutine (EmitText (_text2Prefab, _abilityEvolutionCount));
		yield return StartCoroutine (EmitText (_text3Prefab, _skillInheritanceCount));
		yield return StartCoroutine (EmitText (_text4Prefab, _skillEvolutionCount));

		yield return new WaitForSeconds(1.0f);

		// onFinish waits for EmitCPart, which returns right after starting its rainbow effects, so
		// those may still be showing.
		if (_shingiFlag) {
			yield return new WaitForSeconds (1f);
			yield return StartCoroutine (EmitCPart ());
		}

		if( onFinish != null )
		{
			onFinish();
		}
	}

	/// <summary>
	/// Cards sit on a circle of radius 260 raised by 110, at angle 2πi/count from the top. With 3
	/// cards, i = 1 lands near (225, -20) relative to its start. Each list entry is centered inside
	/// its card under _frontPanel, and an empty list creates no cards.
	/// </summary>
	IEnumerator EmitCards(GameObject prefab, List<GameObject> cards)
	{
		var cardList = new List<StrengthCard> ();

		float r = 260f;
		float offsety = 110f;

		int count = cards.Count;
		for (int i = 0; i < count; i ++)
		{
			GameObject cardObj = GameObject.Instantiate (prefab) as GameObject;
			StrengthCard strengthCard = cardObj.GetComponent<StrengthCard> ();
			strengthCard.transform.parent = _frontPanel.transform;
			strengthCard.transform.localScale = Vector3.one;

			cards[i].gameObject.SetActive(true);
			cards[i].transform.parent = strengthCard.transform;
			cards[i].transform.localPosition = Vector3.zero;
			cards[i].transform.localScale = Vector3.one;

			cardList.Add (strengthCard);

			Vector3 pos = strengthCard.transform.localPosition;
			float rad = Mathf.PI * 2 * i * (1.0f / count);
			strengthCard.transform.localPosition = new Vector3 (pos.x + r * Mathf.Sin (rad), pos.y + r * Mathf.Cos (rad) + offsety, pos.z);
		}

		foreach (var card in cardList)
		{
			if( _destinationObject == null )
			{
				_destinationObject = this.gameObject;
			}

			card.MoveTo (_destinationObject);
		}

		yield return null;
	}

	IEnumerator EmitText(GameObject prefab, int count)
	{
		// A count of zero or less emits nothing and returns without waiting.
		for (int i = 0; i < count; i ++) {
			EmitEffectPrefab (prefab, _B_PartTime);
            yield return new WaitForSeconds(0.4f);
		}
	}

	IEnumerator EmitCPart()
	{
		EmitEffectPrefab (_legendExclamationPrefab, 1.5f);

		yield return new WaitForSeconds (1.5f);

		EmitEffectPrefab (_legendRainbowPrefab, 3.0f);
		EmitEffectPrefab (_legendRainbowCirclePrefab, 3.0f);
	}

	IEnumerator DelayEmit(GameObject prefab, float delayTime, float endTime)
	{
		yield return new WaitForSeconds (delayTime);

		EmitEffectPrefab (prefab, endTime);

		yield return new WaitForSeconds (endTime);
	}

	/// <summary>
	/// The copy keeps the prefab's own local position and scale under _frontPanel. A null prefab
	/// gives null, and a positive time schedules destruction.
	/// </summary>
	private GameObject EmitEffectPrefab(GameObject prefab, float time = 0f, float offsety = 0f)
	{
		GameObject obj = null;

		if (prefab != null) 
		{
			obj = Instantiate (prefab) as GameObject;

			obj.transform.parent = _frontPanel.transform;
			obj.transform.localPosition = prefab.transform.localPosition;
			obj.transform.localScale = prefab.transform.localScale;

			if (0f < time) {
				Destroy (obj, time);
			}
		}

		return obj;
	}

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
