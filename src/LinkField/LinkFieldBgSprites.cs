/*
 * Sets the link field background from LinkFieldData: on the first call with data it tries to load
 * an event texture, and if none is found it tints the sprite backgrounds by the current field.
 * Callers may call Reload repeatedly; the texture attempt happens once per instance, while the
 * tint is reapplied on every call that has no texture.
 */
using UnityEngine;

namespace LinkField
{
    public class LinkFieldBgSprites : MonoBehaviour
    {
        [SerializeField] private UISprite bgFront;
        [SerializeField] private UISprite bgBack;
        [SerializeField] private UITexture eventTexture;

        /// <summary>
        /// Latches on the first call with data, so later calls never load the texture again, even
        /// if bgid changes.
        /// </summary>
        private bool isTextureLoaded = false;

        internal void Reload(AssetBundleLoader loader, LinkFieldData data)
        {
            if (data == null)
            {
                return;
            }

            if (!isTextureLoaded)
            {
                isTextureLoaded = true;

                var path = string.Empty;
                // Collabo events read from their own folder; collaboId 3 and bgid 12 give
                // "collabo/3/linkfield/bg/12".
                if (data.collaboId > 0)
                {
                    path = $"collabo/{data.collaboId}/linkfield/bg/{data.bgid}";
                }
                else
                {
                    path = $"linkfield/bg/{data.bgid}";
                }

                eventTexture.mainTexture = loader.LoadObject(path, "main.png") as Texture2D;
                eventTexture.MakePixelPerfect();

                // A found texture hides both sprites; a missing one hides the texture and leaves
                // the sprites for the tint below.
                bool isActive = eventTexture.mainTexture != null;
                bgFront.gameObject.SetActive(!isActive);
                bgBack.gameObject.SetActive(!isActive);
                eventTexture.gameObject.SetActive(isActive);
            }

            if (eventTexture.mainTexture == null)
            {
                int endNodeNo = 0;
                var color = "#FFFFFF";
                var gradientColor = "#00A2FF";
                // Without status, endNodeNo stays 0, so the sprite becomes "linkfield_bg_back_05"
                // but the colors keep the #FFFFFF and #00A2FF defaults rather than the case 0
                // pair.
                if (data != null && data.status != null)
                {
                    // The field cycles every five: nowField 7 gives 2, picking sprite
                    // "linkfield_bg_back_02" with top #04FFE4 and bottom #E0FFE4, while nowField
                    // 10 gives 0 and sprite suffix 05.
                    endNodeNo = data.status.nowField % 5;
                    switch (endNodeNo)
                    {
                        case 1:
                            color = "#FFFFFF";
                            gradientColor = "#00A2FF";
                            break;
                        case 2:
                            color = "#04FFE4";
                            gradientColor = "#E0FFE4";
                            break;
                        case 3:
                            color = "#FF0000";
                            gradientColor = "#FFFD3A";
                            break;
                        case 4:
                            color = "#FCFF00";
                            gradientColor = "#FFFFFF";
                            break;
                        case 0:
                            color = "#FFFFFF";
                            gradientColor = "#F777FF";
                            break;
                    }
                }

                bgBack.spriteName = $"linkfield_bg_back_0{(endNodeNo == 0 ? 5 : endNodeNo)}";
                bgFront.applyGradient = true;
                Color bgFrontColor = bgFront.gradientTop;
                // A color is applied only if it parses; otherwise the current gradient end stays.
                if (ColorUtility.TryParseHtmlString(color, out bgFrontColor))
                {
                    bgFront.gradientTop = bgFrontColor;
                }
                bgFrontColor = bgFront.gradientBottom;
                if (ColorUtility.TryParseHtmlString(gradientColor, out bgFrontColor))
                {
                    bgFront.gradientBottom = bgFrontColor;
                }
            }
        }
    }
}
