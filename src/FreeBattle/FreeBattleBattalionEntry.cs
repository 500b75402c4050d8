/*
 * Popup where the player chooses a battalion party before a battle. Show requests the entry list.
 * OnReceiveProtocol builds the party data and queues accessory plates. OnLoadAsset rebuilds the
 * selector under mainPanel. The return and start buttons hide the popup and pass the pressed
 * button's name to the callback; only start sets pgid.
 */
using UnityEngine;
using ProtocolService;

namespace FreeBattle
{
    public class FreeBattleBattalionEntry : MonoBehaviour
    {
        public delegate void OnFinished(object obj);

        [SerializeField] private AssetBundleLoader loader;
        [SerializeField] private GameObject selectorPrefab;
        [SerializeField] private GameObject mainPanel;
        [HideInInspector] public string pgid;

        private PartyBnData partyData;
        private CharacterIconAsset iconAsset;
        private PartyBnSelector selector;
        private OnFinished onFinished;
        /// <summary>
        /// The server's last-used party id, handed to the selector as its initial choice. It falls
        /// back to 1 when the response omits "lastusepgid".
        /// </summary>
        private int lastusepID = 1;
        public void Show( OnFinished callback )
        {
            onFinished = callback;
            gameObject.SetActive(true);
            // The content panel stays hidden until the assets finish loading.
            mainPanel.gameObject.SetActive(false);
            DefaultService protocol = new DefaultService();
            protocol.url = "freebattle/battalion/entry/";
            protocol.onRecieveResponse += new ProtocolServiceBase.OnRecieveResponse( OnReceiveProtocol );
            protocol.isLoading = false;

            ProtocolManager.Request( protocol );

            MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT, 0f );
        }

        public void OnReceiveProtocol( ProtocolServiceBase service )
        {
            loader.Clear();
            // Created once and kept across openings. It stays bound to this popup's loader.
            if( iconAsset == null )
            {
                iconAsset = new CharacterIconAsset( loader );
            }

            lastusepID = 1;
            object o;
            if( service.responseObject.param.TryGetValue( "lastusepgid", out o ) )
            {
                lastusepID = int.Parse( o.ToString() );
            }
            partyData = new PartyBnData( this.loader, service.responseObject.param, iconAsset );

            foreach( var pb in partyData.bnParties )
            {
                foreach( var p in pb.party.parties )
                {
                    foreach( var c in p.chars )
                    {
                        // Only non-zero accessory ids queue a plate asset. The loop walks every
                        // character in every party of every battalion entry.
                        if( c.acce != 0 )
                        {
                            AccessaryPlateAsset.AddLoadMasterId(loader, c.acce );
                        }
                    }
                }
            }
            loader.Load( true );
        }

        public void OnLoadAsset()
        {
            MonoSingleton<SceneManager>.instance.HideLoading(0, false );

            if( selector != null )
            {
                // The previous selector is destroyed immediately, so reopening leaves a single
                // selector under mainPanel.
                DestroyImmediate( selector.gameObject );
            }

            mainPanel.gameObject.SetActive(true);
            selector = NGUITools.AddChild( mainPanel, selectorPrefab ).GetComponent<PartyBnSelector>();
            selector.Init( iconAsset, partyData.bnParties, lastusepID );
        }

        public void OnClickReturn( GameObject go )
        {
            // Cleared so that a cancelled entry carries no party id.
            pgid = null;
            gameObject.SetActive(false);

            if( onFinished != null )
            {
                onFinished(go.name);
            }
        }
        public void OnClickStart( GameObject go )
        {
            // Stores the selected party's pgid before the callback, so the owner can read it
            // inside the callback.
            pgid = selector.GetSelected().pgid;
            gameObject.SetActive(false);

            if( onFinished != null )
            {
                onFinished(go.name);
            }
        }
    }
}
