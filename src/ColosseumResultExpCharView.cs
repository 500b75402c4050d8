/*
 * Shows the characters that gained experience. AddAssets queues a "char/" + mid bundle for each
 * info, OnLoadAssets pairs the infos with the serialized slots by index, Show activates the view
 * and starts each slot's idle animation, and OnClickDone runs the onDone delegate.
 */
using UnityEngine;
using System.Collections.Generic;

public class ColosseumResultExpCharView : MonoBehaviour
{
    [SerializeField]
    UILabel expLabel;
    [SerializeField]
    List<ColosseumResultExpCharInfo> chars = new List<ColosseumResultExpCharInfo>();

    public delegate void OnDoneCallback();
    public OnDoneCallback onDone;

    /// <summary>
    /// ロードアセット登録
    /// </summary>
    public void AddAssets(
        AssetBundleLoader loader, List<ColosseumData.CharExpInfo> infos)
    {
        foreach (ColosseumData.CharExpInfo info in infos)
        {
            //CHARACTER
            loader.Add("char/" + info.mid.ToString());
        }
    }

    /// <summary>
    /// ロードアセット取得
    /// </summary>
    public void OnLoadAssets(
        AssetBundleLoader loader, List<ColosseumData.CharExpInfo> infos)
    {
        // Pairing is by index. With 3 slots and 2 infos, slots 0 and 1 are initialized and the
        // loop stops at i = 2; infos beyond the slot count are ignored.
        for (int i = 0; i < chars.Count; i++)
        {
            if (infos.Count <= i)
            {
                break;
            }

            var data = infos[i];
            var obj = chars[i];

            obj.Init(loader, data);
        }
    }


    /// <summary>
    /// 演出表示
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);
        foreach (ColosseumResultExpCharInfo obj in chars)
        {
            obj.SetAnimation();
        }
    }

    /// <summary>
    /// Doneボタン
    /// </summary>
    public void OnClickDone()
    {
        // onDone is a public field that the caller assigns, and nothing happens if it is unset.
        if (onDone != null)
        {
            onDone.Invoke();
        }
    }
}
