/*
 * A "not enough" popup that shows a message and can go to the stone charge shop. Show sets the
 * text and resets onFinish. OnCancel hides the popup and runs onFinish once. GotoShop adds the
 * charge scene and passes on onReloadStone before cancelling.
 */
using System.Linq;
using UnityEngine;

// 「石が足りません」みたいなメッセージが出てくるポップアップ
public class GotoShopConfirmPopup : MonoBehaviour
{
	// デリゲート
	// メインの処理を終えて処理の合間に止めるみたいな感じのときに使う
	public delegate void OnFinish();

	// public変数
	public OnFinish onFinish;
	/// <summary>
	/// Passed to the charge scene by GotoShop, and cleared on every cancel.
	/// </summary>
	public ShopCharge.ReloadStone onReloadStone;

	// SerializeField
	[SerializeField] private UILabel descLabel;

	// メッセージの引数か、初期値のメッセージを引っ張ってきてUIにセットする
	public void Show(string desc = "")
	{
		// onFinish is reset on each Show, so callers must assign it after calling Show.
		onFinish = null;
		gameObject.SetActive(true);
		// もしポップアップを引く際にdescが空だったら、予め用意したメッセージを代入
		if(!string.IsNullOrEmpty(desc)) descLabel.text = desc;
		else descLabel.text = Localization.Get("SHOP_NOT_ENOUGH_COIN");

		GetComponentsInChildren<UIButton>().Select(a =>
		{
			bool flag = Time.timeScale == 0f;
			a.isEnabled = flag;
			return flag;
		});
		GetComponentsInChildren<Commons.LongTap>().Select(a =>
		{
			bool flag = !(Time.timeScale == 0f);
			a.isEnabled = flag;
			return flag;
		});
	}

	public void OnCancel()
	{
		gameObject.SetActive(false);
		// try{}catch{} = 試して失敗したときの例外を吸収するメソッド
		if(onFinish != null)
		{
			try { onFinish(); }
			catch { }
			// It is cleared even if the callback threw, since exceptions are swallowed, so the
			// callback never runs twice.
			onFinish = null;
		}
		onReloadStone = null;
	}

	// ポップアップで表示させたメッセージと一緒に表示されたボタンを押したときに、
	// ShopCharge.BootParam()の変数であるonReloadStoneにデリゲートを渡して
	// ShopChargeへ遷移させる
	public void GotoShop()
	{
		// onReloadStone must be read before OnCancel, because OnCancel sets it to null.
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.ShopCharge, new ShopCharge.BootParam()
		{
			onReloadStone = onReloadStone
		});
		OnCancel();
	}
}
