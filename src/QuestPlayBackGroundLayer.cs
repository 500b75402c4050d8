/*
 * Scrolls one background layer with an NGUI TweenPosition that moves the base sprite left by one
 * sprite width per cycle. The number of completed cycles plus the sprite's x position give the
 * layer's distance travelled. Init places the sprite part-way through a cycle for a starting
 * offset. OnFinishedLoop restarts a full cycle and counts it. OnUpdate converts the position into
 * distance and shifts the decoration container to match. CreateLayerObject either places the
 * single static front sprite or adds a child sprite to that container at a fraction of the route.
 */
using UnityEngine;

public class QuestPlayBackGroundLayer : MonoBehaviour {

	/// <summary>
	/// インスペクタ設定
	/// </summary>
	int id;
	[SerializeField]
	UISprite layer;						// 背景ベース
	[SerializeField]
	UIWidget layerObject;				// 背景装飾オブジェクト用
	[SerializeField]
	UISprite staticObject;				// 背景前面装飾オブジェクト

	/// <summary>
	/// プログラム設定
	/// </summary>
	int loopCount;
	float baseWidth;
	float currentPosition;
	float duration;
	float layerRate = 1f;

	// 現在位置
	public float CurrentPosition { get { return this.currentPosition; } }

	public void Init(int id, UIAtlas atlas, float basedist, float rate, float offset, QuestPlayBackGround.LayerOffset lof)
	{
		this.id = id;
		this.layerRate = rate;

		// 背景とオブジェクトのテクスチャ切り替え
		layer.atlas = atlas;
		layer.spriteName = id.ToString();


		float ofy = 0;
		float scale = 1;

		if(lof != null){
			ofy = lof.y;
			scale = lof.scale;

		}

		// 新分割ファイルを使用している前提
		Vector3 pos = layer.gameObject.transform.localPosition;

		var sprite = layer.GetAtlasSprite();
		if( sprite == null ){
			return;
		}
		UIRect uiRect = layer.GetComponent<UIRect>();
		// The widget spans two sprite widths, while one scroll cycle (baseWidth) moves only one
		// width.
		uiRect.SetRect(0f, 0f, sprite.width*2, sprite.height);
		pos.y = ofy;

		layer.gameObject.transform.localPosition = pos;

		if(scale != 1){
			Vector3 scp = layer.gameObject.transform.localScale;
			scp.x = scale;
			scp.y = scale;
			layer.gameObject.transform.localScale = scp;
		}

		// 自然に繋がる為ＸだけずらしたＸ
		Vector3 Zantei = layer.gameObject.transform.localPosition;

		// スクロール設定
		TweenPosition tp = layer.gameObject.GetComponent<TweenPosition>() as TweenPosition;

		// 新分割ファイルを使用している前提
		this.baseWidth = sprite.width * scale;

		// The tween ends one scaled sprite width to the left of where the layer sits now.
		tp.to = new Vector3( Zantei.x - this.baseWidth, Zantei.y, 0 );

		// Fromのx座標を求める
		float diffx = Mathf.Abs(tp.to.x)-Mathf.Abs(tp.from.x);
		// This equals diffx / (basedist * rate). For example, diffx 800, basedist 1000 and rate 2
		// give 0.4. It is kept as the full-cycle duration that OnFinishedLoop uses.
		this.duration = basedist / (basedist * rate) * (diffx / basedist);

		offset *= rate;

		// ループ済みの回数
		this.loopCount = (int)(( offset ) / diffx);
		this.layer.gameObject.transform.localPosition = new Vector3( -320 - offset % diffx, this.layer.gameObject.transform.localPosition.y, this.layer.gameObject.transform.localPosition.z);
		tp.from.x = this.layer.gameObject.transform.localPosition.x;
		tp.from.y = this.layer.gameObject.transform.localPosition.y;

		// 継ぎ足した影響でFromのx座標が変わるから
		diffx = Mathf.Abs(tp.to.x)-Mathf.Abs(tp.from.x);

		tp.duration = basedist / (basedist * rate) * (diffx / basedist);

		this.OnUpdate();
	}

	public void OnStart()
	{
		layer.gameObject.GetComponent<TweenPosition>().PlayForward();
	}

