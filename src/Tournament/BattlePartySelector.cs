/*
 * Horizontal party picker built on UICenterOnChild. Init creates one BattleParty per data entry
 * and centers on the one whose pid matches. Next, prev and the numbered toggles move positionindex
 * and ask the scroller to center there. OnCenter updates the labels and toggle and raises
 * onChange. OnFinished raises onSelect when the spring stops and, the first time only, centers
 * again on positionindex.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Tournament
{

    ///-------------------------------------------------------------------------------------------------
    /// <summary>   トーナメントパーティセレクタ. </summary>
    ///-------------------------------------------------------------------------------------------------
	public class BattlePartySelector : MonoBehaviour
	{
        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Values that represent SelectorCallbacks. </summary>
        /// <param name="data"> The data. </param>
        ///-------------------------------------------------------------------------------------------------
		public delegate void SelectorCallback(BattlePartyData data);

		public UILabel currentName;
		public UILabel currentBpt;
		public GameObject partyPrefab;
		public UICenterOnChild centerOnChild;
		public UIScrollView scrollView;
		public List<UIToggle> partyToggles = new List<UIToggle>();

		public SelectorCallback onChange;
		public SelectorCallback onSelect;

		/// <summary> Scrollの中心</summary>
		private BattleParty currentParty;

		/// <summary> 初期化済みか</summary>
		private bool initialized = false;
		/// <summary> 初期位置へのセンタリングが済んだか</summary>
		private bool positionset = false;
		/// <summary>
		/// Index of the party to center on. Next and prev undo any step that would leave 0 to
		/// Count-1.
		/// </summary>
		private int positionindex = 0;

		/// <summary> Scrollの内側（全てのパーティ）</summary>
		private List<BattleParty> battleParties = new List<BattleParty>();

        private void Awake()
		{
			// Wired in Awake so the callbacks are in place before Init's first CenterOn.
			this.centerOnChild.onCenter = new UICenterOnChild.OnCenterCallback(this.OnCenter);
			this.centerOnChild.onFinished = new SpringPanel.OnFinished(this.OnFinished);
        }

		/// <summary>
		/// Runs only on the first call; later calls are ignored. A selectedPid of 0 selects
		/// nothing. Toggles beyond the party count lose their collider; with 3 parties and 5
		/// toggles, toggles 3 and 4 can't be pressed.
		/// </summary>
		public void Init(CharacterIconAsset asset, List<BattlePartyData> parties, long selectedPid = 1)
		{
			int i = 0;
			if (!initialized) {
				BattleParty selected = null;
				foreach (var p in parties) {
					BattleParty bp = this.CreateParty(asset, p);
					if (selectedPid != 0 && selectedPid == p.pid) {
						selected = bp;
						positionindex = i;
					}
					i++;
				}
				if (selected != null) {
					this.centerOnChild.CenterOn (selected.gameObject.transform);
				}
				for (var ii = 0; ii < this.partyToggles.Count; ii++) {
					if (battleParties.Count <= ii) {
						this.partyToggles [ii].gameObject.GetComponent<BoxCollider> ().enabled = false;
					}
				}
				initialized = true;
			}
			return;
		}

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   パーティーを作成する. </summary>
        /// <param name="asset">    The asset. </param>
        /// <param name="data">     The data. </param>
        /// <returns>   BattleParty. </returns>
        ///-------------------------------------------------------------------------------------------------
        private BattleParty CreateParty(CharacterIconAsset asset, BattlePartyData data)
		{
			GameObject p = Instantiate(this.partyPrefab);
			// Children of the centerOnChild object are what it can center on. index is set before
			// Add, so it equals the party's position in battleParties.
			p.transform.parent = this.centerOnChild.gameObject.transform;
			p.transform.localScale = Vector3.one;
			BattleParty bp = p.GetComponent<BattleParty>();
			bp.Init(asset, data);
			bp.index = this.battleParties.Count;
			this.battleParties.Add(bp);
			p.SetActive(true);

			return (bp);
		}

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   コールバック処理. </summary>
        /// <remarks>    次のパーティへセンタリング. </remarks>
        ///-------------------------------------------------------------------------------------------------
        public void OnClickNextButton()
		{
			if (this.currentParty != null) {
				// Does nothing until OnCenter has set currentParty. Example: with 3 parties at
				// index 2, the step to 3 fails the bound and goes back to 2.
				positionindex++;
				if (positionindex < this.battleParties.Count) {
					this.centerOnChild.CenterOn (this.battleParties [positionindex].gameObject.transform);
				} else {
					positionindex--;
				}
			}
		}

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   コールバック処理. </summary>
        /// <remarks>    前のパーティへセンタリング. </remarks>
        ///-------------------------------------------------------------------------------------------------
        public void OnClickPrevButton()
		{
			if (this.currentParty != null) {
				positionindex--;
				if (0 <= positionindex) {
					this.centerOnChild.CenterOn (this.battleParties [positionindex].gameObject.transform);
				} else {
					positionindex++;
				}
			}
		}

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   コールバック処理. </summary>
        /// <remarks>   センタオンする.. </remarks>
        /// <param name="obj">  The object. </param>
        ///-------------------------------------------------------------------------------------------------
        public void OnClickPartyToggle(GameObject obj)
		{
			// The toggle's object name must be its integer index; int.Parse throws otherwise.
			// Out-of-range numbers are ignored.
			int i = int.Parse(obj.name);

			if (0 <= i && i < battleParties.Count) {
				positionindex = i;
				this.centerOnChild.CenterOn (this.battleParties [positionindex].gameObject.transform);
			}

			return;
		}

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Executes the 'center' action. </summary>
        /// <param name="obj">  The object. </param>
        ///-------------------------------------------------------------------------------------------------
        public void OnCenter(GameObject obj)
		{
			// onChange and the labels are updated only when the party has data. The toggle at the
			// party's index is always set, so there must be at least as many toggles as parties.
			if (obj != null) {
				BattleParty bp = obj.GetComponent<BattleParty>();
				this.currentParty = bp;
				if (this.currentParty.data != null) {
					this.currentName.text = this.currentParty.GetName();
					this.currentBpt.text = this.currentParty.data.bpt.ToString();
					if (this.onChange != null) {
						this.onChange(this.currentParty.data);
					}
				}
				this.partyToggles[this.currentParty.index].value = true;
			}
			return;
		}

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Executes the 'finished' action. </summary>
        ///-------------------------------------------------------------------------------------------------
        public void OnFinished()
		{
			// onSelect fires every time a centering spring finishes, not only when the user picks
			// a party.
			if (this.onSelect != null && this.currentParty != null) {
				this.onSelect(this.currentParty.data);
			}

			// The first finish centers once more on the index Init recorded. After that this step
			// is skipped.
			if (!this.positionset) {
				this.centerOnChild.CenterOn(this.battleParties[this.positionindex].gameObject.transform);
				positionset = true;
			}

			return;
		}

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Gets the selected. </summary>
        /// <returns>   The selected. </returns>
        ///-------------------------------------------------------------------------------------------------
        public BattlePartyData GetSelected()
		{
			// Returns null until a party has been centered. The Unity object check also treats a
			// destroyed party as none.
			BattlePartyData ret = null;
			if(currentParty){
				ret = currentParty.data;
			}
			return (ret);
		}

	}
}
