using UnityEngine;

/// <summary>
/// The quest area's support select popup: the chapter's helper players; picking one moves on to the
/// party confirm popup. The list is built once per scene (Init clears it).
/// </summary>
public class QuestPopupSupportSelect : QuestPopup
{
	[SerializeField] UIScrollView scrollView;
	[SerializeField] GameObject userPrefab;

	bool built;

	QuestArea parent { get { return GetComponentInParent<QuestArea>(); } }

	public void Init()
	{
		built = false;
	}

	public override void Ready()
	{
		if (!built)
		{
			NGUITools.DestroyChildren(scrollView.transform);
			foreach (var user in parent.GetChapterData().users)
			{
				var item = NGUITools.AddChild(scrollView.gameObject, userPrefab).GetComponent<QuestSupportUser>();
				item.Init(parent.GetLoaders().iconAsset, user);
				var del = new EventDelegate(this, "OnSelect");
				del.parameters[0].obj = item;
				EventDelegate.Add(item.onSelect, del);
			}
			scrollView.ResetPosition();
			built = true;
		}
		base.Ready();
	}

	void OnSelect(QuestSupportUser user)
	{
		parent.GetAreaData().selectedUser = user.data;
		parent.NextPopup(this);
	}

	/// <summary>Goes on without a helper.</summary>
	public void OnClickNoSupport()
	{
		parent.GetAreaData().selectedUser = null;
		parent.NextPopup(this);
	}
}
