/*
 * Shows a choice question's options in a scroll view with one prefab row per option, and counts as
 * answered once any option is selected. The scroll utility calls OnInitializeItem for each row it
 * fills, passing the real index into data.options, and the row binds itself to that option.
 */
using System.Linq;
using UnityEngine;

namespace UserEnquete
{
    // アンケート選択式入力フィールド
    internal class UserEnqueteAnswerSelectField : MonoBehaviour
    {
        [SerializeField]
        private UIScrollView scrollview = default;

        [SerializeField]
        private GameObject prefab = default;

        private QuestionData data = default;

        internal bool isAnswered
        {
            get { return this.data.options.Count(o => o.isSelected) > 0; }
        }

        internal void Init(QuestionData data)
        {
            this.data = data;
            this.gameObject.SetActive(true);

            Commons.ScrollViewUtility.SetScrollView(this.scrollview, this.prefab, data.options, this.OnInitializeItem, 7);
        }

        private void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
        {
            var script = obj.GetComponent<UserEnqueteAnswerSelectPrefab>();
            script.Init(this.data, this.data.options[realIdx]);
        }
    }
}
