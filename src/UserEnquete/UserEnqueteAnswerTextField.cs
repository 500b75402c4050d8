/*
 * Holds a free-text answer: Init fills the input from any earlier answer, and Record checks the
 * length limit before saving the text into the QuestionData.
 */
using UnityEngine;

namespace UserEnquete
{
    // アンケート記述式入力フィールド
    internal class UserEnqueteAnswerTextField : MonoBehaviour
    {
        [SerializeField]
        private UIInputEx input = default;

        private QuestionData data = default;

        internal bool isAnswered
        {
            get { return string.IsNullOrEmpty(this.input.value) == false; }
        }

        // テキストフィールド初期化
        internal void Init(QuestionData data)
        {
            this.data = data;
            this.gameObject.SetActive(true);

            this.input.value = string.IsNullOrEmpty(data.userAnswerText) ? string.Empty : data.userAnswerText;
        }

        // 回答を記録する
        internal string Record()
        {
            // A limit of 0 means no limit; with limit 100 and 120 characters the formatted message
            // is returned and nothing is stored.
            if (data.limit != 0 && data.limit < input.value.Length) {
                return Localization.Format("UENQ_TEXT_LIMIT_FORMAT", data.limit, input.value.Length);
            }

            data.SetAnswer(this.input.value);
            return string.Empty;
        }
    }
}
