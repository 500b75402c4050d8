/*
 * Builds the summary list once per loaded question list and shows or hides it by moving it on or
 * off screen rather than deactivating it. Init creates one row per question with border separators
 * between them, and Show re-initialises each row with the latest answers and relays out the table.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UserEnquete
{
    // アンケート結果ページ
    internal class UserEnqueteResultPage : MonoBehaviour
    {
        [SerializeField]
        private UIScrollView scrollview = default;

        [SerializeField]
        private UITable table= default;

        [SerializeField]
        private GameObject prefab = default;

        [SerializeField]
        private GameObject border = default;

        private List<UserEnqueteResultAnswerPrefab> listitems = new List<UserEnqueteResultAnswerPrefab>();

        internal void Init(List<QuestionData> questionList)
        {
            // Active but parked off screen at x 3000 until Show.
            this.transform.localPosition = new Vector2(3000, 0);
            this.gameObject.SetActive(true);

            // Removes rows from any earlier Init before rebuilding.
            NGUITools.DestroyChildren(this.table.transform);
            this.listitems.Clear();
            var isFirst = true;
            foreach (var question in questionList.OrderBy(q => q.question_no)) {
                if (isFirst) {
                    isFirst = false;
                } else {
                    // Borders go only between rows, so n questions give n-1 borders.
                    NGUITools.AddChild(this.table.gameObject, this.border);
                }

                var obj = NGUITools.AddChild(this.table.gameObject, this.prefab);
                var script = obj.GetComponent<UserEnqueteResultAnswerPrefab>();
                script.Init(question);
                // listitems is cleared above, so it holds only the rows built by this call.
                listitems.Add(script);
            }
        }

        // 表示する
        internal void Show(List<QuestionData> questionList)
        {
            this.transform.localPosition = new Vector2(0, 0);

            foreach (var question in questionList)
            {
                // Rows are matched by question number; calling Init again rewrites the labels with
                // the latest answers.
                var script = this.listitems.FirstOrDefault(i => i.No == question.question_no);
                script.Init(question);
            }
            // Relays out the table because answer text height may have changed; ResetPosition
            // scrolls the view back to its start.
            this.table.Reposition();
            this.scrollview.ResetPosition();
        }

        // 非表示にする
        internal void Hide()
        {
            this.transform.localPosition = new Vector2(3000, 0);
        }
    }
}
