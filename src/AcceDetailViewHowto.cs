/*
 * Builds the list of ways to obtain an item from a Detail. It clones itemBase under itemTable for
 * each entry whose status is not STS_ERROR, and it passes each row's tap on through onTapHowtoGet.
 */
using UnityEngine;
using AcceDetailData;

public class AcceDetailViewHowto : MonoBehaviour {

    [SerializeField]
    UIScrollView scrollView;

    [SerializeField]
    UITable itemTable;

    [SerializeField]
    AcceDetailViewHowtoItem itemBase;

    public AcceDetailViewHowtoItem.OnTapCallback onTapHowtoGet;

    public void Init(AssetBundleLoader loader, Detail data) {
        foreach (var info in data.howtoInfos) {

            //ステータスがエラーの場合、挑戦方法には表示しない
            if (info.status == HOWTOGETSTATUS.STS_ERROR) {
                continue;
            }

            var go = NGUITools.AddChild(itemTable.gameObject, itemBase.gameObject);
            var item = go.GetComponent<AcceDetailViewHowtoItem>();
            item.onTap = OnTap;
            item.Init(info);
        }
    }

    void OnEnable() {
        // The table is laid out first, so the scroll view resets against the rows' final
        // positions.
        itemTable.Reposition();
        scrollView.ResetPosition();
    }

    void OnTap(HowtoGetInfo info) {
        if (onTapHowtoGet != null) {
            onTapHowtoGet(info);
        }
    }
}
