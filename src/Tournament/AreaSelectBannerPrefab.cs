/*
 * One area banner row: it shows the area's image and reports its AreaData when tapped.
 */
using UnityEngine;
using System;

namespace Tournament {
	public class AreaSelectBannerPrefab : MonoBehaviour {
		[SerializeField] UITexture texture;

		AreaData areaData;
		Action<AreaData> onTapBannerDelegate;

		internal void Init( AssetBundleLoader loader,ImageLoader imgLoader, AreaData areaData, Action<AreaData> tapDelegate ) {
			this.areaData = areaData;
			// An asset-bundle banner is preferred over a URL image. With neither set, the texture
			// is left unchanged.
			if( !string.IsNullOrEmpty( areaData.banner_asset_path) && !string.IsNullOrEmpty(areaData.banner_asset_name) ) {
				texture.mainTexture = loader.LoadObject( areaData.banner_asset_path, areaData.banner_asset_name) as Texture2D;
			}
			else if( !string.IsNullOrEmpty(areaData.banner_img_url) ) {
				imgLoader.LoadTexture(texture, areaData.banner_img_url, true);
			}

			onTapBannerDelegate = tapDelegate;
		}

		public void OnTapBanner() {
			if( areaData != null && this.onTapBannerDelegate != null ) {
				onTapBannerDelegate(this.areaData);
			}
		}
	}
}
