/*
 * Pull button for a gacha: Show and Hide toggle its GameObject, and a press-down runs the
 * onFinished delegate when one is set.
 */
using UnityEngine;

namespace Gacha
{
    ///////////////////////////////////////////////////////////////////////////
    // UI ガチャ引くボタン
    public class GachaAction : MonoBehaviour
    {
        public delegate void OnFinishedCallback();
        public OnFinishedCallback onFinished = null;

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Only the press-down call acts, and the release call is ignored.
        /// </summary>
        void OnPress(bool isDown)
        {
            if (isDown && onFinished != null)
            {
                onFinished();
            }
        }
    }
}
