/*
 * Holds one character in a selectable line-up. Init stores its data and, for non-null data, sets
 * up the navigator character with its parameters, base assets and the voice clips of its select,
 * profile and heart actions. The active and zoom setters change the spine character's drawing
 * order, tint, scale and height. The Play methods run one stored action on the navigator. loader
 * must be assigned before Init is called with non-null data, because Init loads through it.
 */
using UnityEngine;

namespace Dranonex
{
	public class SelectChara : MonoBehaviour
	{
        [ SerializeField ]
        public ColosseumNavi naviChara;

        /// <summary>[SpineUtilty]キャラスパインコントローラ</summary>
        [SerializeField]
		public SpineUtility chara;

        public AssetBundleLoader loader { get; set; }

        /// <summary>[MikoInfo]データ</summary>
        public MikoInfo data { get; set;}

        /// <summary>[プロパティ]有効</summary>
        public bool isEnable
        {
            // Enabled only when data exists and release_flg is non-zero; null data gives false.
            get { return data != null && data.release_flg != 0; }
        }

		/// <summary>[プロパティ]アクティブ</summary>
		public bool active
		{
			set
			{
				// Active characters draw at order 2 and others at 0. The tint does not depend on
				// the value: white when enabled, grey otherwise.
				chara.sortingOrder = value ? 2 : 0;
                chara.skeletonAnimation.skeleton.SetColor( isEnable ? Color.white : Color.gray );
			}
		}

		/// <summary>[プロパティ]拡大</summary>
		public bool zoom
		{
			set
			{
				var scale = chara.gameObject.transform.localScale;
				var position = chara.gameObject.transform.localPosition;
				// Zoomed shows the character at full scale with local y -1080; unzoomed uses half
				// scale with y -430. Scale z and position x and z keep their current values.
				if (value)
				{
					scale.x = 1f;
					scale.y = 1f;
					position.y = -1080;
				}
				else
				{
					scale.x = 0.5f;
					scale.y = 0.5f;
					position.y = -430;
				}

				chara.gameObject.transform.localScale = scale;
				chara.gameObject.transform.localPosition = position;
			}
		}

		/// <summary>初期化を行う[MikoInfo]初期化</summary>
		public void Init(MikoInfo data, string layerName = "Back")
		{
			this.data = data;

            if (data != null)
            {
                Resources.UnloadUnusedAssets();
                // Navi actions are passed only for released characters; an unreleased one gets
                // null.
                var list = data.release_flg != 0 ? data.naviActions : null;
                naviChara.SetParam((int)data.mid, list);
                naviChara.LoadAssets(loader, "001");
                if (data.selAction != null)
                {
                    // Each voice clip is loaded from the bundle "voice/" plus the voice name, with
                    // that name as the asset name. It is registered on the navigator under the
                    // same name.
                    AudioClip clip = loader.LoadObject("voice/" + data.selAction.voice, data.selAction.voice) as AudioClip;
                    naviChara.AddVoiceClip(data.selAction.voice, clip);
                }
                if (data.profAction != null)
                {
                    AudioClip clip = loader.LoadObject("voice/" + data.profAction.voice, data.profAction.voice) as AudioClip;
                    naviChara.AddVoiceClip(data.profAction.voice, clip);
                }
                if (data.heartAction != null)
                {
                    AudioClip clip = loader.LoadObject("voice/" + data.heartAction.voice, data.heartAction.voice) as AudioClip;
                    naviChara.AddVoiceClip(data.heartAction.voice, clip);
                }
                // The sorting layer comes from the caller, Back by default, and the order is reset
                // to 0.
                naviChara.spine.sortingLayerName = layerName;
                naviChara.spine.sortingOrder = 0;
            }
		}

		public void PopupAnimation()
		{
			// When the spine character is valid, PopUp plays once and the 001 animation is queued
			// to loop after it.
			if (chara.isValid)
			{
				chara.SetAnimation("PopUp", false);
				chara.AddAnimation("001", true, 0);
			}
		}

		public void PlaySelectAction()
		{
			if (data != null && data.selAction != null)
            {
                naviChara.PlaySingleAction(data.selAction);
			}
		}

		public void PlayProfileAction()
		{
			if (data != null && data.profAction != null)
            {
                naviChara.PlaySingleAction(data.profAction);
			}
		}

		public void PlayHeartAction()
		{
			if (data != null && data.isHeartAction && data.heartAction != null)
            {
                naviChara.PlaySingleAction(data.heartAction);
                // The flag is cleared after playing, so the heart action plays only once until
                // isHeartAction is set again.
                data.isHeartAction = false;
			}
		}

        public void StopAction()
        {
            naviChara.StopAction();
        }

	}//end class

}//end namespace Dranonex
