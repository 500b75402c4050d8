/*
 * One banner entry in the event ranking list. Assigning data loads its banner, either from the
 * banner URL through imageLoader or from an asset bundle named by sub_type, and OnPressButton
 * passes the tap on to onTap.
 */
namespace Ranking
{
	using System;
	using UnityEngine;

	public class EventRankItem : MonoBehaviour
	{
		//--------------------------------------------------
		// Member
		//--------------------------------------------------
		public Action<EventRankItem> onTap;

		[SerializeField]
		public UITexture texture;

		[HideInInspector]
		internal AssetBundleLoader loader;
		[HideInInspector]
		internal ImageLoader imageLoader;

		private EventTypeListData _data;
		internal EventTypeListData data
		{
			get
			{
				return this._data;
			}
			set
			{
				// loader and imageLoader must be set before data, because the setter reads them;
				// EventRankingTop.OnInitializeItem assigns them in that order.
				this._data = value;
				if (this._data != null)
				{
					// A URL is preferred when present and an image loader is set; otherwise the
					// bundle for the numeric sub_type is used, and with neither loader the texture
					// stays unchanged.
					if (!string.IsNullOrEmpty(value.banner.url) && this.imageLoader != null)
					{
						this.imageLoader.LoadTexture(this.texture, this._data.banner.url, true);
					}
					else if (this.loader != null)
					{
						this.texture.mainTexture = this.loader.LoadObject(Commons.AssetBundleNameUtility.GetEventLargeBanner(int.Parse(this.data.sub_type), 0), this.data.sub_type) as Texture2D;
						this.texture.MakePixelPerfect();
					}
				}
			}
		}

		//--------------------------------------------------
		// Function
		//--------------------------------------------------
		public void OnPressButton()
		{
			if (this.onTap != null)
			{
				this.onTap(this);
			}
		}
	}
}
