/*
 * Builds and scrolls the area map. AddAssets queues the map, background and mark assets; after
 * loading, Init sets the textures, works out the scroll limits, creates one mark per area and
 * randomly drifting clouds, and moves to the newest area. Dragging moves the map within the
 * limits. Drag end sets a glide target that Update moves toward, also clamped. Mark taps pass to
 * the owner through onClickArea.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class QuestAreaMap : MonoBehaviour
{

	//マップ画像
	public UITexture _map;

	//表示範囲
	public Vector2 viewSize;

	//マップサイズ
	public Vector2	mapSize;

	// スクロールの限界値
	Vector2 limit;

	//エリアのルート
	public GameObject markParent;

	//エリアマークのプレハブ
	public GameObject markPrefab;

	//雲のルート
	public GameObject cloudParent;

	//雲のプレハブ
	public GameObject cloudPrefab;

	public int cloudNum = 15;

	//雲の配置範囲
	private Vector2 cloudArea;

	/// <summary>
	/// エリアをタップした時のコールバック関数
	/// </summary>
	public delegate void OnClickAreaCallback( QuestData.Area area );

	/// <summary>
	/// エリアをクリックされた時のアクション
	/// </summary>
	public OnClickAreaCallback onClickArea;

	// アセット名
	string assetName;

	/// <summary>慣性ドラッグの移動先</summary>
	private Vector3 lastPos = Vector3.zero;

	// 慣性ドラッグの移動距離
	public int mapDragEndDistance;

	// 慣性ドラッグのスピード
	public int mapDragEndSpeed;

	public UISprite backSprite;

	// マップ背景
	private UIAtlas mapAtlas;

	private List<QuestAreaMark> areaMarks = new List<QuestAreaMark>();

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake () {
		// viewSize is overwritten from the UI root's scaled size before Init uses it for the
		// limits, so the inspector value is replaced.
		UIRoot root = GetComponentInParent<UIRoot>();
		viewSize.x = UIScaler.GetWidth( root );
		viewSize.y = UIScaler.GetHeight( root );
	}

	public void AddAssets( AssetBundleLoader loader, int mapId, QuestData.Chapter chapter ) {
		// assetName is kept so that Init loads from the same bundle; Init uses mapId only for the
		// route atlas file name.
		assetName = "quest/area/area_map_" + mapId.ToString();
		loader.Add( assetName );

		// 背景
		loader.Add( "quest/map_atlas" );

		// エリアに設置するマークアセット
		if( chapter.isSurprise ){
			// Surprise chapters use a separate mark asset set, and Init must create the matching
			// cursor resource.
			QuestAreaMark.AddSurpriseAssets( loader );
		} else {
			QuestAreaMark.AddAssets( loader );
		}
	}

	public void Init( AssetBundleLoader loader, int mapId, QuestData.Chapter chapter ) {

		// マップ背景の設定
		var tex = loader.LoadObject( assetName, "map.png" ) as Texture2D;
		_map.mainTexture = tex;

		var atlasPref = loader.LoadObject( "quest/map_atlas", "MapAtlas" ) as GameObject;
		// If the atlas prefab is missing, mapAtlas keeps its earlier value, and both the
		// background and the clouds use it.
		if( atlasPref != null ){
			mapAtlas = atlasPref.GetComponent<UIAtlas>();
		}

		backSprite.atlas = mapAtlas;
		backSprite.spriteName = "map_BG";

		// スクロールの限界値設定
		limit.x = mapSize.x / 2 - viewSize.x / 2;
		if ( limit.x < 0 ) {
			limit.x = 0;
		}

		limit.y = mapSize.y / 2 - viewSize.y / 2;
		if ( limit.y < 0 ) {
			limit.y = 0;
		}

		var atlas = GetRouteAtlas( loader, assetName, mapId );

		// エリアマーカーを配置
		NGUITools.DestroyChildren( markParent.transform );
		// Destroyed children stay until the frame ends, so they are also detached right away.
		markParent.transform.DetachChildren();
		areaMarks.Clear();

		QuestAreaMark.AreaCursorResource cursorResource;
		if( chapter.isSurprise ){
			cursorResource = QuestAreaMark.CreateSurpriseCursorResource( loader );
		} else {
			cursorResource = QuestAreaMark.CreateCursorResource( loader );
		}

		// Marks are kept in area order, so GetAreaMark(0) returns the first area's mark.
		foreach ( QuestData.Area area in chapter.areas ) {
			var mark = CreateAreaMark( area, atlas, cursorResource );
			areaMarks.Add( mark );
		}
		
		// 雲の配置
		cloudArea = new Vector2( mapSize.x + 20f, mapSize.y );
		// Sprite indices repeat every 12. For example, 15 clouds use indices 0–11 and then 0–2.
		for ( int i = 0; i < cloudNum; i++ ){
			int num = i % 12;
			CreateCloud( num );
		}

		// 最新エリアに移動
		if( chapter.newest != null ){
			// The map moves opposite to the newest area's position so that the area lands at the
			// view center, clamped by Reposition.
			var nx = chapter.newest.pos.x * -1;
			var ny = chapter.newest.pos.y * -1;
			var newLocalPos = new Vector3( nx, ny, 0 );
			Reposition( ref newLocalPos );
			this.transform.localPosition = newLocalPos;
		}
	}

	private UIAtlas GetRouteAtlas( AssetBundleLoader loader, string assetName, int mapId ) {
		string fileName = string.Format( "AreaRoute{0}.prefab", mapId );
		GameObject pref = loader.LoadObject( assetName, fileName ) as GameObject;
		if( pref == null ){
			return null;
		}

		return pref.GetComponent<UIAtlas>();
	}

	/// <summary>
	/// ドラッグで移動する座標が可動範囲内か計算し、
	/// 可動範囲外の場合は可動範囲内の位置を算出する
	/// </summary>
	private bool Reposition( ref Vector3 pos ){
		bool ret = false;
		// Each axis is clamped to ±limit and keeps its sign. For example, with limit.x 432, pos.x
		// -500 becomes -432. The return value tells whether any axis was clamped.
		if( limit.x < Math.Abs(pos.x) ){
			pos.x = limit.x * Math.Sign( pos.x );
			ret = true;
		}
		if( limit.y < Math.Abs(pos.y) ){
			pos.y = limit.y * Math.Sign( pos.y );
			ret = true;
		}

		return ret;
	}

	public void OnDrag( QuestDragArea dragarea ){
		// 慣性ドラッグは止めとく
		lastPos = Vector3.zero;
		// 位置更新
		var delta = dragarea.delta;
		Vector3 pos = transform.localPosition;
		pos.x = pos.x + delta.x;
		pos.y = pos.y + delta.y;

		Reposition( ref pos );

		this.transform.localPosition = pos;
	}

	public void OnDragEnd( QuestDragArea dragarea ){
		// A multi-touch drag ends with no glide.
		if( 2 <= dragarea.touchCount ){
			return;
		}

		// A glide starts only when the end delta differs from the last delta. Its target is the
		// position plus endDelta × mapDragEndDistance.
		var diff = dragarea.endDelta - dragarea.delta;
		if( diff != Vector2.zero ){
			// 座標設定
			lastPos.x = transform.localPosition.x + ( dragarea.endDelta.x * mapDragEndDistance );
			lastPos.y = transform.localPosition.y + ( dragarea.endDelta.y * mapDragEndDistance );
		}
	}

	public void Update(){
		// Vector3.zero means no glide is pending; OnDrag sets it to stop a glide.
		if( lastPos != Vector3.zero ){
			var nextpos = Vector3.MoveTowards(transform.localPosition, lastPos, Time.deltaTime * mapDragEndSpeed);
			Reposition( ref nextpos );
			this.transform.localPosition = nextpos;

			if( this.transform.localPosition == lastPos ){
				lastPos = Vector3.zero;
			}
		}
	}

	/// <summary>
	/// マークをクリックした時に
	/// エリア詳細ポップアップを開く
	/// </summary>
	public void OnClickArea( QuestData.Area area ) {
		if( onClickArea != null ){
			onClickArea.Invoke( area );
		}
	}

	/// <summary>
	/// エリアマークを返す
	/// </summary>
	public QuestAreaMark GetAreaMark( int index ) {
		QuestAreaMark mark = null;
		// An index out of range returns null, and tutorial step 2 skips itself on null.
		if( 0 <= index && index < areaMarks.Count ){
			mark = areaMarks[ index ];
		}

		return mark;
	}


/***********************************************************
** 直書き
************************************************************/
	QuestAreaMark CreateAreaMark( QuestData.Area area, UIAtlas atlas, QuestAreaMark.AreaCursorResource resource ){
		// マークを生成して突っ込む
		GameObject go = Instantiate( markPrefab ) as GameObject;
		go.transform.parent = markParent.transform;
		go.transform.localScale = Vector3.one;
		// The mark is placed at the area's position in map-local space, with its scale reset after
		// parenting.
		go.transform.localPosition = new Vector3( area.pos.x, area.pos.y );
		go.SetActive( true );

		var mark = go.GetComponent<QuestAreaMark>();
		mark.Init( area, atlas, resource );
		// Mark taps go through OnClickArea to the onClickArea delegate.
		mark.onClick = OnClickArea;

		return mark;
	}

	/// <summary>
	/// 雲を作る
	/// </summary>
	/// <param name="idx">雲番号</param>
	void CreateCloud(int idx)
	{
		var obj = Instantiate(cloudPrefab) as GameObject;
		obj.transform.parent = cloudParent.transform;

		// Each cloud gets one random uniform scale between 0.5 and 1.5.
		var x = UnityEngine.Random.Range(0.5f, 1.5f);
		obj.transform.localScale = new Vector3(x, x, 1);

		var c = obj.GetComponent<QuestCloud>();

		// Start x spans the map width and y spans cloudArea's height; the area passed to the cloud
		// is 20 wider than the map.
		var width = mapSize.x / 2;
		var height = cloudArea.y / 2;

		var posX = UnityEngine.Random.Range(width * -1, width);
		var posY = UnityEngine.Random.Range(height * -1, height);
		var cloudPos = new Vector2(posX, posY);

		// Horizontal speed is 0.1–0.3 with a random direction; there is no vertical drift.
		posX = UnityEngine.Random.Range(0.1f, 0.3f);
		if (UnityEngine.Random.Range(0f, 1f) > 0.5f)
		{
			posX *= -1;
		}
		var velocity = new Vector2(posX, 0);

		//アトラスから雲を設定
		c.SetSprite(mapAtlas, "kumo_" + idx);
		c.Init(cloudPos, velocity, cloudArea, true);
	}
}
