/*
 * Shows one party member's icon, accessory plate and HP gauge during a quest. Init or
 * UpdateHp(data) fills both current and maximum HP from the same value. UpdateHp(int) then changes
 * only the current HP and shows a "+n" popup when it rises.
 */
using UnityEngine;

public class QuestPlayChar : MonoBehaviour {

	// キャラアイコン
	public CharacterIconBase icon;

	// アクセサリ（時計とか付いてるアレ）
	public AccessaryPlate plate;

	// HPゲージ
	public TweenProgressValue hpBar;

	// HP表示ラベル
	public UILabel hpLabel;

	// 計算した現在のHP
	public int hp;

	private int hpmax;

	public GameObject container;

	public GameObject prefabLvup;

	public void Init(CharacterIconAsset asset, QuestData.CharBase data)
	{
		if( data == null ){
			// With no data, the slot shows an empty gauge, "0/0" and an empty icon.
			this.hpBar.SetValue(0f, 0f, 0f);
			this.hpLabel.text = "0/0";
			this.icon.Init(null, asset);
			if( plate != null){ this.plate.Init(0, null, 0, null);}
			return;
		}

		this.icon.Init( data.mid == 0 ? null : data, asset);
		if( plate != null){ this.plate.Init(data.acce, string.Empty, data.acceAwake, asset.loader);}
		this.UpdateHp( data, 0.6f );


	}

	private void UpdateHp(float duration = 0.2f)
	{
		// When hpmax is 0 or less, the ratio is 0 rather than a division by zero. For example, hp
		// 30 of 120 gives 0.25 and "30/120". At hp 0 the icon is disabled.
		this.hpBar.SetValue( hpmax <= 0 ? 0f : (float)this.hp/(float)hpmax, duration );
		this.hpLabel.text = string.Format("{0}/{1}",hp, hpmax);
		this.icon.SetDisable(this.hp == 0);
	}

	public void UpdateHp(QuestData.CharBase data, float duration = 0.2f)
	{
		this.hp = data.hp;
		// Sets hpmax from the current hp, so the gauge starts full.
		this.hpmax = data.hp;
		this.UpdateHp(duration);
	}

	public void UpdateHp(int hp, float duration = 0.2f)
	{
		// The popup needs both container and prefabLvup to be set. For example, going from 50 to
		// 80 shows "+30".
		if( hp - this.hp > 0 
		   && container != null
		   && prefabLvup != null){
			this.CreatePopupLabel( this.container.transform, hp - this.hp );
		}
		this.hp = hp;
		this.UpdateHp(duration);
	}

	private void CreatePopupLabel(Transform parent, int hp, int size=24)
	{
		GameObject obj = Instantiate(this.prefabLvup) as GameObject;
		obj.transform.parent = parent;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;

		var popup = obj.GetComponent<PopupLabel>() as PopupLabel;
		popup.delay = 0f;
		popup.label.text = "+" + hp.ToString();
		popup.label.fontSize = size;
		obj.SetActive(true);
	}

}
