/*
 * Numeric keypad panel for entering a room number and sending it to the server. Pressed digits
 * build up in number until it holds one digit per label slot. UpdateNumber copies the digits into
 * the labels and enables the OK button only when every slot is filled. OK opens a confirmation
 * popup, and a "yes" answer sends the number as the id and shows a loading indicator. The response
 * hides the indicator, clears the input and shows any message the server returned.
 */
using System.Collections.Generic;
using Commons;
using ProtocolService;
using UnityEngine;

namespace FreeBattle
{
    /// <summary>
    /// フレンドバトルルーム予約UIのクラス
    /// </summary>
    public class FreeBattleSubscribe : BattlePanel
    {
        /// <summary>
        /// 入力する番号のラベル
        /// </summary>
        [SerializeField]
        private List<UILabel> numbers = new List<UILabel>();

        /// <summary>
        /// 決定ボタン
        /// </summary>
        [SerializeField]
        private LongTap okButton;

        /// <summary>
        /// 確認画面のポップアップ
        /// </summary>
        [SerializeField]
        private UIPopup findConfirmPopup;

        /// <summary>
        /// エラーポップアップ
        /// </summary>
        [SerializeField]
        private ErrorPopup messagePopup;

        /// <summary>
        /// 確認画面のタイトル
        /// </summary>
        [SerializeField]
        private UILabel titleLabel;

        /// <summary>
        /// 確認画面の部屋番号
        /// </summary>
        [SerializeField]
        private UILabel roomNoLabel;

        /// <summary>
        /// アセットバンドル
        /// </summary>
        [SerializeField]
        private AssetBundleLoader loader;

        /// <summary>
        /// 入力されている番号
        /// </summary>
        private string number = string.Empty;

        public override bool IsReady()
        {
            // The panel needs no loading, so it always reports ready.
            return true;
        }

        public override void OnActive()
        {
            // Each activation starts again from an empty input.
            number = string.Empty;
            UpdateNumber();
        }

        /// <summary>
        /// 入力されている番号を画面上に反映していく
        /// </summary>
        private void UpdateNumber()
        {
            // Each label shows the digit at its position or is blanked. For example, with six
            // labels and number "123", the first three labels show 1, 2 and 3, the last three are
            // empty, and OK stays disabled.
            for (var i = 0; i < this.numbers.Count; ++i)
            {
                if (i < number.Length)
                {
                    this.numbers[i].text = this.number[i].ToString();
                }
                else
                {
                    this.numbers[i].text = string.Empty;
                }
            }
            // OnPressNumber caps the length at the label count, so this is true only when every
            // slot is filled.
            this.okButton.isEnabled = number.Length >= this.numbers.Count;
        }

        /// <summary>
        /// 番号入力ボタンを押した時の処理
        /// </summary>
        /// <param name="go">押したボタンの<see cref="GameObject"/></param>
        public void OnPressNumber(GameObject go)
        {
            // The button's GameObject name selects the action. Names other than the ten digits,
            // "bs" and "clear" do nothing.
            switch (go.name)
            {
                case "0":
                case "1":
                case "2":
                case "3":
                case "4":
                case "5":
                case "6":
                case "7":
                case "8":
                case "9":
                    {
                        // Digits pressed after all slots are full are ignored.
                        if (this.number.Length < this.numbers.Count)
                        {
                            this.number += go.name;

                            UpdateNumber();
                        }
                    }
                    break;
                case "bs":
                    {
                        // Backspace on an empty input does nothing.
                        if (this.number.Length > 0)
                        {
                            this.number = this.number.Substring(0, this.number.Length - 1);

                            UpdateNumber();
                        }
                    }
                    break;
                case "clear":
                    {
                        // Clear redraws only when there was something to clear.
                        if (this.number.Length > 0)
                        {
                            this.number = string.Empty;
                            UpdateNumber();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// 決定ボタンを押した時の処理
        /// <para>確認画面を表示させる</para>
        /// </summary>
        public void OnPressOk()
        {
            // ポップ表示
            this.titleLabel.text = Localization.Get("FREE_BTL_ROOM_SEND_NO");
            // The number is shown exactly as typed, leading zeros included.
            this.roomNoLabel.text = this.number;
            this.findConfirmPopup.Show(this.OnConfirmClosed);
        }

        /// <summary>
        /// 確認ポップアップが閉じた時の処理
        /// <para>「yes」が帰ってきたら、フレンドバトルルームを予約する</para>
        /// </summary>
        /// <param name="obj"><see cref="UIPopup"/>の返り値</param>
        private void OnConfirmClosed(object obj)
        {
            // Any other result, including null, closes the confirmation without sending anything.
            if (obj != null && obj.ToString() == "yes")
            {
                {
                    var service = new DefaultService();
                    service.url = "present/subscribe/";

                    service.onRecieveResponse += this.OnReceiveProtocol;
                    // Parsing to long and formatting it back drops leading zeros. For example,
                    // "000123" is sent as "123". The input holds keypad digits only.
                    service.request.param.Add("id", long.Parse(this.number).ToString());
                    // The protocol's own loading is off, and the scene loading indicator is shown
                    // right after the request instead. OnReceiveProtocol hides it again.
                    service.isLoading = false;
                    ProtocolManager.Request(service);
                }
                MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
            }
        }

        /// <summary>
        /// フレンドバトルルームを予約した後に返ってきたレスポンスを受け取った時に呼ばれる処理
        /// </summary>
        /// <param name="service"></param>
        public void OnReceiveProtocol(ProtocolServiceBase service)
        {
            MonoSingleton<SceneManager>.instance.HideLoading(0.0f, false);
            // The input is cleared after any response, whatever the server answered.
            if (this.number.Length > 0)
            {
                this.number = string.Empty;
                this.UpdateNumber();
            }
            object msg;
            // A popup is shown only when the response carries a "msg" entry.
            if (service.responseObject.param.TryGetValue("msg", out msg))
            {
                messagePopup.Show(msg.ToString(), null);
            }
        }
    }
}
