using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// NGUI's UIWrapContent with its rows open to the caller (childrens), for lists that place and
/// scale their rows themselves (the colosseum's gear-style opponent list).
/// </summary>
public class UIWrapContentEx : UIWrapContent
{
	public List<Transform> childrens
	{
		get { return mChildren; }
	}
}
