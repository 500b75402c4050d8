/*
 * Two-page message popup for giving an item. Show activates the object and either the confirm or
 * the result panel, filling its label with the recipient name, item name and count. A tap on any
 * wired button closes the popup and reports the button's GameObject name through onClickButton, so
 * the caller tells buttons apart by name.
 */
using UnityEngine;

/// <summary>
/// アイテム受け渡し確認・結果のポップアップ
/// </summary>
public class ItemMessagePopup : MonoBehaviour
{
	public delegate void OnClick(object obj);

	/// <summary>
	/// 表示するページ
	/// </summary>
	public enum TYPE
	{
		CONFIRM,
		RESULT
	}

	public OnClick onClickButton;

	[SerializeField]
	GameObject confirmPanel;
	[SerializeField]
	GameObject resultPanel;

	[SerializeField]
	UILabel confirmLabel;
	[SerializeField]
	UILabel resultLabel;

	ItemListData.Item item;
	ItemListData.SendUser user;
  

	/// <summary>
	/// ポップアップを表示する
	/// </summary>
	/// <param name="type">表示種別</param>
	/// <param name="item">アイテムの情報</param>
	/// <param name="user">送り相手の情報</param>
	/// <param name="count">贈る個数</param>
	public void Show(TYPE type, ItemListData.Item item, ItemListData.SendUser user, int count)
	{
		this.item		= item;
		this.user		= user;

		gameObject.SetActive( true );
		// An unknown type leaves both panels in their previous state while the popup itself still
		// becomes visible.
		switch(type)
		{
		case TYPE.CONFIRM:
			this.confirmPanel.SetActive(true);
			this.resultPanel.SetActive(false);
			this.confirmLabel.text		= string.Format( "{0}さんに\n{1}を{2}個贈ります。", this.user.name, item.name, count );
			break;
		case TYPE.RESULT:
			this.confirmPanel.SetActive(false);
			this.resultPanel.SetActive(true);
			this.resultLabel.text		= string.Format( "{0}さんに\n{1}を{2}個贈りました。", this.user.name, item.name, count );
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// キャンセルのコールバック
	/// </summary>
	public void OnClickCancel()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// ボタンタップのコールバック
	/// </summary>
	/// <param name="go">タップされたボタン</param>
	public void OnClickButton(GameObject go)
	{
		// Closing before invoking means a handler that reopens the popup through Show is not
		// undone afterwards.
		gameObject.SetActive(false);
		if (this.onClickButton != null)
		{
			this.onClickButton.Invoke(go.name);
		}
	}
}
