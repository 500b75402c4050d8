/*
 * Builds the asset bundle name for character mid and reads the motion texture, atlas text and JSON
 * from that bundle through the given loader.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugCharacter : MonoBehaviour {

	public SpineUtility creator;

	public long mid;

	public List<string> GetAssetNames()
	{
		List<string> list = new List<string>();
		// The name is "char/" followed by mid, so mid 1001 gives "char/1001".
		list.Add("char/" + this.mid);
		return list;
	}

	public void LoadAsset(AssetBundleLoader loader)
	{
		List<Texture2D> list = new List<Texture2D>();
		list.Add(loader.LoadObject("char/" + this.mid, "motion.png") as Texture2D);
		TextAsset textAsset = loader.LoadObject("char/" + this.mid, "motion.atlas.txt") as TextAsset;
		TextAsset textAsset2 = loader.LoadObject("char/" + this.mid, "motion.json") as TextAsset;
	}
}
