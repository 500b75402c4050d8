/*
 * Builds the list of how-to-get entries for a character. It clones the template item into the
 * table once for each info whose status is not an error, and relays taps on those items through
 * onTapHowtoGet. Each time the view is enabled, it redoes the layout.
 */
using UnityEngine;

public class CharacterDetailViewHowto : MonoBehaviour {
    public CharacterDetailViewHowtoItem.OnTapCallback  onTapHowtoGet;
    [SerializeField]
    private UIScrollView scrollView;
    [SerializeField]
    private UITable itemTable;
    [SerializeField]
    private CharacterDetailViewHowtoItem itemBase;

	public void Init (AssetBundleLoader loader, CharacterDetailData.Detail data)
	{
        var itemPrefab = this.itemBase.gameObject;
        foreach(var info in data.howtoInfos)
        {
            // Error-status infos get no row at all.
            if (info.status == CharacterDetailData.HOWTOGETSTATUS.STS_ERROR)
            {
                continue;
            }
            var go = NGUITools.AddChild(this.itemTable.gameObject, itemPrefab);
            var item = go.GetComponent<CharacterDetailViewHowtoItem>();
            // Each row reports taps to OnTap, which forwards them to onTapHowtoGet only when that
            // is set.
            item.onTap = new CharacterDetailViewHowtoItem.OnTapCallback(this.OnTap);
            item.Init(info);
        }
	}

    private void OnEnable()
    {
        // The table is repositioned first so that the scroll view resets against the final item
        // layout.
        this.itemTable.Reposition();
        this.scrollView.ResetPosition();
    }

    private void OnTap(CharacterDetailData.HowtoGetInfo info)
    {
        if (null != onTapHowtoGet) {
            onTapHowtoGet(info);
        }
    }
}
