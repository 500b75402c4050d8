/*
 * Two book kinds numbered from 1, the same values as CompositionData.BOOKTYPE.
 */
using UnityEngine;

namespace CharacterListData
{
	public enum BOOKTYPE
	{
		ACTION = 1,
		ABILITY
	}
}
