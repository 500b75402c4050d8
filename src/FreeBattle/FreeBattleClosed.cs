/*
 * Shows the entry screen for a closed tournament and lets the player type a numeric code to join
 * it. OnActive fills the entry panel from parent and battleData. OnEnterCode swaps in the keypad
 * panel, where OnPressNumber builds number and UpdateNumber copies it onto the digit labels and
 * enables OK once every slot is filled. OnPressOk asks for confirmation, and a "yes" sends the
 * code to the server. OnReceiveProtocol then either stores the returned tournament id and offers a
 * jump to the tournament scene, or shows an error message.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FreeBattle
{
    public class FreeBattleClosed : BattlePanel
    {
        [SerializeField] private AssetBundleLoader loader;
        [SerializeField] private GameObject entryPanel;
        [SerializeField] private GameObject codePanel;
        [SerializeField] private List<UILabel> numbers = new List<UILabel>();
        [SerializeField] private UITexture eventTexture;
        [SerializeField] private UILabel titleLable;
        [SerializeField] private UILabel infoLable;
        [SerializeField] private Commons.LongTap okButton;
        [SerializeField] private UIPopup findConfirmPopup;
        [SerializeField] private ErrorPopup messagePopup;
        [SerializeField] private UILabel titleLabel;
        [SerializeField] private UILabel roomNoLabel;

        private string number = string.Empty;
        /// <summary>
        /// Tournament id from the server. It is set only by a successful reply and read by
        /// OnTournament when the scene changes.
        /// </summary>
        private string closedID = string.Empty;

        public override bool IsReady()
        {
            return true;
        }

        public override void OnActive()
        {
            entryPanel.gameObject.SetActive(true);
            codePanel.gameObject.SetActive(false);

            eventTexture.mainTexture = parent.closedTexture;
            // MakePixelPerfect resizes the widget to the texture's own pixel size, so the image is
            // not stretched to the widget's previous dimensions.
            eventTexture.MakePixelPerfect();

            titleLable.text = battleData.closedTitle;
            infoLable.text = battleData.closedInfo;
        }

        public void OnEnterCode()
        {
            entryPanel.gameObject.SetActive(false);
            codePanel.gameObject.SetActive(true);
            number = string.Empty;
            UpdateNumber();
        }

        private void UpdateNumber()
        {
            // Each label shows one digit, and surplus labels are blanked. With six labels and
            // number "123", labels 0 to 2 show 1, 2 and 3, labels 3 to 5 are empty, and OK stays
            // disabled until three more digits are entered.
            for (int i = 0; i < numbers.Count; ++i)
            {
                if (i < number.Length)
                {
                    numbers[i].text = number[i].ToString();
                }
                else
                {
                    numbers[i].text = string.Empty;
                }
            }

            okButton.isEnabled = number.Length >= numbers.Count;
        }

        /// <summary>
        /// The key is identified by the pressed GameObject's name. Digits append only while a slot
        /// is free, "bs" drops the last digit and "clear" empties the entry. Any other name is
        /// ignored, and UpdateNumber runs only when number actually changes.
        /// </summary>
        public void OnPressNumber(GameObject go)
        {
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
                    if (number.Length < numbers.Count)
                    {
                        number += go.name;
                        UpdateNumber();
                    }
                    break;
                case "bs":
                    if (number.Length > 0)
                    {
                        number = number.Substring(0, number.Length - 1);
                        UpdateNumber();
                    }
                    break;
                case "clear":
                    if (number.Length > 0)
                    {
                        number = string.Empty;
                        UpdateNumber();
                    }
                    break;
                default:
                    break;
            }
        }

        public void OnPressOk()
        {
            titleLabel.text = Localization.Get("FREE_BTL_SEND_CODE");
            roomNoLabel.text = number;
            findConfirmPopup.Show(OnConfirmClosed);
        }

        private void OnConfirmClosed(object obj)
        {
            if (obj != null && obj.ToString() == "yes")
            {
                // Cleared before the request so that a tournament id from an earlier attempt
                // cannot survive a reply that carries no tid.
                closedID = string.Empty;
                ProtocolService.DefaultService service = new ProtocolService.DefaultService();
                service.url = "tournament/closed/";
                service.onRecieveResponse += OnReceiveProtocol;
                // Parsing drops leading zeros, so an entry of "000123" is sent as "123".
                service.request.param.Add("id", long.Parse(number).ToString());
                service.isLoading = false;
                ProtocolManager.Request(service);
                MonoSingleton<SceneManager>.instance.ShowLoading();
            }
        }

        public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
        {
            MonoSingleton<SceneManager>.instance.HideLoading();

            // The entry is cleared whatever the outcome, so a retry starts from an empty keypad.
            if (number.Length > 0)
            {
                number = string.Empty;
                UpdateNumber();
            }

            object obj;
            // Entry counts as done only when status is "1" and a non-empty tid is present. Every
            // other response falls through to the error popup below.
            if (service.responseObject.param.TryGetValue("status", out obj))
            {
                if (obj.ToString() == "1")
                {
                    if (service.responseObject.param.TryGetValue("tid", out obj))
                    {
                        closedID = obj.ToString();
                    }

                    if (!string.IsNullOrEmpty(closedID))
                    {
                        messagePopup.Show(Localization.Get("FREE_BTL_DONE_ENTRY"), OnTournament);
                        return;
                    }
                }
            }

            // A "msg" string from the server replaces the localized default text.
            string errorMessage = Localization.Get("FREE_BTL_CANT_ENTRY");
            if (service.responseObject.param.TryGetValue("msg", out obj))
            {
                errorMessage = obj.ToString();
            }
            messagePopup.Show(errorMessage);
        }

        private void OnTournament(object param)
        {
            MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Tournament, closedID);
        }
    }
}
