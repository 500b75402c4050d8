/*
 * Starts a battle through the battle loader with the given direction and calls the stored callback
 * each time OnBattleFinished runs.
 */
using UnityEngine;
using ProtocolService;

/// <summary>
/// バトル操作
/// </summary>
namespace RateBattle
{
public class RateBattlePlay : MonoBehaviour
{
	public delegate void Callbak();
	// バトルローダー
	[SerializeField]BattleLoader battleLoader;
	Callbak callback;

	public void Play( BattleData.BattleDirection direct, Callbak callback )
	{
		this.callback = callback;
		battleLoader.BattleStart(direct, 0.0f, 0.0f);
	}
	public void OnBattleFinished()
	{
		if( callback != null ) {
			callback();
		}
	}
}
}
