/*
 * Drives one row of past-field buttons. Init numbers the buttons from startNo, hides those above
 * lastNo, and writes each number into its button's GameObject name. OnTapThisPrefab parses that
 * name back and passes the field number to the stored delegate.
 */
using System;
using System.Collections.Generic;
using Commons;
using UnityEngine;

/// <summary>
/// 過去バナー内のボタンプレハブ制御クラス
/// </summary>
public class LinkFieldHistoryButtonsPrefab : MonoBehaviour
{
    [SerializeField]
    private List<UILabel> labels = new List<UILabel>();
    [SerializeField]
    private List<LongTap> buttons = new List<LongTap>();
    private Action<int> del = null;

    internal void Init(int startNo, int lastNo, Action<int> del)
    {
        this.del = del;
        // labels must hold at least as many entries as buttons, since both lists are indexed by
        // the same i.
        for (int i = 0; i < this.buttons.Count; i++)
        {
            int value = startNo + i;
            this.buttons[i].gameObject.SetActive(value <= lastNo);
            // The name carries the field number for OnTapThisPrefab to parse.
            this.buttons[i].name = value.ToString();
            this.labels[i].text = value.ToString();
        }
    }

    //Eventから呼ばれる
    public void OnTapThisPrefab(GameObject obj)
    {
        if (this.del != null)
        {
            this.del(int.Parse(obj.name));
        }
    }
}
