/*
 * Claims a set of presents. Show sends every id in one dranonex/present/ request under the receive
 * key, and the response is parsed into DranonexPresentData before the popup opens. Closing hands
 * that data to Close.
 */
using ProtocolService;
using System.Collections.Generic;
using UnityEngine;

namespace Dranonex
{

    public class DranonexPresentMulti : DranonexPopup
    {
        private Callback callback;
        private DranonexPresentData presentData;
        private BonusData.Loaders loaders;

        /// <summary>
        /// Any call fails to compile; use the overload that takes the loaders and the presents.
        /// </summary>
        [System.Obsolete("cannot use this function.", true)]
        public override void Show(Callback callback)
        {
        }

        public virtual void Show(BonusData.Loaders loaders, List<PresentInfo> infos, Callback callback)
        {
            this.loaders = loaders;
            this.callback = callback;

            List<long> ids = new List<long>();
            foreach (var item in infos)
            {
                ids.Add(item.id);
            }

            ProtocolService.DefaultService service = new ProtocolService.DefaultService();
            service.url = "dranonex/present/";
            service.onRecieveResponse += OnReceiveProtocol;
            service.request.param.Add("receive", ids);
            service.isLoading = false;
            ProtocolManager.Request(service);

            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
        }

        public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
        {
            // The data is parsed before base.Show, so presentData is set by the time the popup can
            // be closed.
            MonoSingleton<SceneManager>.instance.HideLoading();
            presentData = new DranonexPresentData(loaders, service.responseObject.param);
            base.Show(callback);
        }

        public void OnPressClose()
        {
            Close(presentData);
        }
    }
}
