/*
 * Runs the enquete screen: it loads the questions for the mission item's enquete id, shows an
 * intro popup, steps through the questions one page at a time, shows a summary and posts the
 * answers. Navigation is keyed on currentQuestionNo, which starts at 0 and moves by one, so
 * questions are looked up by question_no and are expected to be numbered consecutively from 1.
 * Whether the summary is showing is read from the answer page being inactive rather than from a
 * flag. After a successful send, the mission list item is marked complete and the scene removes
 * itself.
 */
namespace UserEnquete
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using UnityEngine;

    // アンケート画面
    public class UserEnquete : MonoBehaviour
    {
        // 起動パラメータ
        public class BootParam
        {
            internal MissionListItem item;

            public BootParam(MissionListItem item)
            {
                this.item = item;
            }

            /// <summary>
            /// Returns 0 when no mission item was passed.
            /// </summary>
            internal int enqueteId
            {
                get
                {
                    return (this.item == null) ? 0 : this.item.data.enqueteid;
                }
            }
        }

        [SerializeField]
        private GameObject main = default;

        [SerializeField]
        private GameObject preConfirmPopup = default;

        [SerializeField]
        private GameObject mainPopup = default;

        [SerializeField]
        private UILabel preConfirmDescLabel = default;

        [SerializeField]
        private UserEnqueteAnswerPage answerPage = default;

        [SerializeField]
        private UserEnqueteResultPage resultPage = default;

        [SerializeField]
        private GameObject prevNormalLabel = default;

        [SerializeField]
        private GameObject prevCancelLabel = default;

        [SerializeField]
        private GameObject nextNormalLabel = default;

        [SerializeField]
        private GameObject nextFinishLabel = default;

        [SerializeField]
        private GameObject nextSendLabel = default;

        [SerializeField]
        private GameObject cancelAlertPopup = default;

        private BootParam bootParam = default;

        private List<QuestionData> questionList = new List<QuestionData>();

        private int currentQuestionNo = 0;

        /// <summary>
        /// Cache for lastNo; -1 means not yet computed.
        /// </summary>
        private int _lastNo = -1;

        private bool isShowResult
        {
            get { return this.answerPage.gameObject.activeSelf == false; }
        }

        /// <summary>
        /// Highest question_no, computed on first use and then cached, so it reflects the question
        /// list loaded at that moment.
        /// </summary>
        private int lastNo
        {
            get
            {
                if (this._lastNo < 0) {
                    this._lastNo = this.questionList.Max(q => q.question_no);
                }
                return this._lastNo;
            }
        }

        // 初期化
        private void Awake()
        {
            this.main.SetActive(false);
        }

        // シーン開始
        public void OnStartScene(System.Object param)
        {
            // 起動パラメータを退避
            this.bootParam = param as BootParam;

            // APIコール
            var service = new ProtocolService.DefaultService();
            service.url = "home/enquete/";
            service.requestObject.param.Add("enqueteid", this.bootParam.enqueteId);
            service.onRecieveResponse += delegate (ProtocolService.ProtocolServiceBase response)
            {
                var responseParam = response.responseObject.param;
                System.Object obj;

                // 質問前の説明文
                if (responseParam.TryGetValue("predesc", out obj)) {
                    this.preConfirmDescLabel.text = obj.ToString();
                }

                // アンケート質問
                if (responseParam.TryGetValue("questions", out obj)) {
                    // Sorted by number so that the summary and the send order follow question_no.
                    this.questionList = (obj as System.Object[]).Select(o => new QuestionData(o as IDictionary<string, System.Object>)).OrderBy(q => q.question_no).ToList();
                }

                // 既に回答済みか
                if (responseParam.TryGetValue("error", out obj)) {
                    Alert.cautionDesc = Localization.Get("UENQ_ANSWER_ALREADY");
                    MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, null);
                    MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.UserEnquete);
                    return;
                }

                this.main.SetActive(true);
                this.preConfirmPopup.SetActive(true);
                this.mainPopup.SetActive(false);

                // 結果ページを初期化
                this.resultPage.Init(this.questionList);
            };
            ProtocolManager.Request(service);
        }

        // はいボタン
        public void ClickPreConfirmYesButton()
        {
            this.preConfirmPopup.SetActive(false);
            this.mainPopup.SetActive(true);

            // With currentQuestionNo still 0 the send branch is skipped and, unless a question is
            // numbered 0, this call opens question 1.
            this.SetNextQuestion();
        }

        // 次の質問に行く
        public void SetNextQuestion()
        {
            // 回答済みであれば次は無く回答を送信
            if (this.currentQuestionNo != 0 && this.isShowResult) {
                // Pressing next while the summary is showing acts as the send button; the
                // currentQuestionNo != 0 test keeps the very first call from sending.
                this.OnSendEnquete();
                this.ResetButtonsLabel();
                return;
            }

            // 現在の質問
            var currentQuestion = this.questionList.FirstOrDefault(q => q.question_no == this.currentQuestionNo);

            // 回答必須なのに回答が無い
            if (currentQuestion != null && currentQuestion.isRequired && this.answerPage.isAnswered == false) {
                Alert.cautionDesc = Localization.Get("UENQ_NOANSWER_STATE");
                MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, null);
                return;
            }

            // 回答を記録
            var answerText = this.answerPage.RecordAnswer();
            // A non-empty string from RecordAnswer is an error message, such as the text length
            // alert, and it keeps the user on the current question.
            if (string.IsNullOrEmpty(answerText) == false) {
                Alert.cautionDesc = answerText;
                MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, null);
                return;
            }
                     
            // 次の質問
            var nextQuestion = this.questionList.FirstOrDefault(q => q.question_no == this.currentQuestionNo + 1);

            // 次が無ければ結果表示へ、あれば次の画面へ
            if (nextQuestion == null) {
                // Past the last number the answer page is hidden, which makes isShowResult true,
                // and the summary rows are refreshed from the recorded answers.
                this.answerPage.Hide();
                this.resultPage.Show(this.questionList);
            } else {
                this.currentQuestionNo += 1;
                this.answerPage.Show(nextQuestion, this.lastNo);
            }

            this.ResetButtonsLabel();
        }

        // 前の質問に行く
        public void SetPrevQuestion()
        {
            // 結果を表示中なら最後の質問に戻る
            if (this.isShowResult) {
                // Back from the summary returns to the highest-numbered question; with questions 1
                // to 3, currentQuestionNo becomes 3.
                this.resultPage.Hide();
                var question = this.questionList.FirstOrDefault(q => q.question_no == this.lastNo);
                this.answerPage.Show(question, this.lastNo);
                this.currentQuestionNo = question.question_no;
                this.ResetButtonsLabel();
                return;
            }

            // 前の質問
            var prevQuestion = this.questionList.FirstOrDefault(q => q.question_no == this.currentQuestionNo - 1);

            // 前が無ければ終了、あれば前の画面へ
            if (prevQuestion == null) {
                // Back on the first question asks to close instead of changing page.
                this.OnClickClose();
                return;
            } else {
                this.currentQuestionNo -= 1;
                this.answerPage.Show(prevQuestion, this.lastNo);
            }
            this.ResetButtonsLabel();
        }

        // 次への遷移ボタンの表示を切り替える
        private void ResetButtonsLabel()
        {
            // The back button reads as cancel on the first question. The next button reads as
            // next, as finish on the last question, or as send on the summary, and exactly one of
            // the three next labels is active.
            var prevQuestion = this.questionList.FirstOrDefault(q => q.question_no == this.currentQuestionNo - 1);
            this.prevNormalLabel.SetActive(prevQuestion != null);
            this.prevCancelLabel.SetActive(this.prevNormalLabel.activeSelf == false);

            var nextQuestion = this.questionList.FirstOrDefault(q => q.question_no == this.currentQuestionNo + 1);
            this.nextNormalLabel.SetActive(this.isShowResult == false && nextQuestion != null);
            this.nextFinishLabel.SetActive(this.isShowResult == false && this.nextNormalLabel.activeSelf == false);
            this.nextSendLabel.SetActive(this.isShowResult == true);
        }

        // 終了
        public void OnClickClose()
        {
            // Only opens the confirmation popup; OnExecuteClose does the actual removal.
            this.cancelAlertPopup.SetActive(true);
        }

        // 終了キャンセル
        public void OnCancelClose()
        {
            this.cancelAlertPopup.SetActive(false);
        }
     
        // 終了実行
        public void OnExecuteClose()
        {
            MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.UserEnquete);
        }

        // アンケート回答送信
        private void OnSendEnquete()
        {
            // APIコール
            var service = new ProtocolService.DefaultService();
            service.url = "home/enquete/answer/";
            service.requestObject.param.Add("enqueteid", this.bootParam.enqueteId);

            // 回答をJSON文字列かする
            var sb = new StringBuilder();
            // Builds a JSON object by hand with one qno<number> entry per question, holding the
            // answer text and the selected option numbers; question 2 with text a"b and options 1
            // and 3 selected gives "qno2":{"text":"a\"b", "opt":[1,3]}.
            sb.Append('{');

            bool isFirst = true;
            foreach (var question in this.questionList) {
                if (isFirst) {
                    isFirst = false;
                } else {
                    sb.Append(",");
                }
                sb.Append("\"qno");
                sb.Append(question.question_no.ToString());
                sb.Append("\":{\"text\":\"");

                var answerText = question.userAnswerText;
                // Backslash is escaped first so that the backslashes added by the later
                // replacements are not doubled.
                answerText = answerText.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("/", "\\/").Replace("\b", "\\b");
                answerText = answerText.Replace("\f", "\\f").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t");
                sb.Append(answerText);
                sb.Append("\", \"opt\":[");

                // Selected option numbers in list order; with none selected the array is empty.
                sb.Append(string.Join(",", question.options.Where(o => o.isSelected).Select(o => o.no.ToString()).ToArray()));
                sb.Append("]}");
            }
            sb.Append("}");
            service.requestObject.param.Add("answer", sb.ToString());

            service.onRecieveResponse += delegate (ProtocolService.ProtocolServiceBase response)
            {
                var param = response.responseObject.param;

                // メッセージ
                System.Object obj;
                // A msg is shown whether or not the send succeeded.
                if (param.TryGetValue("msg", out obj)) {
                    Alert.cautionDesc = obj.ToString();
                    MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, null);
                }

                // 成功
                if (param.TryGetValue("error", out obj) == false || int.Parse(obj.ToString()) == 0) {
                    // ミッション一覧のアイテムの達成率を100%にしておく
                    this.bootParam.item.data.get_flg = true;
                    this.bootParam.item.data.rate = 100;
                    this.bootParam.item.data.progress = "1/1";
                    this.bootParam.item.Reload();
                    // The screen closes only on success; a non-zero error leaves it open.
                    this.OnExecuteClose();
                }
            };
            ProtocolManager.Request(service);
        }
    }
}
