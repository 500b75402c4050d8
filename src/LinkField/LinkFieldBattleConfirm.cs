/*
 * Shows the confirmation screen before a link-field battle and runs the boss-entry animation once
 * a battle starts. Init reads the last-used party id and the party list from a dictionary, builds
 * the party selector with the matching party preselected, and queues the boss spine and sound
 * assets on the loader. Show then either hides the screen and starts the battle straight away, or
 * displays the screen and loads the queued assets on its first use. Starting a battle passes
 * PlayBossEffect to onExecuteBattle, which calls it with a callback to run when the animation
 * ends. Init must run before Show, because Show uses the loader, party data and assets that Init
 * sets up.
 */
using System;
using System.Collections.Generic;
using Commons;
using UnityEngine;

namespace LinkField
{
	public class LinkFieldBattleConfirm : MonoBehaviour
	{
	    [SerializeField] private LinkFieldBgSprites bgSprites;
	    [SerializeField] private LinkFieldGridChildPrefab target;
	    [SerializeField] private PartySelector partySelector;
	    [SerializeField] private SpineUtility spineBossEffect;
	    [SerializeField] private GameObject spineClickMask;
	    
	    /// <summary>
	    /// Receives the party id and a function that plays the boss effect; the receiver calls that
	    /// function with its own callback to run once the effect finishes.
	    /// </summary>
	    internal Action<int, Action<Action>> onExecuteBattle;
	    
	    /// <summary>
	    /// Each number is loaded as "se/{n}" and cached in seList under that same string, which
	    /// matches the text after "se_" in spine event names.
	    /// </summary>
	    private readonly string[] seNoArray = new string[]
	    {
	        "43",
	        "130"
	    };
	    private Dictionary<string, AudioClip> seList = new Dictionary<string, AudioClip>(); 
        private AssetBundleLoader loader;
	    private PartySelector.Data psData;
	    private bool isLoadedAsset;

	    /// <summary>
	    /// Set from "pid" in Init and from the selected party on each OnClickDone; stays 0 if "pid"
	    /// is absent.
	    /// </summary>
	    private int lastusepid;
	    
		private void Awake()
		{
			// Show turns this object off again whenever the confirmation screen itself is
			// displayed.
			spineBossEffect.gameObject.SetActive(true);
		}
		
	    internal void Init(AssetBundleLoader loader, IDictionary<string, object> data)
	    {
	        this.loader = loader;

	        object obj;
	        
	        // Stays 0 when no party matches; for example, with pid 7 and parties whose pids are 3
	        // and 7, the index becomes 1.
	        var defaultpartyidx = 0;
	        
	        if (data.TryGetValue("pid", out obj))
	        {
	            lastusepid = int.Parse(obj.ToString());
	        }
	        
	        var pt = new List<ColosseumData.Party>();
	        if (data.TryGetValue("parties", out obj))
	        {
	            foreach (object group in obj as object[])
	            {
	                var party = new ColosseumData.Party(new CharacterIconAsset(loader), group as IDictionary<string, object>);
	                if (party.pid == lastusepid)
	                {
	                    // pt.Count before Add is this party's index; if several parties share the
	                    // pid, the last one wins.
	                    defaultpartyidx = pt.Count;
	                }
	                pt.Add(party);
	            }
	        }
	        psData = ColosseumData.PartySelectorData.Create(pt);
	        partySelector.activeOnly = true;
	        partySelector.AddAssets(loader, psData, defaultpartyidx);
	        
	        // Only queued here; the clips are fetched with LoadObject on the first Show that
	        // displays the screen.
	        loader.Add("linkfield/spine/boss");
	        foreach (var seNo in seNoArray)
	        {
	            loader.Add(string.Format("se/{0}", seNo));
	        }
	    }
	    
	    internal void Show(LinkFieldData data, LinkFieldGridChildPrefab gridItem)
	    {
	        // With bonus spark data the screen is skipped: it stays hidden, the click mask goes
	        // up, and the battle starts with the last-used party.
	        if (data.status.bonusSparkData != null)
	        {
	            gameObject.SetActive(false);
	            spineClickMask.SetActive(true);
	            if (onExecuteBattle != null)
	                onExecuteBattle(lastusepid, PlayBossEffect);
	            
	            return;
	        }

	        gameObject.SetActive(true);
	        bgSprites.Reload(loader, data);
	        target.Init(gridItem.no, loader, gridItem.data, null, null);
	        // Party selector assets and sound clips are loaded only once; later calls reuse
	        // seList.
	        if (!isLoadedAsset)
	        {
                partySelector.OnLoadAssets(loader, psData);
	            foreach (var seNo in seNoArray)
	            {
	                seList[seNo] = loader.LoadObject(string.Format("se/{0}", seNo), seNo) as AudioClip;
	            }
                isLoadedAsset = true;
	        }
	        // Clears any leftover effect and mask so the screen accepts taps.
	        spineBossEffect.gameObject.SetActive(false);
	        spineClickMask.SetActive(false);
	    }

	    internal void Hide()
	    {
	        gameObject.SetActive(false);
	    }

	    public void OnClickDone()
	    {
	        // Blocks further taps; PlayBossEffect lowers the mask when the animation ends or
	        // cannot start.
	        spineClickMask.SetActive(true);
	        if (onExecuteBattle != null)
	        {
	            lastusepid = partySelector.GetCurrentPartyData().pid;
	            onExecuteBattle(lastusepid, PlayBossEffect);
	        }
	    }
	    
	    public void OnTapReturnButton()
		{
	        Hide();
	    }

	    private void PlayBossEffect(Action spineFinishCallback)
	    {
	        spineBossEffect.gameObject.SetActive(true);
	        spineBossEffect.Create(SpineUtility.Load(new SpineUtility.SpineAssetDirect("linkfield/spine/boss", "motion"), loader));
            var track = spineBossEffect.SetAnimation("linkfboss", false);
	        // With no track the cleanup and callback run at once, so the caller does not wait for
	        // an animation that never plays.
	        if (track == null)
	        {
	            spineBossEffect.gameObject.SetActive(false);
                spineClickMask.SetActive(false);
                if (spineFinishCallback != null)
	            {
	                spineFinishCallback();
	            }
	            return;
	        }
            track.Event += delegate (Spine.AnimationState state, int trackIndex, Spine.Event e)
	        {
	            // Takes the text after "se_". For an event "se_43", "43" is cached and its clip
	            // plays; for "se_99" the string itself goes to PlaySE.
	            if (e.ToString().IndexOf("se_") != -1)
	            {
	                var seNo = e.ToString().Substring(e.ToString().IndexOf("se_") + 3);
	                if (seList.ContainsKey(seNo))
	                {
	                    MonoSingleton<SoundManager>.instance.PlaySE(seList[seNo]);
	                }
	                else //それ以外は前のも略したままにしておく
	                {
	                    MonoSingleton<SoundManager>.instance.PlaySE(seNo);
	                }
	            }
	        };
            // The animation is set not to loop, so this cleanup runs when it completes.
            track.Complete += delegate (Spine.AnimationState state, int trackIndex, int loopCount)
            {
                spineBossEffect.gameObject.SetActive(false);
                spineClickMask.SetActive(false);
                if (spineFinishCallback != null)
	            {
	                spineFinishCallback();
	            }
	        };
	    }

	    internal delegate void OnTapDelegate();
	}	
}
