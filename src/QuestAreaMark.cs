/*
 * Shows one area marker on the quest map. The static helpers queue the cursor Spine bundles on a
 * loader and, once they have loaded, build a resource that maps an area type to its cursor
 * animation. Init then sets the cursor, background, name size, badges, route sprite and stamp
 * tally from one area's data. Pressing the mark plays a tap animation and passes that area to
 * onClick. The calls must run in this order: AddAssets, then the loader's load, then
 * CreateCursorResource, then Init.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestAreaMark : MonoBehaviour {

	[SerializeField]
	private UILabel _name;
	[SerializeField]
	private GameObject _bgNormal;
	[SerializeField]
	private GameObject _bgSub;
	[SerializeField]
	private GameObject _bgSecret;
	[SerializeField]
	private UITable _stampGroup;
	[SerializeField]
	private UILabel _stampStatus;
	[SerializeField]
	private UISprite _routeSprite;
	[SerializeField]
	private SpineUtility _spineCursor;
	[SerializeField]
	private GameObject _newMarkGroup;
	[SerializeField]
	private GameObject _newMarkSprite;
	[SerializeField]
	private GameObject _nextMarkSprite;
	[SerializeField]
	private UILabel _eventMarkLabel;
	public OnClickCallback onClick;
	private QuestData.Area data;

	/// <summary>
	/// Queues the cursor bundles for the normal, sub and secret types. It must run before the
	/// loader loads, so that CreateCursorResource can read them.
	/// </summary>
	static public void AddAssets(AssetBundleLoader loader) {
		loader.Add("quest/area_cursor/area");
		loader.Add("quest/area_cursor/sub");
		loader.Add("quest/area_cursor/secret");
	}

	/// <summary>
	/// Queues only the normal cursor bundle, for use with CreateSurpriseCursorResource.
	/// </summary>
	static public void AddSurpriseAssets(AssetBundleLoader loader) {
		loader.Add("quest/area_cursor/area");
	}

	/// <summary>
	/// The assets are added in TYPE order (NORMAL, SUB, SECRET), so a list index equals the enum
	/// value that Get casts to int. Reordering these blocks would give areas the wrong cursor.
	/// </summary>
	static public AreaCursorResource CreateCursorResource(AssetBundleLoader loader) {
		AreaCursorResource resource = new AreaCursorResource();
		SpineUtility.SpineAssetDirect assetDirect;
		SpineUtility.SpineAsset spineAsset;

		assetDirect = new SpineUtility.SpineAssetDirect("quest/area_cursor/area", "motion");
		spineAsset = SpineUtility.Load(assetDirect, loader);
		resource.cursorAssets.Add(spineAsset);

		assetDirect = new SpineUtility.SpineAssetDirect("quest/area_cursor/sub", "motion");
		spineAsset = SpineUtility.Load(assetDirect, loader);
		resource.cursorAssets.Add(spineAsset);

		assetDirect = new SpineUtility.SpineAssetDirect("quest/area_cursor/secret", "motion");
		spineAsset = SpineUtility.Load(assetDirect, loader);
		resource.cursorAssets.Add(spineAsset);

		return resource;
	}

	/// <summary>
	/// Returns the single-asset subclass, whose Get ignores the type, so every area gets the normal
	/// cursor.
	/// </summary>
	static public AreaCursorResource CreateSurpriseCursorResource(AssetBundleLoader loader) {
		AreaCursorResourceSingle resource = new AreaCursorResourceSingle();
		SpineUtility.SpineAssetDirect assetDirect;
		SpineUtility.SpineAsset spineAsset;

		assetDirect = new SpineUtility.SpineAssetDirect("quest/area_cursor/area", "motion");
		spineAsset = SpineUtility.Load(assetDirect, loader);

		resource.cursorAsset = spineAsset;

		return resource;
	}

	/// <summary>
	/// Init with specified area.
	/// </summary>
	/// <param name="area">Area.</param>
	public void Init(QuestData.Area area, UIAtlas atlas, AreaCursorResource resource) {
		UISpriteData sprite;
		UIRect rect;

		data = area;
		// area.type is cast straight to TYPE. A value outside 0 to 2 shows no background, and with
		// the list-based resource Get indexes past the three entries.
		AreaCursorResource.TYPE type = (AreaCursorResource.TYPE)area.type;
		_spineCursor.Create(resource.Get(type), string.Empty, null);
		_spineCursor.SetAnimation("quest_cursor_area", true);

		_name.text = area.name;
		// Normal areas use a 28-point name and sub or secret areas use 21.
		_name.fontSize = (type == AreaCursorResource.TYPE.NORMAL) ? 28 : 21;
		_bgNormal.SetActive(type == AreaCursorResource.TYPE.NORMAL);
		_bgSub.SetActive(type == AreaCursorResource.TYPE.SUB);
		_bgSecret.SetActive(type == AreaCursorResource.TYPE.SECRET);

		// With no campaign text, the badge group shows only while the area is uncleared, with the
		// "next" sprite on normal areas and the "new" sprite on the others. With campaign text,
		// the group always shows and only the event label is visible.
		if (string.IsNullOrEmpty(data.campaignText)) {
			_newMarkGroup.SetActive(!data.isclear);
			_nextMarkSprite.SetActive(type == AreaCursorResource.TYPE.NORMAL);
			_newMarkSprite.SetActive(!(type == AreaCursorResource.TYPE.NORMAL));
			_eventMarkLabel.gameObject.SetActive(false);
		}
		else {
			_newMarkGroup.SetActive(true);
			_nextMarkSprite.SetActive(false);
			_newMarkSprite.SetActive(false);
			_eventMarkLabel.gameObject.SetActive(true);
			_eventMarkLabel.text = data.campaignText;
		}

		// With a null atlas the route sprite keeps its existing settings. If the route name has no
		// sprite in the atlas, the route object is hidden; otherwise it is sized to that sprite's
		// pixel size and moved to the area's offset.
		if (atlas != null) {
			_routeSprite.atlas = atlas;
			_routeSprite.spriteName = area.routename;
			sprite = _routeSprite.GetAtlasSprite();
			if (sprite != null) {
				rect = _routeSprite.GetComponent<UIRect>();
				rect.SetRect(0, 0, sprite.width, sprite.height);
				_routeSprite.transform.localPosition = area.routeoffset;
			}
			else {
				_routeSprite.gameObject.SetActive(false);
			}
		}

		// Counts stamps across every quest in the area. For example, quests with 3 and 2 stamps, 4
		// of them clear, give cleared=4 and whole=5.
		int whole = 0;
		int cleared = 0;
		foreach (QuestData.Quest quest in area.quests) {
			foreach (QuestData.Stamp stamp in quest.stamp) {
				whole++;
				if (stamp.clear) cleared++;
			}
		}
		_stampStatus.text = Localization.Format("QST_STAMP_NUM_FORMAT", new object[] { cleared, whole });

		Color col;
		// The text gradient turns yellow only when every stamp is clear. An area with no stamps
		// also counts as complete, because 0 equals 0.
		if (ColorUtility.TryParseHtmlString((cleared == whole) ? "#FFCC00" : "#FFFFFF", out col)) {
			_stampStatus.gradientBottom = col;
		}
		// The table lays out its children again after the stamp label's text has changed.
		_stampGroup.Reposition();
	}

	/// <summary>
	/// The one-shot tap animation plays first and the looping idle is queued behind it. onClick
	/// receives the area stored by Init.
	/// </summary>
	public void OnPressMark() {
		_spineCursor.SetAnimation("quest_cursor_area_tap", false);
		_spineCursor.AddAnimation("quest_cursor_area", true);
		if (onClick != null) onClick(data);
	}

	private string CenterMarkSpriteName() {
		string resourceName = string.Empty;
		if (data.type == 0) {
			resourceName = data.isclear ? "common_icon_point64_yellow" : "common_icon_point64_pink";
		}
		else {
			resourceName = data.isclear ? "common_icon_point54_yellow" : "common_icon_point54_pink";
		}
		return resourceName;
	}

	/// <summary>
	/// Maps an area type to a cursor asset by list position, so cursorAssets must hold one entry
	/// per TYPE value, in enum order.
	/// </summary>
	public class AreaCursorResource {
		public enum TYPE { NORMAL = 0, SUB = 1, SECRET = 2 }
		public List<SpineUtility.SpineAsset> cursorAssets = new List<SpineUtility.SpineAsset>();

		public virtual SpineUtility.SpineAsset Get(TYPE type) {
			return cursorAssets[(int)type];
		}
	}

	public class AreaCursorResourceSingle : AreaCursorResource {
		public SpineUtility.SpineAsset cursorAsset;

		/// <summary>
		/// Returns the same asset for every type.
		/// </summary>
		public override SpineUtility.SpineAsset Get(TYPE type) {
			return cursorAsset;
		}
	}

	public delegate void OnClickCallback(QuestData.Area area);
}
