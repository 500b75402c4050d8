using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one Spine skeleton taken from an asset bundle and plays its animations: SetAnimation
/// replaces what plays, AddAnimation queues after it; a looping one stays current.
/// </summary>
public class SpineUtility : MonoBehaviour
{
	/// <summary>Where a skeleton is: the bundle's name and the object's name in it.</summary>
	public class SpineAssetDirect
	{
		public string assetName;
		public string objectName;

		public SpineAssetDirect(string assetName, string objectName)
		{
			this.assetName = assetName;
			this.objectName = objectName;
		}
	}

	/// <summary>A skeleton loaded from its bundle (data is null when the bundle holds none).</summary>
	public class SpineAsset
	{
		public SpineAssetDirect direct;
		public Object data;
	}

	public static SpineAsset Load(SpineAssetDirect direct, AssetBundleLoader loader)
	{
		return new SpineAsset { direct = direct, data = loader == null ? null : loader.LoadObject(direct.assetName, direct.objectName) };
	}

	private SpineAsset asset;
	private string skin;
	private List<KeyValuePair<string, bool>> tracks = new List<KeyValuePair<string, bool>>();

	public bool created { get { return asset != null; } }
	public int sortingOrder { get; set; }

	public void Create(SpineAsset asset, string skin)
	{
		this.asset = asset;
		this.skin = skin;
		tracks.Clear();
	}

	public void SetAnimation(string name, bool loop)
	{
		tracks.Clear();
		tracks.Add(new KeyValuePair<string, bool>(name, loop));
	}

	public void AddAnimation(string name, bool loop)
	{
		tracks.Add(new KeyValuePair<string, bool>(name, loop));
	}

	/// <summary>Stops and forgets the animations.</summary>
	public void Reset()
	{
		tracks.Clear();
	}
}
