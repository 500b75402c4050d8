/*
 * Fills one row of stamp buttons from a list of stamp ids, giving each button the id at its
 * position.
 */
namespace Commons
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    internal class ChatStampSelectButtonContainer : MonoBehaviour
    {
        /// <summary>
        /// 1形態につき4つのスタンプを持つ形に変更されます。 要素数が4あることが前提
        /// </summary>
        [SerializeField] private List<ChatStampSelectButton> stamps = new List<ChatStampSelectButton>();

        internal void Init(ChatStampUtility utility, IEnumerable<long> stampMids, Action<long> onTapButtonCallback)
        {
            for (var i = 0; i < this.stamps.Count; i++)
            {
                // Buttons past the end of the id list get 0, which hides them; a row of 2 ids
                // leaves the third and fourth buttons hidden.
                this.stamps[i].Init(utility, stampMids.Count() <= i ? 0 : stampMids.ElementAt(i), onTapButtonCallback);
            }
        }
    }
}
