/*
 * Builds one enquete question and its answer options from a decoded key/value map and keeps the
 * user's answer. Absent keys leave a field at its default, and numbers are parsed from the value's
 * string form, so a non-numeric value throws FormatException. Option selection flags and
 * userAnswerText are filled in later by the answer pages.
 */
using System.Collections.Generic;

namespace UserEnquete
{
    //　質問データ
    internal class QuestionData
    {
        internal class Option
        {
            /// <summary>
            /// Set by the option toggles; every new Option starts unselected.
            /// </summary>
            internal bool isSelected;

            internal Option(IDictionary<string, System.Object> data)
            {
                System.Object obj;

                if (data.TryGetValue("no", out obj)) {
                    this.no = int.Parse(obj.ToString());
                }
                if (data.TryGetValue("desc", out obj)) {
                    this.desc = obj.ToString();
                }
                this.isSelected = false;
            }

            internal int no { get; private set; }

            internal string desc { get; private set; }
        }

        internal List<Option> options = new List<Option>();

        internal QuestionData(IDictionary<string, System.Object> data)
        {
            System.Object obj;
            if (data.TryGetValue("no", out obj)) {
                this.question_no = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("type", out obj)) {
                // The raw integer is cast to EnqueteType without a range check.
                this.enqueteType = (EnqueteType)int.Parse(obj.ToString());
            }
            if (data.TryGetValue("question", out obj)) {
                this.question = obj.ToString();
            }
            if (data.TryGetValue("options", out obj)) {
                // options must be an object array of maps; each element becomes one Option in the
                // order received.
                foreach (var o in obj as System.Object[]) {
                    this.options.Add(new Option(o as IDictionary<string, System.Object>));
                }
            }
            if (data.TryGetValue("is_required", out obj)) {
                // Only the value 1 marks the question as required; 0 or any other number means
                // optional.
                this.isRequired = int.Parse(obj.ToString()) == 1;
            }
            if (data.TryGetValue("limit", out obj)) {
                // Maximum answer text length; the text field treats 0 as no limit.
                this.limit = int.Parse(obj.ToString());
            }
            // Starts empty, so a question that was never answered is sent with empty text.
            this.userAnswerText = string.Empty;
        }

        // 回答を記録する
        internal void SetAnswer(string text)
        {
            this.userAnswerText = text;
        }

        internal int question_no { get; private set; }

        internal EnqueteType enqueteType { get; private set; }

        internal string question { get; private set; }

        internal int limit { get; private set; }

        internal bool isRequired { get; private set; }

        internal string userAnswerText { get; private set; }
    }
}
