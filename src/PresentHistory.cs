/*
 * Shows the present history in a scroll list that recycles its rows. ClearAll empties both the
 * scroll content and the stored entries. OnReceiveHistory appends the entries from a response, and
 * OnLoadHistoryAsset creates up to numCacheItem rows and sets the content's index range.
 * OnInitializeItem fills a row from the entry at its real index, and OnReady sorts the rows and
 * resets the scroll position.
 */
using UnityEngine;
using System.Collections.Generic;

using LitJson;

public class PresentHistory : MonoBehaviour
{
    public TweenPosition Tween { get { return GetComponent<TweenPosition>(); } }

    public Present parent;

    [SerializeField]
    private UIScrollView scrollView;
    [SerializeField]
    private GameObject itemPrefab;
    [SerializeField]
    private UITable itemTable;
    [SerializeField]
    private int numCacheItem = 12;

    private List<PresentData.Item> histories = new List<PresentData.Item>();

    public void ClearAll()
    {
        var content = scrollView.GetComponent<UIScrollContent>();
        content.ResetAll();

        // The content and the list are cleared together so that the row indexes keep matching the
        // stored entries.
        histories.Clear(); 
    }

    public void OnReceiveHistory(ProtocolService.ProtocolServiceBase service)
    {
        var loaders = parent.GetLoaders();

        IDictionary<string, object> data = service.responseObject.param;
        object obj;
        if (data.TryGetValue("histories", out obj))
        {
            // The "histories" value is expected to be an object array. Entries are appended, so
            // without ClearAll a second response adds to the earlier ones.
            foreach (object val in (obj as System.Object[]))
            {
                histories.Add(new PresentData.Item(loaders, val as IDictionary<string, object>));
            }
        }
    }

    public void OnLoadHistoryAsset()
    {
        var content = scrollView.GetComponent<UIScrollContent>();

        content.onInitializeItem = OnInitializeItem;
        content.minIndex = 0;
        // An empty list gives a maxIndex of -1.
        content.maxIndex = histories.Count - 1;

        // For example, 30 entries with a cache of 12 create 12 rows, while 5 entries create 5.
        int numItem = Mathf.Min(histories.Count, numCacheItem);
        for (int i = 0; i < numItem; ++i)
        {
            var item = NGUITools.AddChild(scrollView.gameObject, itemPrefab);

            // The initial rows pass wrap index 0 and use i as their real index.
            OnInitializeItem(item, 0, i);
        }
    }

    public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
    {
        var data = histories[realIdx];

        PresentItem item = obj.GetComponent<PresentItem>();
        
        if (item != null)
        {
            item.Init(parent.GetLoaders(), PresentItem.MODE.HISTORY, data);
        }
    }

    public void OnReady()
    {
        var content = scrollView.GetComponent<UIScrollContent>();
        content.SortBasedOnScrollMovement();

        scrollView.ResetPosition();
    }

    public void OnClickCancel()
    {
        SceneId removeId = gameObject.GetComponent<SceneRoot>().sceneId;
        MonoSingleton<SceneManager>.instance.RemoveScene(removeId);
    }
}
