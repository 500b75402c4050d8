/*
 * Builds a swipeable pager of party panels on NGUI, with one panel and one page toggle per page.
 * AddAssets queues the character and accessory plate assets of every party and remembers the
 * starting page. OnLoadAssets runs after loading: it rebuilds the scroll view, creates and
 * initializes the panels and toggles, and reports the starting party. currentIndex is the shared
 * state. OnCenter updates it as the scroll view centers a panel, and it drives the arrows,
 * toggles, scroll bar and onChange. Taps on the panels come back through this class and go out to
 * the public callbacks.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Commons
{
	public class PartySelector : MonoBehaviour
	{
		public delegate void OnChangePartyCallback( int index, Data.Party party );
		public OnChangePartyCallback onChange;

		public PartySelectorParty.OnTapCharSkillsCallback onTapCharSkills;
		public PartySelectorParty.OnTapAccessaryCallback onTapAccessary;
		public PartySelectorParty.OnTapCharacterCallback onTapCharacter;

		[SerializeField]
		GameObject scrollViewContainer;
		[SerializeField]
		UIScrollBar scrollBar;
		[SerializeField]
		GameObject scrollViewPrefab;
		[SerializeField]
		GameObject partyObject;
		[SerializeField]
		UIGrid pagingGrid;
		[SerializeField]
		ArrowButton prevArrow;
		[SerializeField]
		ArrowButton nextArrow;
		[SerializeField]
		GameObject pageToggleObject;
		[SerializeField]
		UISprite pagingBase;

		[SerializeField]
		public int numPage = 5;

		[SerializeField]
		public bool activeOnly;

		UIScrollView scrollView;
		UICenterOnChild centerOnChild;
		UIGrid partyGrid;

		List<PartySelectorParty> parties = new List<PartySelectorParty>();
		bool skillView;
		int currentIndex;
		int defaultIndex;

		List<UIToggle> pageToggles = new List<UIToggle>();

		public int CurrentIndex { get { return currentIndex; } }

		// アビリティ変更対象のキャラクター
		Data.Char charaData;

		/// <summary>
		/// The index stored here only takes effect in the next OnLoadAssets, so this call must come
		/// first.
		/// </summary>
		public void AddAssets( AssetBundleLoader loader, Data data, int index = 0 )
		{
			foreach (Data.Party party in data.parties)
			{
				AddPartyAssets(loader, party);
			}
			defaultIndex = index;
		}

		public void OnLoadAssets( AssetBundleLoader loader, Data data )
		{
			scrollBar.onChange.Clear();

			// 過去オブジェクトが残ってたら削除
			if (scrollView != null)
			{
				DestroyChildren(partyGrid.transform);
				DestroyImmediate(scrollView.gameObject);
			}
			// A new scroll view is made from the prefab on every load, so the prefab must hold a
			// UIGrid that carries a UICenterOnChild.
			scrollView = NGUITools.AddChild(scrollViewContainer, scrollViewPrefab).GetComponent<UIScrollView>();
			partyGrid = scrollView.GetComponentInChildren<UIGrid>();
			centerOnChild = partyGrid.GetComponent<UICenterOnChild>();
			centerOnChild.onCenter = OnCenter;
			centerOnChild.onFinished = OnFinished;

			currentIndex = defaultIndex;

			parties.Clear();
			pageToggles.Clear();

			// ページャー
			DestroyChildren(pagingGrid.transform);
			// This overwrites the serialized default, so the page count always follows the data,
			// or is 1 in the tutorial.
			numPage = data.parties.Count;

			// チュートリアルはスキル関係ないので２ページ目はない
			if (MonoSingleton<ProtocolManager>.instance.isTutorial)
			{
				numPage = 1;
			}

			GameObject obj;
			for (int i = 0; i < numPage; i++)
			{
				// With activeOnly, a page past the end of data.parties gets a toggle but no panel.
				// Its collider is disabled below so it cannot be tapped.
				if (!activeOnly || i < data.parties.Count)
				{
					// プレハブから各パーティを生成
					obj = NGUITools.AddChild(partyGrid.gameObject, partyObject);
					obj.name = "Party" + (i + 1);
					PartySelectorParty party = obj.GetComponent<PartySelectorParty>();
					parties.Add(party);
				}


				// ページャー
				obj = NGUITools.AddChild(pagingGrid.gameObject, pageToggleObject);
				// The toggle's name is its page index. OnTapPageToggle parses it back with
				// int.Parse.
				obj.name = i.ToString();
				UIToggle toggle = obj.GetComponent<UIToggle>();
				if( activeOnly && data.parties.Count <= i )
				{
					toggle.gameObject.GetComponent< BoxCollider >().enabled = false;
				}
				pageToggles.Add(toggle);
			}

			// ページ送りの背景の幅を計算
			pagingBase.width = (int)(pagingGrid.cellWidth * numPage + 64);

			SwipeSound swipe = scrollView.gameObject.GetComponent<SwipeSound>();
			if ( swipe != null )
			{
				swipe.StartIndex = defaultIndex;
			}
			

			// プレハブのパーティ情報数
			for (int i = 0; i < parties.Count; i++)
			{
				PartySelectorParty party = parties[i];
				// A panel with no matching party gets null data. GetCurrentPartyData replaces that
				// with an empty Party.
				Data.Party partyData = i < data.parties.Count ? data.parties[i] : null;

				party.onTapCharSkills = OnTapCharSkills;
				party.onTapCharAbilities = OnTapCharAbility;
				party.onTapAccessary = onTapAccessary;
				party.onTapCharacter = onTapCharacter;
				// Every panel shares the one atlasCache, and skillView carries the current frame
				// mode into new panels.
				party.Init(loader, partyData, i, skillView, atlasCache);
			}

			partyGrid.Reposition();
			pagingGrid.Reposition();

			// 最初にリポジションを設定しとかないと向きが変になる
			partyGrid.onReposition += OnReposition;

			// OnReposition is subscribed after the explicit Reposition calls, so it runs on the
			// grid's next reposition.
			scrollView.UpdatePosition();

			// Called directly so onChange reports the starting party without waiting for a scroll
			// to stop.
			OnFinished();
		}

		/// <summary>
		/// DestroyImmediate is needed because Destroy is deferred to the end of the frame. With
		/// Destroy, childCount would never drop and this loop would not end.
		/// </summary>
		private void DestroyChildren( Transform t )
		{
			while ( 0 != t.childCount )
			{
				DestroyImmediate(t.GetChild(0).gameObject);
			}
		}

		private void OnReposition()
		{
			// It unsubscribes itself, so the scroll bar is set once per load.
			partyGrid.onReposition -= OnReposition;
			if( 1 < numPage )
			{
				// Each page is an equal step of the bar. For example, with 5 pages and
				// currentIndex 2, the value is 0.25 × 2 = 0.5, the middle page.
				scrollBar.value = (1.0f / (numPage - 1)) * currentIndex;
			}
			else
			{
				scrollBar.value = 1.0f * currentIndex;
			}
			scrollView.UpdatePosition();
		}

		public void AddPartyAssets( AssetBundleLoader loader, Data.Party data)
		{
			foreach (Data.Char chara in data.chars)
			{
				if (chara.mid != 0)
				{
					CharacterPlateAsset.AddLoadMasterId(loader, chara.mid);
				}
				if( chara.acce != 0 )
				{
					AccessaryPlateAsset.AddLoadMasterId( loader, chara.acce );
				}
			}
		}

		/// <summary>
		/// 現在表示しているパーティ情報取得.
		/// </summary>
		public Data.Party GetCurrentPartyData()
		{
			// Needs at least one panel, with currentIndex inside parties.
			Data.Party data = parties[currentIndex].Data;

			if (data == null)
			{
				data = new Data.Party();
			}

			return data;
		}

		/// <summary>
		/// 現在表示しているパーティ情報設定.
		/// </summary>
		public void SetCurrentPartyData( AssetBundleLoader loader, Data.Party data )
		{
			// Only the visible panel is re-initialized, and then the new data is reported through
			// onChange.
			parties[currentIndex].Init(loader, data, currentIndex, skillView, atlasCache);
			if (onChange != null)
			{
				onChange(currentIndex, data);
			}
		}

		/// <summary>
		/// スキル表示切り替え.
		/// </summary>
		public void OnTapSwitch()
		{
			skillView = !skillView;
			foreach (PartySelectorParty party in parties)
			{
				party.SwitchFrame(skillView);
			}
		}

		/// <summary>
		/// 横矢印の表示状態を更新.
		/// </summary>
		private void UpdateArrow()
		{
			// The arrows follow the number of panels, not numPage.
			prevArrow.SetActive(0 < currentIndex);
			nextArrow.SetActive(currentIndex < parties.Count - 1);
		}

		public void ForceSetPosition( int index )
		{
			currentIndex = index;
			// currentIndex changes at once. OnCenter sets it again when centering arrives.
			centerOnChild.CenterOn(parties[currentIndex].gameObject.transform);
		}

		public void OnTapPrev()
		{
			int prevIndex = currentIndex - 1;
			if (0 <= prevIndex)
			{
				// currentIndex is not changed here. OnCenter updates it when the panel is
				// centered.
				centerOnChild.CenterOn(parties[prevIndex].gameObject.transform);
			}
		}

		public void OnTapNext()
		{
			int nextIndex = currentIndex + 1;
			if (nextIndex < parties.Count)
			{
				centerOnChild.CenterOn(parties[nextIndex].gameObject.transform);
			}
		}

		public void OnTapPageToggle(GameObject obj)
		{
			int index = int.Parse(obj.name);
			centerOnChild.CenterOn(parties[index].gameObject.transform);
		}

		//------------------------------------------------------.
		// スクロールビュー制御 : ここから.
		//------------------------------------------------------.

		/// <summary>
		/// オブジェクトがセンターに来たとき.
		/// </summary>
		private void OnCenter(GameObject obj)
		{
			// パーティ情報以外だったらスルー.
			PartySelectorParty party = obj.GetComponent<PartySelectorParty>();
			// A centered object without a PartySelectorParty leaves currentIndex as it is, but the
			// arrows are still refreshed.
			if ( party != null )
			{
				currentIndex = party.Index;
				pageToggles[currentIndex].value = true;
			}

			UpdateArrow();
		}

		/// <summary>
		/// 移動しカメラが止まったとき.
		/// </summary>
		private void OnFinished()
		{
			if (onChange != null)
			{
				// Data may be null for a placeholder panel.
				onChange(currentIndex, parties[currentIndex].Data);
			}
		}

		//------------------------------------------------------.
		// スクロールビュー制御 : ここまで.
		//------------------------------------------------------.

		/// <summary>
		/// キャラクタースキル選択.
		/// </summary>
		private void OnTapCharSkills( bool isDown, Data.Char data)
		{
			if (onTapCharSkills != null)
			{
				// The panel's skill highlight changes only when an outside handler is registered.
				parties[currentIndex].SetCharSkillsSelected(isDown, data.index);
				onTapCharSkills(isDown, data);
			}
		}

		/// <summary>
		/// キャラクターアビリティ選択.
		/// </summary>
		private void OnTapCharAbility(bool isDown, Data.Char data)
		{
			if (isDown)
			{
				// Remembers which character is being edited. OnUpdateAbilities is passed to the
				// AbilityStock scene as its callback and reads this value.
				charaData = data;
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.AbilityStock
					, new AbilityStock.Param(data.cid, OnUpdateAbilities));
			}
		}

		/// <summary>
		/// キャラクターアビリティ更新.
		/// </summary>
		public void OnUpdateAbilities(List<CharacterDetailData.Skill> abilities)
		{
			if (charaData == null)
			{
				return;
			}

			// 更新通知
			foreach (var party in parties)
			{
				// Placeholder panels have no data and are skipped.
				if (party.Data == null)
				{
					continue;
				}
				foreach (var chara in party.Data.chars)
				{
					// The character is matched by cid in every party, so the same character is
					// updated in each party it belongs to. The break stops at the first match
					// within a party.
					if (chara.cid == charaData.cid)
					{
						chara.abilis = new List<MasterData.Skill2>();
						foreach (var ability in abilities)
						{
							// Only abilities marked used are kept, turned into master skills
							// through GetSkill2.
							if (ability.used)
							{
								chara.abilis.Add(MonoSingleton<DataManager>.instance.GetSkill2(ability.id));
							}
						}
						party.UpdateAbilities();
						break;
					}
				}
			}

			// Cleared so that a later call without a new tap does nothing.
			charaData = null;
		}

		/// <summary>
		/// キャラクタースキル選択解除に使う.画面遷移などに使う.
		/// </summary>
		public void ResetSkillsSelected()
		{
			foreach (PartySelectorParty party in parties)
			{
				// Every panel is cleared, with index 0 passed alongside false.
				party.SetCharSkillsSelected(false, 0);
			}
		}

		/// <summary>
		/// キャラクターの見た目更新.
		/// </summary>
		public void UpdateCharacter(AssetBundleLoader loader, int pid, int idx)
		{
			foreach (PartySelectorParty party in parties)
			{
				// Only the first party with this pid is updated.
				if (party.Data != null && party.Data.pid == pid)
				{
					party.UpdateCharacter(loader, idx);
					break;
				}
			}
		}

		/// <summary>
		/// キャラクターデータ取得.
		/// </summary>
		public Data.Char CharData(int pid, int idx)
		{
			foreach (PartySelectorParty party in parties)
			{
				// Returns null when no party matches or idx is out of range.
				if (party.Data != null && party.Data.pid == pid && 0 <= idx && idx < party.Data.chars.Count)
				{
					return party.Data.chars[idx];
				}
			}
			return null;
		}

		/// <summary>
		/// アクセプレートを取得.
		/// </summary>
		public AccessaryPlate GetAccePlate(int pidx, int cidx)
		{
			AccessaryPlate plate = null;
			// An out-of-range pidx gives null.
			if ( 0 <= pidx && pidx < parties.Count )
			{
				plate = parties[pidx].GetAccePlate(cidx);
			}
			return plate;
		}

		/// <summary>
		/// A plain data holder that is handed to the panels. Char.index is what
		/// SetCharSkillsSelected receives when a skill is tapped.
		/// </summary>
		public class Data
		{
			public class Char
			{
				public string cid;
				public int mid;
				public string name;
				public int level;
				public int attr;
				public int rarity;
				public int awake;
				public int hp;
				public int atk;
				public int def;
				public int agi;
				public int index;

				// アビリティ.
				public List<MasterData.Skill2> abilis = new List<MasterData.Skill2>();
				// スキル.
				public List<MasterData.Skill2> skills = new List<MasterData.Skill2>();

				// アクセ
				public int acce;
				public string acceEId;
				public int acceAwake;
			}
			public class Party
			{
				public int pid;
				public string name;
				public int bpt;
				public int recommendBpt;
				public List<Char> chars = new List<Char>();
			}
			public List<Party> parties = new List<Party>();
		}

		/// <summary>
		/// キャラクター用アトラス情報.
		/// </summary>
		public class AtlasCache
		{
			public CharacterPlateAsset.AtlasCache charPlate = new CharacterPlateAsset.AtlasCache();
			public AccessaryPlateAsset.AtlasCache accePlate = new AccessaryPlateAsset.AtlasCache();
		}
		/// <summary>
		/// Created once per selector and kept across loads.
		/// </summary>
		AtlasCache atlasCache = new AtlasCache();

		/// <summary>
		/// ChangeCharacterAbility.
		/// </summary>
		public void ChangeCharacterAbility(CharacterDetailData.Detail detailData)
		{
			// Forwarded to every panel, whether or not it holds the character.
			foreach (PartySelectorParty party in parties)
			{
				party.ChangeCharacterAbility(detailData);
			}
		}

	}
}
