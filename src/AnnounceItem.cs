using UnityEngine;

using AnnounceData;

/// <summary>
/// お知らせアイテム.
/// </summary>
public class AnnounceItem : MonoBehaviour
{
	/// <summary>
	/// クリック時のコールバック定義.
	/// </summary>
	/// <param name="item">自身のクラス</param>
	public delegate void OnClickCallback(AnnounceItem item);

	/// <summary>
	/// クリック時のコールバック.
	/// </summary>
	public OnClickCallback onClick;

	
	/// <summary>
	/// サムネイルテクスチャ.
	/// </summary>
	[SerializeField]
	private UITexture  texture;
	
	/// <summary>
	/// 件名
	/// </summary>
	[SerializeField]
	private UILabel titleLabel;
	
	/// <summary>
	/// 配信日表示ラベル.
	/// </summary>
	[SerializeField]
	private UILabel    dateLabel;

	/// <summary>
	/// "新"マーク.
	/// </summary>
	[SerializeField]
	private UISprite newMark;


	
	/// <summary>
	/// トピックデータ.
	/// </summary>
	private Topic topicData;


	
	/// <summary>
	/// トピックのデータ.
	/// </summary>
	public Topic Data	{ get	{ return this.topicData; } }


	/// <summary>
	/// 初期化処理.
	/// </summary>
	/// <param name="loader">画像ローダー.</param>
	/// <param name="data">トピックデータ.</param>
	public void Init(ImageLoader loader, Topic data)
	{
		// The topic is kept so the click callback can hand it back through Data.
		this.topicData = data;

		// ラベルに値を入れる.
		this.titleLabel.text = data.title;
		this.dateLabel.text  = data.date;
		
		// 予約された新着マークの表示.
		this.newMark.gameObject.SetActive(data.isNew && !this.topicData.isRead);
		
		// 画像があれば読み込む.
		if (this.texture != null && !string.IsNullOrEmpty(data.imgUrl))
		{
			loader.LoadTexture(this.texture, data.imgUrl, false);
		}
	}

	/// <summary>
	/// アイテムがタップされた時ここに来る.
	/// </summary>
	public void OnTap()
	{
		// 呼び出し元のコールバックがあれば呼ぶ.
		if(this.onClick != null)
		{
			// The mark is hidden only when a callback exists, so a tap with no listener changes
			// nothing.
			this.onClick(this);
			if(this.newMark.gameObject.activeSelf)
			{
				this.newMark.gameObject.SetActive(false);
			}
		}
	}
}
