/*
 * Drives a quest's scrolling background made of parallax layers. AddAsset queues the ground
 * bundle. Once the loader has it, Init reads the atlas and offset tuning from it, works out the
 * route length from the event count, and sets up each layer at the starting point of the current
 * event. PlayAnimation, Suspend and Resume start and pause the layers and the quest menu together.
 * While playing, Update reads layer 2's position as progress, reports it as a fraction of the
 * total distance, and reports finishing once that distance is reached.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Globalization;

public class QuestPlayBackGround : MonoBehaviour
{
	/// <summary>
	/// Holds one line of offset.txt in the form "name,x,y,scale", parsed with the invariant
	/// culture. With fewer than four fields, name stays null, x and y stay 0 and scale stays 1.
	/// </summary>
	public class LayerOffset 
	{
		public string name;
		public float x;
		public float y;
		public float scale = 1;
		public LayerOffset(string text)
		{
			var list = text.Split(new char[]{ ',' });
			if(list.Length < 4){
				return;
			}

			name = list[0];
			x = float.Parse(list[1], CultureInfo.InvariantCulture);
			y = float.Parse(list[2], CultureInfo.InvariantCulture);
			scale = float.Parse(list[3], CultureInfo.InvariantCulture);
		}
	}

	public List<QuestPlayBackGroundLayer> layers = new List<QuestPlayBackGroundLayer>();
	public OnUpdateCallback onUpdate;
	public OnClickCallback onClick;
	public OnFinishedCallback onFinished;
	public Animation anim;
	[HideInInspector]
	public float positionOffset { get; protected set; }
	public GameObject ground;
	public QuestAnimationMenu questAnimMenu;


	private List<QuestData.LayerInfo> layerInfos;

	private bool isPlay;

	/// <summary>
	/// Scroll distance per event. UpdateDistantance divides it by the play's eventRange.
	/// </summary>
	private float eventInterval = 1200;
	private float totalDistance;
	/// <summary>
	/// Passed to every layer as basedist, which sets the tween speed there.
	/// </summary>
	private float baseDistance = 1000;

	private string animname = "QuestGround";
	private float _currentPosition;
	/// <summary>
	/// Measured from positionOffset, so it reads 0 right after TuneOffsetAfterResultBreak.
	/// </summary>
	public float CurrentPosition {
		get{
			return _currentPosition - positionOffset;
		}
	}

	public float Distance
	{
		get {
			return this.totalDistance;
		}
	}

	// チューニングデータを持ってるかどうか
	Dictionary<string, LayerOffset> layerOffsets = new Dictionary<string,LayerOffset>();
	private LayerOffset GetLayerOffset(string name)
	{
		if( layerOffsets != null && layerOffsets.ContainsKey(name) ){
			return layerOffsets[name];
		}
		return null;
	}

	// アセットバンドル名を返す
	public static string AssetName(int id)
	{
		return "quest/playground/playground_" + id;
	}

	// アセット読み込み時にオブジェクトを返す
	public static string ObjectName(int id)
	{
		return string.Format("ground{0}.prefab", id);
	}

	public void AddAsset(AssetBundleLoader loader,  int id)
	{
		positionOffset = 0;
		loader.Add (AssetName(id));
	}

	public void Init(AssetBundleLoader loader, QuestData.Play playData)
	{
		positionOffset = 0;

		// infoの数がない場合は情報として使用しない
		if(playData.layerInfos.Count == layers.Count){
			layerInfos = playData.layerInfos;
		}

		if( playData.flip ){

			FlipObject(ground.gameObject);

		}
	
		// 地形のビルド
		GameObject groundObj = loader.LoadObject(AssetName(playData.groundId), ObjectName(playData.groundId)) as GameObject;
		if(groundObj == null)
		{
			return;
		}

		UIAtlas atlas = groundObj.GetComponent<UIAtlas>();
		if(atlas == null)
		{
			return;
		}

		TextAsset ta = loader.LoadObject(AssetName(playData.groundId), "offset.txt") as TextAsset;
		if(ta != null)
		{
			var values = ta.text.Split(new char[]{ '\n' });
			foreach( var value in values){
				if(string.IsNullOrEmpty(value)){
					continue;
				}
				LayerOffset offset = new LayerOffset(value);
				// Each name may appear only once, because Dictionary.Add rejects a duplicate key.
				layerOffsets.Add(offset.name, offset);
			}
		}

		// イベント間の移動間隔を計算する
		this.UpdateDistantance(playData);

		float offsetDistance = 0;

		if(playData.questInfo != null)
		{
			// バトルを終了させる（次のコマンドの）のイベントID
			int nowID = ((playData.retryInfo == null 
		              || playData.retryInfo.retrystatus == QuestData.RetryInfo.RETRYSTATUS.CONTINUE) ? 
		             playData.questInfo.evno - 2 : playData.questInfo.evno - 1);

			if(nowID >= playData.events.Count) nowID = playData.events.Count - 1;
			if(nowID < 0) nowID = 0;

			// trigger is a fraction of the route. With totalDistance 6000 and trigger 0.5, every
			// layer starts 3000 units in, before its own rate is applied.
			offsetDistance = this.totalDistance * playData.events[nowID].trigger;
		}

		for(int i = 0; i < this.layers.Count; ++i)
		{
			float rate = (layerInfos == null ? 1f : layerInfos[i].speedRate );
			// Background layers look up their tuning by index string ("0", "1", ...), while layer
			// objects look it up by objname.
			layers[i].Init(i, atlas, baseDistance, rate, offsetDistance, GetLayerOffset(i.ToString()) );
		}

		// レイヤーオブジェクトの追加
		foreach(QuestData.LayerObject lo in playData.layerObjects)
		{
			if(lo.layer < 0 || layers.Count <= lo.layer)
				continue;

			layers[lo.layer].CreateLayerObject(atlas, lo, this.totalDistance, GetLayerOffset(lo.objname));
			layers[lo.layer].OnUpdate();
		}

		// 中間レイヤーを進捗度とする
		this._currentPosition = this.layers[2].CurrentPosition;
	}

	public void PlayAnimation()
	{
		// 個々のアニメーション再開
		foreach(QuestPlayBackGroundLayer layer in layers) layer.OnStart();
		this.questAnimMenu.OnStart();
		this.isPlay = true;
	}

	void Update()
	{
		if(isPlay)
		{
			// 更新
			foreach(QuestPlayBackGroundLayer layer in layers) layer.OnUpdate();

			// 中間レイヤーを位置とする
			this._currentPosition = this.layers[2].CurrentPosition;
			// Progress is a fraction, for example 3000 / 6000 = 0.5.
			if(onUpdate != null) onUpdate(this.CurrentPosition / this.totalDistance);

			// This check runs on every frame while playing, so onFinished is raised on each frame
			// from the moment the distance is reached.
			if(this.totalDistance <= this.CurrentPosition) {
				if(onFinished != null) onFinished(true);
			}
		}
	}

	public void Suspend()
	{
		foreach(QuestPlayBackGroundLayer layer in layers){
			layer.OnSuspend();
		}
		questAnimMenu.OnSuspend();
		isPlay = false;
	}

	public void Resume()
	{
		foreach(QuestPlayBackGroundLayer layer in layers){
			layer.OnResume();
		}
		questAnimMenu.OnResume();
		isPlay = true;
	}

	void OnClick()
	{
		if(onClick != null) onClick();
	}

	void FlipObject(GameObject obj)
	{
		Vector3 scale = obj.transform.localScale;
		scale.x *= -1;
		obj.transform.localScale = scale;
	}

	// イベント間の移動間隔を支給
	public void UpdateDistantance(QuestData.Play playData)
	{
		// For example, 10 events with eventInterval 1200 and eventRange 2 give 6000.
		totalDistance = playData.events.Count * this.eventInterval / playData.eventRange;
	}

	public void TuneOffsetAfterResultBreak()
	{
		// From here on, CurrentPosition and the finish check both count from the current scroll
		// point.
		this.positionOffset = this._currentPosition;
	}

	public delegate void OnClickCallback();
	public delegate void OnUpdateCallback(float progress);
	public delegate void OnFinishedCallback(bool end);

}