	public void OnUpdate()
	{
		float x = layer.gameObject.transform.localPosition.x;
		// Continuing the example, 800 * 3 + (920 - 320) = 3000, which gives back the starting
		// offset.
		this.currentPosition = this.baseWidth * this.loopCount + (Mathf.Abs(x) - 320);

		if(layerObject != null){
			Vector3 cp = layerObject.gameObject.transform.localPosition;
			// Shifts the decoration container left by the distance travelled plus 320, so that
			// decorations scroll with the base sprite.
			cp.x = (this.currentPosition + 320) * -1;
			layerObject.gameObject.transform.localPosition = cp;
		}
	}

	public void OnSuspend()
	{
		// Disabling the tween freezes it at its current point, and OnResume continues from there.
		layer.gameObject.GetComponent<TweenPosition>().enabled = false;
	}

	public void OnResume()
	{
		layer.gameObject.GetComponent<TweenPosition>().enabled = true;
	}

	/// <summary>
	/// Starts the next full cycle from -320 with the full duration and counts one more finished
	/// cycle, so that OnUpdate's distance keeps growing.
	/// </summary>
	public void OnFinishedLoop()
	{
		TweenPosition tp = layer.gameObject.GetComponent<TweenPosition>() as TweenPosition;

		{
			tp.from.x = -320;
			tp.duration = this.duration;
			tp.ResetToBeginning();
			tp.PlayForward();
			this.loopCount++;
		}
	}

	public void CreateLayerObject(UIAtlas atlas, QuestData.LayerObject lo, float distance, QuestPlayBackGround.LayerOffset lof)
	{
		if(lo.type == QuestData.LayerObject.TYPE.STATIC)
		{
			if(staticObject == null)
				return;

			staticObject.atlas = atlas;
			staticObject.spriteName = lo.objname;

			var sprite = staticObject.GetAtlasSprite();
			if( sprite == null ){
				return;
			}

			UIRect uiRect = staticObject.GetComponent<UIRect>();
			uiRect.SetRect(0, 0, sprite.width, sprite.height);

			float offsetx = 0;
			float offsety = 0;
			float scale = 1;

			if(lof != null){
				offsetx = lof.x;
				offsety = lof.y;
				scale = lof.scale;
			}

			Vector3 pos = staticObject.gameObject.transform.localPosition;
			pos.x = offsetx;
			pos.y = offsety;
			pos.z = 0f;
			staticObject.gameObject.transform.localPosition = pos;

			if(scale != 1){
				Vector3 scp = staticObject.gameObject.transform.localScale;
				scp.x = scale;
				scp.y = scale;
				staticObject.gameObject.transform.localScale = scp;
			}

			staticObject.gameObject.SetActive(true);
		}else{
			if(layerObject == null)
				return;

			// Each call adds a new child sprite under the container. ResetPosition is what removes
			// these children.
			UISprite sprite = NGUITools.AddSprite(layerObject.gameObject, atlas, lo.objname);
			sprite.depth = layerObject.depth;

			var spdata = sprite.GetAtlasSprite();
			if( spdata == null ){
				return;
			}

			// With distance 6000, rate 1 and xpos 0.5 this gives 3320. When the layer reaches
			// 3000, the container sits at -3320, so the sprite is at local x 0. This relies on
			// layerRate having been set by Init first.
			float posx = distance * layerRate * lo.xpos + 320;
			float offsety = 0;
			float scale = 1;

			if(lof != null){
				posx += lof.x;
				offsety += lof.y;
				scale = lof.scale;
			}

			UIRect uiRect = sprite.GetComponent<UIRect>();
			uiRect.SetRect(0, 0, spdata.width, spdata.height);

			Vector3 pos = sprite.gameObject.transform.localPosition;
			pos.x = posx;
			pos.y = offsety;
			pos.z = 0f;
			sprite.gameObject.transform.localPosition = pos;

			if(scale != 1){
				Vector3 scp = sprite.gameObject.transform.localScale;
				scp.x = scale;
				scp.y = scale;
				sprite.gameObject.transform.localScale = scp;
			}
		}
	}

	public void ResetPosition()
	{
		// Sets the distance back to 0, moves the container back to -320 and removes all added
		// decorations.
		this.currentPosition = 0;
		this.loopCount = 0;
		if( this.layerObject != null && this.layerObject.transform != null ){
			Vector3 cp = this.layerObject.gameObject.transform.localPosition;
			cp.x = (currentPosition + 320) * -1;
			layerObject.gameObject.transform.localPosition = cp;
			NGUITools.DestroyChildren(this.layerObject.transform);
		}
	}
}
