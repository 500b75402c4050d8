/*
 * Plays a one-shot miracle effect animation, then closes itself and reports through onClose. Show
 * turns on the mask, hides the main panel and loads the effect bundle. OnLoadAsset reveals the
 * panel, builds the Spine skeleton and starts the "radiation" animation without looping. When that
 * animation completes, or when the button is pressed, Finish hides the object, resets the skeleton
 * and invokes the callback.
 */
using System;
using UnityEngine;
using Spine;
using UniRx;

namespace GuildBattle
{
    public class GuildBattleMiracleResult : MonoBehaviour
    {
        /// <summary>終了時のdelegate</summary>
        public delegate void OnClose();

        /// <summary>終了コールバック</summary>
        public OnClose onClose;

        /// <summary>アセットローダー</summary>
        [SerializeField] AssetBundleLoader loader = null;

        [SerializeField] GameObject maskPanel;
        [SerializeField] GameObject mainPanel;

        [SerializeField] SpineUtility spineEffect;

        public void Show(OnClose callback)
        {
            this.onClose = callback;

            this.gameObject.SetActive(true);
            this.maskPanel.SetActive(true);
            this.mainPanel.SetActive(false);

            this.loader.Clear();
            this.loader.Add("guild/battle/skill");

            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
            this.loader.Load(true);
        }

        public void OnLoadAsset()
        {
            MonoSingleton<SceneManager>.instance.HideLoading();

            this.mainPanel.SetActive(true);

            this.spineEffect.Create(
                SpineUtility.Load(new SpineUtility.SpineAssetDirect("guild/battle/skill", "skeleton"), this.loader),
                string.Empty,
                null,
                -1);

            this.spineEffect.sortingOrder = 1;

            Spine.TrackEntry entry = this.spineEffect.SetAnimation("radiation", false);
            // If no track entry comes back, only the button can close the panel.
            if (entry != null)
            {
                entry.Complete += OnLogoSpineComplete;
            }
        }

        private void OnLogoSpineComplete(Spine.AnimationState state, int trackIndex, int loopCount)
        {
            // Finish is deferred to the next frame through UniRx instead of running inside the
            // Spine completion event.
            Observable.NextFrame().Subscribe(_ =>{ this.Finish();}) ;
        }

        public void OnPressButton(GameObject go)
        {
            this.Finish();
        }

        private void Finish()
        {
            this.gameObject.SetActive(false);
            this.spineEffect.Reset();

            if (this.onClose != null)
            {
                this.onClose();
            }
        }
    }

}
