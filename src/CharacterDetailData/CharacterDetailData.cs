/*
 * Delegate type whose handlers receive a single int, skid.
 */
using UnityEngine;

namespace CharacterDetailData
{
	public delegate void OnTapSkillDetailCallback(int skid);
}
