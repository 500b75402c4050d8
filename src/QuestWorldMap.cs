/*
 * Displays a pannable, pinch-zoomable world map with chapter marks and drifting clouds. Init loads
 * the map texture and atlas, creates the marks, sets the start scale and centres the chosen
 * chapter. Drag, drag-end glide, pinch and tap handlers then move or scale this transform. Every
 * new position is clamped by Reposition against the limit that ResizeLimit recomputes whenever the
 * scale changes. MoveTo tweens to a chapter at full zoom and counts its running tweens so
 * OnEndMove reports arrival once, while chapter marks are resized from a 0-to-1 zoom rate.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class QuestWorldMap : MonoBehaviour
{
	public UITexture _map;

	public QuestDragArea	dragArea;
	public Vector2			viewSize;
	public Vector2			mapSize;

	public float			scaleMin = 1.0f;
	public float			scaleMax = 2.5f;
	public float			scaleFactor = 0.1f;

	private bool			pinch = false;
	/// <summary>
	/// Largest allowed absolute local offset per axis; ResizeLimit recomputes it and Reposition
	/// enforces it.
	/// </summary>
	public Vector2			limit;

	public GameObject cloudParent;
	public GameObject cloudPrefab;
	public int cloudNum = 20;
	private Vector2 cloudArea;

	public GameObject chapterMarkParent;
	public GameObject chapterMarkPrefab;
	private List<QuestChapterMark> chapterMarks = new List<QuestChapterMark>();
	private bool markAnimation = false;

	// コールバック
	public delegate void MapCallback(Vector3 vector);
	public MapCallback onChangeScale;
	public MapCallback onChangePosition;

	public delegate void MapChapterCallback(QuestData.ChapterSummary data);
	public MapChapterCallback onClickChapter;
	public MapChapterCallback onMoveEnd;

	public delegate void SimpleCallback();

	private QuestData.WorldData worldData;
	/// <summary>
	/// Target of the glide after a drag ends; Vector3.zero means no glide, and a tap or new drag
	/// resets it to stop gliding.
	/// </summary>
	private Vector3 lastPos = Vector3.zero;
	private QuestData.ChapterSummary moveToChapter = null;
	/// <summary>
	/// Number of MoveTo tweens still running (0 to 2); LateUpdate resizes marks while it is
	/// non-zero.
	/// </summary>
	private int moveTweenCount = 0;

	public int mapDragEndDistance;
	public int mapDragEndSpeed;

	public bool		disableTouch;		// タッチ処理を無効化したいとき true にするとボタンを押してもリアクションしなくなる
	public bool		activateTap;		// タッチ処理が無効化されているときでもリアクションしたいときに true にする

	/// <summary>
	/// Added to y when centring a chapter; Init sets it to 0 for a zoomed-out start, which also
	/// affects every later MoveTo.
	/// </summary>
	private int		heightCorrection = 130; // マップ中心はバナーもふくむので調整


	public UISprite backSprite;
	private UIAtlas worldAtlas;

	private void Awake()
	{

	// View size comes from the UI root's scaled width and height and feeds tap filtering and
	// movement limits.
	UIRoot root = this.GetComponentInParent<UIRoot>();
	viewSize.x = (float) UIScaler.GetWidth(root);
	viewSize.y = (float) UIScaler.GetHeight(root);
	}

	void OnEnable()
	{
		EasyTouch.On_SimpleTap += OnSimpleTap;
		EasyTouch.On_Pinch += OnPinch;
		EasyTouch.On_TouchDown2Fingers += OnPinchStart;
		EasyTouch.On_TouchUp2Fingers += OnPinchEnd;
	}

	void OnDisable()
	{
		EasyTouch.On_SimpleTap -= OnSimpleTap;
		EasyTouch.On_Pinch -= OnPinch;
		EasyTouch.On_TouchDown2Fingers -= OnPinchStart;
		EasyTouch.On_TouchUp2Fingers -= OnPinchEnd;
	}

	public void Init(AssetBundleLoader loader, QuestData.WorldData data, int chapterId, bool zoomOut = false)
	{
		worldData = data;


		// 王国地図
		Texture2D map = loader.LoadObject(worldData.textureAssetName, "map.png") as Texture2D;
		_map.mainTexture = map;
		_map.width = worldData.mapWidth;
		_map.height = worldData.mapHeight;
		_map.transform.localScale = new Vector3(worldData.mapScale, worldData.mapScale, 1.0f);

		GameObject Atlas = loader.LoadObject ("quest/map_atlas", "MapAtlas") as GameObject;
		if (Atlas != null) {
			worldAtlas = Atlas.GetComponent<UIAtlas> ();
		}
		backSprite.atlas = worldAtlas;
		backSprite.spriteName = "map_BG";

		SpineUtility.SpineAsset sa = SpineUtility.Load (new SpineUtility.SpineAssetDirect ("quest/chapter_cursor_1", "motion"), loader);

		// 章のバナー
		QuestData.ChapterSummary selectedChapter = null;
		foreach( QuestData.ChapterSummary chapter in worldData.chapters )
		{
			if( chapter.id == chapterId )
			{
				selectedChapter = chapter;
			}
			// Every chapter gets a mark, not only the selected one; if several match chapterId,
			// the last match is selected.
			CreateChapterMark(chapter, zoomOut, sa );
		}


		// 初期スケールをセット
		if (zoomOut)
		{
			transform.localScale = new Vector3(scaleMin, scaleMin, 1.0f);

		}
		else
		{
			transform.localScale = new Vector3(scaleMax, scaleMax, 1.0f);
		}
		// Limits must match the start scale before any position is clamped.
		ResizeLimit(transform.localScale.x);

		markAnimation = true;	// 章マークのアニメーションを有効化

		// クラウドを生成
		cloudArea = new Vector2(this.mapSize.x + 20, this.mapSize.y);
		for( int i = 0; i < cloudNum; i++ )
		{			
			// Sprite index cycles 0 to 11, so with 20 clouds sprites 0 to 7 appear twice.
			int cloudIndex = i % 12;
			CreateCloud(cloudIndex);
		}





		// 初期位置をセット ▼すべてのリアルタイム生成が終わったらできる処理

		if(selectedChapter == null)
		{
			// Falls back to the first chapter when no chapter matched chapterId.
			selectedChapter = data.chapters[0];
		}

		if (zoomOut)
		{
			transform.localPosition = Vector3.zero;
			heightCorrection = 0;
		}
		else
		{
			// Centres the chapter at full zoom by negating its map position times scaleMax: a
			// chapter at (100, -50) with scaleMax 2.5 and heightCorrection 130 gives (-250, 255).
			float x = selectedChapter.pos.x*scaleMax*-1.0f;
			float y = selectedChapter.pos.y*scaleMax*-1.0f + heightCorrection;
			transform.localPosition = new Vector3(x, y, 0.0f);
		}
	}

	/// <summary>
	/// Tweens the map to centre the given chapter at scaleMax, using the same formula as Init. The
	/// callback goes on the scale tween when the zoom changes and otherwise on the position tween,
	/// so it is added once; if neither tween is needed, it is called directly.
	/// </summary>
	public void MoveTo(QuestData.ChapterSummary data, float duration = 0.3f, UITweener.Method method = UITweener.Method.Linear, EventDelegate.Callback callback = null)
	{
		moveToChapter = data;
		moveTweenCount = 0;

		// 指定した章に移動する
		float x = (float)data.pos.x*scaleMax*-1.0f;
		float y = (float)data.pos.y*scaleMax*-1.0f + heightCorrection;
		Vector3 nowPos = transform.localPosition;
		Vector3 movePos = new Vector3(x, y, 0.0f);
		if(nowPos != movePos)
		{
			TweenPosition tp = gameObject.GetComponent<TweenPosition>() as TweenPosition;
			tp.from = nowPos;
			tp.to = movePos;
			tp.duration = duration;
			tp.method = method;
			// Only when no scale tween will follow, so the callback is not registered twice.
			if(transform.localScale.x == scaleMax && callback != null)
				EventDelegate.Add(tp.onFinished, callback, true);
			tp.ResetToBeginning();
			tp.PlayForward();
			moveTweenCount++;
		}

		// スケールをセット
		if(transform.localScale.x != scaleMax)
		{
			TweenScale ts = GetComponent<TweenScale>();
			ts.from = transform.localScale;
			ts.to = new Vector3(scaleMax, scaleMax, 1.0f);
			ts.duration = duration;
			ts.method = method;
			if(callback != null)
				EventDelegate.Add(ts.onFinished, callback, true);
			ts.ResetToBeginning();
			ts.PlayForward();
			// Limits jump to the final scale at once, because the tween itself does not update
			// them.
			ResizeLimit(scaleMax);
			moveTweenCount++;
		}

		// Nothing to animate: OnEndMove clamps its count from -1 back to 0 and fires onMoveEnd
		// immediately.
		if(moveTweenCount == 0)
		{
			OnEndMove();
			if(callback != null)
				callback();
		}
	}

	private void  LateUpdate()
	{
		// Keeps mark sizes in step with the scale tween every frame.
		if(moveTweenCount != 0)
		{
			ResizeChapterMark(this.transform.localScale.x);
		}
	}

	/// <summary>
	/// Counts down finished MoveTo tweens. Only after the last one are the marks set to full-zoom
	/// size and onMoveEnd given the target chapter, which is then cleared.
	/// </summary>
	public void OnEndMove()
	{ 
		moveTweenCount--;
		if(moveTweenCount < 0)
			moveTweenCount = 0;

		if(0 == moveTweenCount)
		{
			ResizeChapterMark( scaleMax );
			if(null != onMoveEnd)
				onMoveEnd(moveToChapter);
			moveToChapter = null;
		}
	}

	private void OnSimpleTap(Gesture gesture)
	{
		// タッチ禁止
		if (!activateTap && disableTouch)
		{
			return;
		}

		// Any accepted tap stops a drag-end glide.
		lastPos = Vector3.zero;

		Vector2 worldPos = (Vector2)UICamera.currentCamera.ScreenToWorldPoint(gesture.position);

		Vector2 localPos;
		localPos = dragArea.gameObject.transform.InverseTransformPoint(worldPos);

		float newPosX;
		newPosX = Math.Abs (localPos.x);

		// Ignores taps more than half the view width left or right of the drag area's origin; the
		// vertical position is not checked.
		if(newPosX > viewSize.x/2 )
		{
			return;
		}

		// Hit test uses 2D colliders at the tap point; only a collider carrying a QuestChapterMark
		// raises onClickChapter.
		Collider2D col = Physics2D.OverlapPoint (worldPos);
		if (col != null)
		{

				QuestChapterMark mark; 
				mark = col.transform.gameObject.GetComponent<QuestChapterMark> ();
				if (mark != null) {

					onClickChapter(mark.data);
				}
		}
		return;
	}

	private void OnPinch(Gesture gesture)
	{
		// タッチ禁止
		if (disableTouch)
		{
			return;
		}
		float scaleFrom = transform.localScale.x; // 処理前のスケール
		// Scale changes by deltaPinch times scaleFactor times frame time, clamped to the min and
		// max: deltaPinch 300, factor 0.1 at 1/60 s adds 0.5.
		float scale = transform.localScale.x + gesture.deltaPinch * scaleFactor * Time.deltaTime;
		if(scale < scaleMin)
		{
			scale = scaleMin;
		}
		else if(scaleMax < scale)
		{
			scale = scaleMax;
		}
		transform.localScale = new Vector3(scale, scale, 1.0f);
		ResizeLimit(transform.localScale.x);


		Vector2 worldPos = UICamera.currentCamera.ScreenToWorldPoint(gesture.position);
		Vector2 localPos = (Vector2) this.transform.InverseTransformPoint(worldPos);
		Vector3 pPos = new Vector3(localPos.x, localPos.y, 0.0f ); // ぴんち中心座標
		// Offsets the pinch point's shift under the new scale: local x 100 going from scale 1.0 to
		// 1.2 gives moveX 20, so pos.x drops by 20 before clamping.
		float moveX = pPos.x * scale - pPos.x * scaleFrom;
		float moveY = pPos.y * scale - pPos.y * scaleFrom;

		Vector3 pos = transform.localPosition;
		pos.x -=  moveX;
		pos.y -=  moveY;
		Reposition(ref pos);
		transform.localPosition = pos;

		ResizeChapterMark(scale);

		if(onChangeScale != null)
			onChangeScale(transform.localScale);
	}

	/// <summary>
	/// While two fingers are down, OnDrag stops panning.
	/// </summary>
	private void OnPinchStart(Gesture gesture)
	{
		if(pinch == false)
		{
			pinch = true;
		}


	}

	private void OnPinchEnd(Gesture gesture){
	
		 pinch = false;
	
	}


	// 位置移動に制限をかける
	private bool Reposition(ref Vector3 pos)
	{
		// Clamps each axis of pos to plus or minus limit in place, keeping its sign, and returns
		// true if either axis was clamped: x 500 with limit 320 becomes 320.
		bool limit = false;

		// X
		if(this.limit.x < Math.Abs(pos.x))
		{
			pos.x = this.limit.x * Math.Sign(pos.x);
			limit = true;
		}
		
		// Y
		if(this.limit.y < Math.Abs(pos.y))
		{
			pos.y = this.limit.y * Math.Sign(pos.y);
			limit = true;
		}

		return limit;
	}

	// スケールに応じて移動リミット値を修正
	private void ResizeLimit(float scale)
	{
		// X
		limit.x = mapSize.x * scale / 2.0f - viewSize.x / 2.0f;
		// Limit is half the scaled map minus half the view, floored at 0: a map 1280 wide at scale
		// 1 in a 640 view gives 320, and a map narrower than the view cannot move.
		if(limit.x < 0.0f)
			limit.x = 0.0f;
		
		// Y
		limit.y = mapSize.y * scale / 2.0f - viewSize.y / 2.0f;
		if(limit.y < 0.0f)
			limit.y = 0.0f;
	}




	/// <summary>
	/// Pans by the drag area's delta unless pinching, stopping any glide and clamping to limits.
	/// </summary>
	public void OnDrag(QuestDragArea dragarea)
	{
		lastPos = Vector3.zero;

		Vector2 dragArea_delta = dragarea.delta;

		if(!pinch){

					Vector3 pos = transform.localPosition;
					pos.x += dragArea_delta.x ;
					pos.y +=  dragArea_delta.y ;
					Reposition(ref pos);
					transform.localPosition = pos;


			if (onChangePosition != null)
						onChangePosition (transform.localPosition);

		}


		
	}

	/// <summary>
	/// Starts a glide only for single-touch drags whose end delta differs from the last delta; the
	/// target is the current position plus endDelta times mapDragEndDistance, so endDelta (4, 0)
	/// with distance 30 aims 120 units right.
	/// </summary>
	public void OnDragEnd(QuestDragArea dragarea)
	{
		if(dragarea.touchCount >= 2)
		{
			return;
		}
		Vector2 end_delta = dragarea.endDelta - dragarea.delta;

		if (Vector2.zero != end_delta) {

			lastPos.x = transform.localPosition.x + dragarea.endDelta.x * mapDragEndDistance;
			lastPos.y = transform.localPosition.y + dragarea.endDelta.y * mapDragEndDistance;
		}
	}

	public void Update()
	{
		// Glides toward lastPos at mapDragEndSpeed units per second, clamped to limits, and clears
		// the target on arrival.
		if(lastPos != Vector3.zero)
		{
			Vector3 vec = Vector3.MoveTowards(transform.localPosition, lastPos, Time.deltaTime * mapDragEndSpeed);
			Reposition(ref vec);
			transform.localPosition = vec;

			if (onChangePosition != null)
				onChangePosition (transform.localPosition);
			
			if (transform.localPosition == lastPos)
				lastPos = Vector3.zero;
		}
	}
		
	private void CreateChapterMark( QuestData.ChapterSummary data, bool zoomOut, SpineUtility.SpineAsset spineAsset)
	{
		GameObject obj = GameObject.Instantiate(chapterMarkPrefab);
		obj.transform.parent = chapterMarkParent.transform;
		// Marks are children of chapterMarkParent, placed at the chapter's map coordinates at
		// scale 0.4.
		obj.transform.localScale = new Vector3(0.4f, 0.4f, 1.0f);
		obj.transform.localPosition = new Vector3(data.pos.x, data.pos.y, 0.0f); // 章場所

		QuestChapterMark mark = obj.GetComponent<QuestChapterMark>();
		mark.data = data;
		chapterMarks.Add(mark);

		obj.SetActive(true);

		mark.Init(spineAsset,zoomOut);

	}

	private void ResizeChapterMark(float scale)
	{
		// Maps scale linearly to 0..1 between scaleMin and scaleMax: 1.75 with 1.0 and 2.5 gives
		// 0.5.
		float rate = (scale- scaleMin) / (scaleMax - scaleMin);
		foreach(QuestChapterMark mark in chapterMarks)
		{
			mark.OnChangeScale( rate );
		}
	}

	private void SetChapterMarkAnimation(bool on)
	{
		// Touches the marks only when the state actually changes.
		if(markAnimation != on)
		{
			foreach(QuestChapterMark mark in chapterMarks)
			{
				mark.SetAnimation(on);
			}
			markAnimation = on;
		}
	}

	/// <summary>
	/// Plays the click animation of the mark whose chapter id matches; if none matches, onFinished
	/// runs at once.
	/// </summary>
	public void PlayChapterMarkAnimation(QuestData.ChapterSummary data, QuestChapterMark.OnFinishedCallback onFinished)
	{

		QuestChapterMark targetChapter = null;
		foreach(QuestChapterMark mark in chapterMarks)
		{
			if(mark.data.id == data.id)
			{
				targetChapter = mark;
				break;
			}
		}

		if(targetChapter == null)
		{
			// 章が見つからない場合
			onFinished();
		}
		else
		{
			// 見つかった
			targetChapter.OnClick(onFinished);
		}

	}

	private void CreateCloud(int idx)
	{
		GameObject obj = GameObject.Instantiate(cloudPrefab);
		obj.transform.parent = cloudParent.transform;
		// Each cloud gets a random scale of 0.5 to 1.5, a start point within half the map width
		// and half the cloud area height of the centre, and a horizontal drift of 0.05 to 0.1 in a
		// random direction.
		float scalernd = UnityEngine.Random.Range(0.5f, 1.5f);
		obj.transform.localScale = new Vector3( scalernd, scalernd, 1.0f);

		QuestCloud cloud = obj.GetComponent<QuestCloud>();

		float xlimit = (float)mapSize.x/2.0f;
		float ylimit = (float)cloudArea.y/2.0f;

		float x = UnityEngine.Random.Range(xlimit*-1.0f, xlimit);
		float y = UnityEngine.Random.Range(ylimit*-1.0f, ylimit);
		Vector2 pos = new Vector2(x, y);

		x = UnityEngine.Random.Range(0.05f, 0.1f);
		if(0.5f < UnityEngine.Random.Range(0.0f, 1.0f)) x*=-1.0f;

		Vector2 move = new Vector2(x, 0.0f);

		// Sprite name is kumo_ followed by the index passed from Init.
		cloud.SetSprite (worldAtlas, "kumo_" + idx);
		cloud.Init(pos, move, cloudArea);

	}
}
