/*
 * Fills one summary row from a question: its number, its text, a required or multi-choice note and
 * the user's answer.
 */
using System;
using System.Linq;
using UnityEngine;

namespace UserEnquete
{
    // アンケートの結果アイテムプレハブ
    public class UserEnqueteResultAnswerPrefab : MonoBehaviour
    {
        [SerializeField]
        private UILabel qNoLabel = default;

        [SerializeField]
        private UILabel qConditionLabel = default;

        [SerializeField]
        private UILabel qDescLabel = default;

        [SerializeField]
        private UILabel qAnswerLabel = default;

        public int No { get; private set; }
        
        internal void Init(QuestionData data)
        {
            // The result page finds this row again by No to refresh it.
            this.No = data.question_no;

            this.qNoLabel.text = string.Format("Q.{0}", data.question_no);
            this.qDescLabel.text = data.question;

            // Any other type leaves the condition and answer labels as they were.
            switch (data.enqueteType) {
                case EnqueteType.TEXT:
                    this.qConditionLabel.text = data.isRequired ? Localization.Get("UENQ_MUST") : string.Empty;
                    this.qAnswerLabel.text = data.userAnswerText;
                    break;

                case EnqueteType.SELECT:
                    this.qConditionLabel.text = data.isRequired ? Localization.Get("UENQ_MUST") : string.Empty;
                    // Selected options ordered by option number, one per line.
                    this.qAnswerLabel.text = string.Join(Environment.NewLine, data.options.Where(o => o.isSelected).OrderBy(o => o.no).Select(o => o.desc).ToArray());
                    break;

                // Checkbox questions always get a note, with or without the required marker,
                // unlike the other two types.
                case EnqueteType.CHECK:
                    this.qConditionLabel.text = Localization.Get(data.isRequired ? "UENQ_MUST_MULTI" : "UENQ_MULTI");
                    this.qAnswerLabel.text = string.Join(Environment.NewLine, data.options.Where(o => o.isSelected).OrderBy(o => o.no).Select(o => o.desc).ToArray());
                    break;
            }
        }
    }
}
