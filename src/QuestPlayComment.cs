/*
 * Shows a character comment, with a face icon, a name, a frame and text, tied to quest event ids.
 * AddAssets parses the "playcomment" data and queues one face-atlas bundle per id. After loading,
 * OnLoadAssets maps each id to its UIAtlas. SetComment then either shows the entry for an event or
 * hides the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuestPlayComment : MonoBehaviour 
{
	private class CommentInfo
	{
		public int evid;
		public string faceId;
		public string faceName;
		public int faceAtlasId;
		public int frameType;
		public string text;

		/// <summary>
		/// A key that is missing leaves its field at 0 or null. Numeric fields are parsed from
		/// their string form.
		/// </summary>
		public CommentInfo(IDictionary<string, object> data)
		{
			object d;
			if(data.TryGetValue("evid", out d)){
				evid = int.Parse(d.ToString());
			}
			if(data.TryGetValue("face", out d)){
				faceId = d.ToString();
			}
			if(data.TryGetValue("name", out d)){
				faceName = d.ToString();
			}
			if(data.TryGetValue("atlas", out d)){
				faceAtlasId = int.Parse(d.ToString());
			}
			if(data.TryGetValue("type", out d)){
				frameType = int.Parse(d.ToString());
			}
			if(data.TryGetValue("text", out d)){
				text = d.ToString();
			}
		}
	}

	[SerializeField]
	private UISprite faceIcon;
	[SerializeField]
	private UILabel faceName;
	[SerializeField]
	private UISprite	commentFrame;
	[SerializeField]
	private UILabel	commentLabel;

	private Dictionary<int, CommentInfo> commentInfos = new Dictionary<int, CommentInfo>();

	private List<int> faceAtlasIds = new List<int>();
	private Dictionary<int, UIAtlas> faceAtlas = new Dictionary<int, UIAtlas>();
	public void AddAssets(AssetBundleLoader loader, IDictionary<string, object> data)
	{
		object val;
		// Expects a "playcomment" map with an "infos" array of comment maps and an "atlas" array
		// of face-atlas ids.
		if(data.TryGetValue("playcomment", out val)){
			data = val as IDictionary<string, object>;
			if(data.TryGetValue("infos", out val)){
				foreach(object o in val as object[]){
					var info = new CommentInfo( o as IDictionary<string, object>);
					// Each evid may appear only once, because Dictionary.Add rejects a duplicate
					// key.
					this.commentInfos.Add(info.evid, info);
				}
			}
			if(data.TryGetValue("atlas", out val)){
				foreach(object o in val as object[]){
					int id = int.Parse(o.ToString());
					this.faceAtlasIds.Add(id);
					loader.Add(string.Format("quest/comment_face/comment_face_{0}", id));
				}
			}
		}
	}

	public void OnLoadAssets(AssetBundleLoader loader)
	{
		foreach(int id in this.faceAtlasIds){
			// Must run after the loader has fetched the bundles queued in AddAssets. An id whose
			// prefab is missing is left out, and its comments stay hidden.
			var name = string.Format("CommentFace{0}.prefab", id);
			GameObject obj = loader.LoadObject(string.Format("quest/comment_face/comment_face_{0}", id), name) as GameObject;
			if(obj != null){
				UIAtlas atlas = obj.GetComponent<UIAtlas>();
				this.faceAtlas.Add(id, atlas);
			}
		}
	}

	public void SetComment(int evid)
	{
		// The panel is hidden when the event has no comment or when its face atlas was not loaded.
		if(!this.commentInfos.ContainsKey(evid)){
			this.gameObject.SetActive(false);
			return;
		}

		CommentInfo info = this.commentInfos[evid];

		if(!this.faceAtlas.ContainsKey(info.faceAtlasId)){
			this.gameObject.SetActive(false);
			return;
		}

		this.faceIcon.atlas = this.faceAtlas[info.faceAtlasId];
		this.faceIcon.spriteName = info.faceId;
		this.faceName.text = info.faceName;

		// Frame type 2, for example, selects sprite "quest_frame_serif_2".
		this.commentFrame.spriteName = string.Format("quest_frame_serif_{0}", info.frameType);
		this.commentLabel.text = info.text;

		this.gameObject.SetActive(true);
	}
}
