using UnityEngine;

namespace MultiBattle
{
	/// <summary>
	/// One member's fight in the multi battle's play panel: the member and the opponent matched to them (their favourites
	/// queued on the play's loader). StartAbility marks the member whose ability cut-in plays; StartBattle speaks both voices
	/// and shows who won; IdleBattle shows the fight going on; EndBattle ends it after a delay and reports onDead.
	/// </summary>
	public class BattlePanel : MonoBehaviour
	{
		public delegate void Callback();

		[SerializeField] MultiCharaIcon userIcon;
		[SerializeField] MultiCharaIcon npcIcon;
		[SerializeField] UILabel userName;
		[SerializeField] UILabel npcName;
		[SerializeField] GameObject fightMark;
		[SerializeField] GameObject cursor;
		[SerializeField] UISprite resultSprite;
		[SerializeField] UIPanel panel;

		CharacterIconAsset charaAsset;
		MonsterIconAsset monsterAsset;
		Callback onDead;

		/// <summary>The member of this fight.</summary>
		public MemberData p_data { get; private set; }

		public void SetAsset(AssetBundleLoader loader, MemberData user, MemberData npc)
		{
			charaAsset = new CharacterIconAsset(loader);
			monsterAsset = new MonsterIconAsset(loader);
			foreach (var m in new[] { user, npc })
			{
				if (m.favorite.mid == 0) continue;
				if (m.favorite.isMonster) monsterAsset.AddLoadMasterId(m.favorite.mid);
				else charaAsset.AddLoadMasterId(m.favorite.mid);
			}
			p_data = user;
			gameObject.SetActive(true);
			cursor.SetActive(false);
			resultSprite.gameObject.SetActive(false);
			userIcon.Init(user.favorite, charaAsset, monsterAsset);
			npcIcon.Init(npc.favorite, charaAsset, monsterAsset);
			userName.text = user.uname;
			npcName.text = npc.uname;
			fightMark.SetActive(false);
		}

		/// <summary>Puts the panel in front of those before it (depth: its widgets; spineDepth: its effects).</summary>
		public void Init(AssetBundleLoader loader, int depth, int spineDepth)
		{
			panel.depth = depth;
			panel.sortingOrder = spineDepth;
		}

		public void StartAbility(Callback onAbility)
		{
			cursor.SetActive(true);
			if (onAbility != null) onAbility();
		}

		public void HideCursor()
		{
			cursor.SetActive(false);
		}

		/// <summary>Both sides call out (their voices), the result shows, then onReady.</summary>
		public void StartBattle(bool win, AudioClip userVoice, AudioClip npcVoice, Callback onReady)
		{
			if (userVoice != null) MonoSingleton<SoundManager>.instance.PlayVoice(userVoice);
			if (npcVoice != null) MonoSingleton<SoundManager>.instance.PlayVoice(npcVoice);
			resultSprite.gameObject.SetActive(true);
			resultSprite.spriteName = win ? "text_battlelog_win" : "text_battlelog_lose";
			if (onReady != null) onReady();
		}

		public void IdleBattle()
		{
			fightMark.SetActive(true);
		}

		public void EndBattle(float delay, Callback callback)
		{
			onDead = callback;
			Invoke("OnEnd", delay);
		}

		void OnEnd()
		{
			fightMark.SetActive(false);
			var callback = onDead;
			onDead = null;
			if (callback != null) callback();
		}

		public void Reset()
		{
			CancelInvoke("OnEnd");
			onDead = null;
			p_data = null;
			fightMark.SetActive(false);
			cursor.SetActive(false);
		}
	}
}
