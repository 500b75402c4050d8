/*
 * Popup that lets the player pick one of their own parties for a free battle. Show builds a fresh
 * Commons.PartySelector from the prefab and wires its callbacks. It fills the selector with the
 * non-empty parties found in the supplied data, queues their character icons on the loader and
 * starts loading. The popup itself is opened later by OnLoadAsset, which also hands the loaded
 * assets to the selector. The selector's callbacks drive the party label, the press-and-hold skill
 * panel and the accessory and character detail scenes, and OnPressSelect closes the popup with the
 * chosen index as a string.
 */
using System.Collections.Generic;
using Commons;
using UnityEngine;

namespace FreeBattle
{
    public class FreeBattleSelect : UIPopup
    {
        [SerializeField]
        private UILabel partyNo;

        [SerializeField]
        private GameObject selectorContainer;

        [SerializeField]
        private GameObject selectorPrefab;

        [SerializeField]
        private PartyEditSkillPanel skillPanel;

        [SerializeField]
        private AssetBundleLoader loader;

        private CharacterIconAsset iconAsset;

        private PartyData.Parties dataparties = new PartyData.Parties();

        private Commons.PartySelector.Data psData;

        private Commons.PartySelector.Data.Party psPartyData;

        private Commons.PartySelector partySelector;
        private bool enablePartyName = true;

        /// <summary>
        /// Marked obsolete with the error flag, so any call to the one-argument Show fails to
        /// compile and callers must use the overload that takes the party data.
        /// </summary>
        [System.Obsolete("cannot use this function.", true)]
        public override void Show(Callback callback)
        {
        }

        private void Awake()
        {
            // When the skill panel closes, the selector clears whichever character's skills were
            // highlighted.
            skillPanel.onClose = OnCloseSkillPanel;
        }

        public virtual void Show(IDictionary<string, object> data, Callback callback, int index = 0, bool enablePartyName = true)
        {
            // The callback is only stored here, because opening the popup waits for OnLoadAsset,
            // which passes this stored onClose to base.Show.
            this.onClose = callback;
            this.enablePartyName = enablePartyName;
            // The icon asset is created once and reused on later Show calls, since it is bound to
            // the same loader each time.
            if (this.iconAsset == null)
            {
                this.iconAsset = new CharacterIconAsset(this.loader);
            }
            this.loader.Clear();

            // Any selector from an earlier Show is removed before a new one is added.
            // DestroyImmediate removes it at once rather than at the end of the frame, so only one
            // selector sits under the container.
            if (partySelector != null)
            {
                DestroyImmediate(partySelector.gameObject);
            }
            partySelector = NGUITools.AddChild(selectorContainer, selectorPrefab).GetComponent<Commons.PartySelector>();
            partySelector.activeOnly = true;
            partySelector.onChange = OnChangePartyCallback;
            partySelector.onTapCharSkills = OnTapCharSkills;
            partySelector.onTapAccessary = OnTapAccessory;
            partySelector.onTapCharacter = OnTapCharacter;

            this.dataparties.Init(this.loader, data, 5, null);

            this.psData = new Commons.PartySelector.Data();
            foreach (var party in this.dataparties.parties)
            {
                // Empty parties are skipped, so positions in psData.parties count only non-empty
                // parties and can differ from positions in dataparties.parties.
                if (!party.is_empty)
                {
                    var psPartyData = new Commons.PartySelector.Data.Party();
                    PartyEdit.SetPartySelectorPartyData(psPartyData, party);
                    psData.parties.Add(psPartyData);
                    foreach (var chr in party.chars)
                    {
                        // A master id of 0 gets no icon request.
                        if (chr.mid != 0)
                        {
                            this.iconAsset.AddLoadMasterId(chr.mid);
                        }
                    }
                }
            }

            this.partySelector.AddAssets(this.loader, psData, 0);
            // Loading starts here, but the popup stays closed until OnLoadAsset runs.
            this.loader.Load(true);
        }

        public void OnLoadAsset()
        {
            base.Show(this.onClose);
            partySelector.OnLoadAssets(loader, psData);
        }

        public void OnChangePartyCallback(int index, Commons.PartySelector.Data.Party party)
        {
            // Without a usable name the label falls back to a localized party number built from
            // pid. This also happens when names were turned off through the enablePartyName
            // argument of Show.
            if (!enablePartyName || string.IsNullOrEmpty(party.name))
            {
                partyNo.text = Localization.Format("BTL_PARTY_NO_FORMAT", party.pid);
            }
            else
            {
                partyNo.text = party.name;
            }
        }

        public void OnPressChange()
        {
            partySelector.OnTapSwitch();
        }

        public void OnPressSelect()
        {
            // The index is read before the selector is destroyed. The field is then nulled so the
            // next Show does not try to destroy the same object again.
            var partyNo = this.partySelector.CurrentIndex.ToString();
            DestroyImmediate(partySelector.gameObject);
            partySelector = null;
            this.Close(partyNo);
        }

        public void OnPressBackKey()
        {
            // The back key closes with an empty string, which is never a valid index string from
            // OnPressSelect.
            this.Close(string.Empty);
        }

        private void OnTapCharSkills(bool isDown, Commons.PartySelector.Data.Char data)
        {
            // The panel follows the press: it is shown while the finger is down and hidden on
            // release.
            if (isDown)
            {
                this.skillPanel.Show(data.abilis, data.skills);
            }
            else
            {
                this.skillPanel.Hide();
            }
        }

        private void OnCloseSkillPanel()
        {
            this.partySelector.ResetSkillsSelected();
        }

        private void OnTapAccessory(int mid, string eid, int pid, int pos)
        {
            // An eid that is null, empty or "0" opens nothing.
            if (!string.IsNullOrEmpty(eid) && eid != "0")
            {
                var param = new AcceDetail.BootParam();
                param.eid = eid;
                MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, param);
            }
        }

        private void OnTapCharacter(int mid, string cid)
        {
            // A cid that is null, empty or "0" opens nothing, so empty slots do not lead to a
            // detail scene.
            if (!string.IsNullOrEmpty(cid) && cid != "0")
            {
                var param = new CharacterDetailData.BootParam();
                param.mid = mid;
                param.cid = cid;
                MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, param);
            }
        }

        public void OnChangeCharacterAbility(object obj)
        {
            // Objects that are not a CharacterDetailData.Detail are ignored.
            var detail = obj as CharacterDetailData.Detail;
            if (detail != null)
            {
                this.partySelector.ChangeCharacterAbility(detail);
            }
        }
    }
}
