/*
 * Shows one login bonus reward cell. The nested Data class reads the gotten, day-count and
 * recommended flags from a response dictionary, on top of the base bonus item fields. Init binds a
 * Data to the icon, count label, gotten mask, ribbons, day label and name label, and returns the
 * component itself. GetNow, GetNext, GetMaskShowWhenSkip and ShowBackEffect then toggle the mask,
 * the scale tween and the back effect while the reward is being collected.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>LoginBonusボーナス管理クラス</summary>
public class LoginBonusItem : MonoBehaviour
{
	/// <summary>ボーナスデータ</summary>
	[System.Serializable]
	public class Data : BonusData.Item
	{
		public bool isGotten;
		public int lbdays;
		public bool isRecommended;
		/// コンストラクタ
		public Data (BonusData.Loaders loaders, IDictionary<string, object> data)
			: base (loaders, data)
		{
			// 主にBonusListのAPIでのみレスポンスから取得される。
			object isGottenVal;
			// A missing key keeps the default false or 0. The value is parsed from its string
			// form, so a non-integer value throws FormatException.
			if (data.TryGetValue ("is_gotten", out isGottenVal)) {
				// Only the integer 1 means gotten; 0 or 2 both give false.
				isGotten = int.Parse (isGottenVal.ToString ()) == 1;
			}
			object val;
			if (data.TryGetValue ("lbdays", out val)) {
				// 0:ログインボーナス  1以上:継続日数報酬
				lbdays = int.Parse (val.ToString ());
			}
			object isRecommendedObject;
			if (data.TryGetValue ("is_recommended", out isRecommendedObject)) {
				isRecommended = int.Parse (isRecommendedObject.ToString()) == 1;
			}
		}
	}

	/// <summary>アイコン</summary>
	[SerializeField] private MultiTypeIcon icon;
	/// <summary>個数表示部</summary>
	[SerializeField] private UILabel num;
	/// <summary>取得済みマスク</summary>
	[SerializeField] private GameObject alreadyGetMask;
	/// <summary>演出用</summary>
	[SerializeField] public TweenScale scale;
	/// <summary>背面演出</summary>
	[SerializeField] private GameObject backEffect;
	/// <summary>通常用リボン</summary>
	[SerializeField] private GameObject normalRibbon;
	/// <summary>おすすめ用リボン</summary>
    [SerializeField] private GameObject recommendedRibbon;
	/// <summary>継続日数(理論値)項目名</summary>
	[SerializeField] private UILabel lbdaysLabel;
	/// <summary>アイテム名</summary>
	[SerializeField] private UILabel itemNameLabel;

	public Data data
	{
		get;
		protected set;
	}

	//指定されたデータを持つアイテムを生成する
	public LoginBonusItem Init (BonusData.Loaders loaders, LoginBonusItem.Data data, bool is_longspan = false, bool will_show_name = false, bool isRecommended = false)
	{
		//アイテムデータ
		this.data = data;
		//絵
		this.icon.Init (loaders, data, false);

		//個数
		this.num.text = Localization.Format ("CMN_NO_NAME_COUNT_FORMAT", data.num);
		//取得済み
		this.alreadyGetMask.SetActive (data.isGotten);

		// Ribbons and the day label appear only for long-span bonuses; otherwise all three are
		// hidden.
		if (is_longspan)
		{
			// The item counts as recommended if either the data flag or the argument is set, so
			// exactly one ribbon shows. With the data flag false and the argument true, the
			// recommended ribbon shows.
			this.normalRibbon.SetActive (!(data.isRecommended || isRecommended));
			this.recommendedRibbon.SetActive (data.isRecommended || isRecommended);
			this.lbdaysLabel.gameObject.SetActive (true);
			this.lbdaysLabel.text = Localization.Format ("CMN_DAYS_FORMAT", data.lbdays);
		}
		else
		{
			this.normalRibbon.SetActive (false);
			this.recommendedRibbon.SetActive (false);
			this.lbdaysLabel.gameObject.SetActive (false);
		}

		// アイテム名の表示
		if (will_show_name)
		{
			this.itemNameLabel.gameObject.SetActive (true);
			this.itemNameLabel.text = data.name;
		}
		else
		{
			this.itemNameLabel.gameObject.SetActive (false);	
		}

		return this;
	}
	/// 獲得演出のスキップ時に呼び出してもらうよう。
	public void GetMaskShowWhenSkip ()
	{
		this.alreadyGetMask.SetActive (true);
	}

    public void GetNow()
    {
		this.alreadyGetMask.SetActive(true);	//個数を真っ先に見せないと取りもらした思うので
		this.scale.enabled = true;
    }
	/// GetNowで早まっていたマスク等を戻す
    public void GetNext()
    {
		// This also clears the flag on the shared Data, so a later Init with the same Data leaves
		// the mask hidden.
		data.isGotten = false;
		this.alreadyGetMask.SetActive(false);	//GetNow()で早めていたマスクを戻す。
    }

	public void ShowBackEffect ()
	{
		backEffect.SetActive (true);
	}
}
