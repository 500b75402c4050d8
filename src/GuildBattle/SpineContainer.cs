using UnityEngine;

namespace GuildBattle
{
	/// <summary>A character's place on the guild battle's finish screen: its skeleton and the sorting order it is drawn at.</summary>
	public class SpineContainer : MonoBehaviour
	{
		public SpineChara spine;
		public int order;
	}
}
