/*
 * After a delay, moves this object to another object's position while shrinking it, then destroys
 * it once the animation time has passed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StrengthCard : MonoBehaviour
{
	public float _animationTime = 0.5f;
	public float _delayTime	= 1.5f;

	public void MoveTo( GameObject baseObj )
	{
		StartCoroutine (MoveTo (baseObj, _delayTime));
	}

	public IEnumerator MoveTo( GameObject baseObj, float delayTime )
	{
		yield return new WaitForSeconds(delayTime);

		Vector3 basePos = baseObj.transform.position;
		// The target z is this object's own local z, so only x and y follow the base object.
		iTween.MoveTo(gameObject, new Vector3(basePos.x, basePos.y, transform.localPosition.z), _animationTime);
		iTween.ScaleTo(gameObject, new Vector3(0,0, transform.localPosition.z), _animationTime);

		Destroy(gameObject, _animationTime);
	}
}
