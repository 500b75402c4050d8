using UnityEngine;

/// <summary>
/// What stands on the quest's road for an event: the monster of a battle or the treasure box of an
/// item. Hide takes it away (opened or beaten) and then calls onEndHide.
/// </summary>
public class QuestPlayEventObject : MonoBehaviour
{
	public delegate void OnEndHide(QuestData.PlayEvent ev);

	[SerializeField] UISprite sprite;
	[SerializeField] UITexture texture;

	public OnEndHide onEndHide;

	QuestData.PlayEvent ev;

	public void Init(AssetBundleLoader loader, QuestData.PlayEvent ev, string treasureBoxAsset)
	{
		this.ev = ev;
		if (ev.type == QuestData.EVENTTYPE.BATTLE)
		{
			texture.mainTexture = loader.LoadObject(ev.MonsterAssetName(), ev.monsterMid.ToString()) as Texture2D;
			sprite.gameObject.SetActive(false);
		}
		else
		{
			sprite.spriteName = "treasure_box_close";
			sprite.gameObject.SetActive(true);
			texture.gameObject.SetActive(false);
		}
	}

	/// <summary>Takes the object away; an item's box is shown opened first (opened).</summary>
	public void Hide(bool opened)
	{
		if (opened && sprite.gameObject.activeSelf) sprite.spriteName = "treasure_box_open";
		gameObject.SetActive(false);
		if (onEndHide != null) onEndHide(ev);
	}
}
