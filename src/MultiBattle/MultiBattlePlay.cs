/**
 *	@file	MultiBattlePlay.cs
 *	@brief	マルチバトル　演舞パネル
 *	@date	2016/02/26
 */

using UnityEngine;

#if true
namespace MultiBattle
{
	public class MultiBattlePlay : MonoBehaviour
	{
		public delegate void Callbak();

		[SerializeField] private BattleLoader battleLoader;

		private Callbak callback;

		public MultiBattlePlay() {
		}

		//---------------------------------------------------------------------------------------------
		public void Play(BattleData.BattleDirection direct,Callbak callback)
		{
			this.callback = callback;

			//バトルローダを開始
			battleLoader.BattleStart (direct, 0, 0, false, false, false);
		}

		public void OnBattleFinished() {
			if (callback != null) {
				callback ();
			}
		}



	}
}
#endif
