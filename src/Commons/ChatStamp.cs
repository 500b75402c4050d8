/*
 * Turns chat text of the exact form "[stamp:NAME]" into a sprite. Stamps are known from master
 * data, and their atlases come from asset bundles. The constructor queues each distinct atlas
 * bundle. TryToSetStampSprite loads a bundle's prefab on first use and caches its UIAtlas by atlas
 * number.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Commons {
	class ChatStamp {
		private const string assetNameFormat = "chat/stamp/{0}";

		private AssetBundleLoader loader = null;
		private Dictionary<int, UIAtlas> atlasCache = new Dictionary<int, UIAtlas>();

		internal ChatStamp(AssetBundleLoader loader) {
			this.loader = loader;
			foreach (var atlas in MonoSingleton<DataManager>.instance.GetAllChatStampAtlas().Select(cs => cs.atlas).Distinct()) {
				loader.Add(string.Format(assetNameFormat, atlas));
			}
		}

		/// <summary>
		/// "[stamp:abc]" gives "abc" only if master data knows "abc". Any other text, or an unknown
		/// name, gives an empty string.
		/// </summary>
		static internal string GetValidStampName(string rawText) {
			if (rawText.IndexOf("[stamp:") == 0 && rawText.LastIndexOf("]") == rawText.Length - 1) {
				var stampName = rawText.Replace("[stamp:", string.Empty).Replace("]", string.Empty);
				return (MonoSingleton<DataManager>.instance.GetChatStampAtlas(stampName) != null) ? stampName : string.Empty;
			} else {
				return string.Empty;
			}
		}

		/// <summary>
		/// Text that is not a valid stamp has height 0.
		/// </summary>
		internal static int GetStampHeight(string rawText) {
			var stampName = GetValidStampName(rawText);
			if (string.IsNullOrEmpty(stampName)) {
				return 0;
			} else {
				return MonoSingleton<DataManager>.instance.GetChatStampAtlas(stampName).height;
			}
		}

		internal bool TryToSetStampSprite(string rawText, UISprite sprite) {
			var stampName = GetValidStampName(rawText);
			if (string.IsNullOrEmpty(stampName)) {
				InitializeSprite(sprite);
				return false;
			}

			var atlas = MonoSingleton<DataManager>.instance.GetChatStampAtlas(stampName).atlas;
			// An atlas number of 0 or less, or a prefab that fails to load, resets the sprite to
			// an empty 2x2 and returns false.
			if (atlas > 0) {
				UIAtlas bundle = null;
				if (atlasCache.ContainsKey(atlas)) {
					bundle = atlasCache[atlas];
				} else {
					var assetName = string.Format("ChatStamp{0}.prefab", atlas);
					var gameObject = loader.LoadObject(string.Format(assetNameFormat, atlas), assetName) as GameObject;
					if (gameObject == null) {
						InitializeSprite(sprite);
						return false;
					}
					bundle = gameObject.GetComponent<UIAtlas>();
					atlasCache.Add(atlas, bundle);
				}

				sprite.atlas = bundle;
				sprite.spriteName = stampName;
				sprite.MakePixelPerfect();

				return true;
			} else {
				InitializeSprite(sprite);
				return false;
			}
		}

		private void InitializeSprite(UISprite sprite) {
			sprite.atlas = null;
			sprite.spriteName = string.Empty;
			sprite.width = sprite.height = 2;
		}
	}
}
