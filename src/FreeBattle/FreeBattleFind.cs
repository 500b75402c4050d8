/*
 * Lets the player type a fixed-length room number on a keypad and join that free-battle room.
 * OnPressNumber collects digits in number, and UpdateNumber mirrors them onto the labels.
 * OnPressOk opens a confirmation popup, and a "yes" sends the number to the room-entry endpoint.
 * The response is parsed into roomData before the panel switches to the room content.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FreeBattle
{
    public class FreeBattleFind : BattlePanel
    {
        [SerializeField] private AssetBundleLoader loader;
        [SerializeField] private List<UILabel> numbers = new List<UILabel>();
        [SerializeField] private Commons.LongTap okButton;
        [SerializeField] private UIPopup findConfirmPopup;
        [SerializeField] private UILabel titleLabel;
        [SerializeField] private UILabel roomNoLabel;

        private string number = string.Empty;

        public override bool IsReady()
        {
            return true;
        }

        public override void OnActive()
        {
            // Every activation starts with an empty entry and a disabled OK button.
            number = string.Empty;
            UpdateNumber();
        }

        private void UpdateNumber()
        {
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
            // OK needs every slot filled and a value above zero. With six labels, "000000" parses
            // to 0 and keeps OK disabled, while "000120" enables it. The length test comes first,
            // so int.Parse only runs on a full-length string.
            okButton.isEnabled = ((number.Length >= numbers.Count) && (int.Parse(number) > 0));
        }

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
            titleLabel.text = Localization.Get("FREE_BTL_ROOM_NO");
            roomNoLabel.text = number;
            findConfirmPopup.Show(OnConfirmClosed);
        }

        private void OnConfirmClosed(object obj)
        {
            if (obj != null && obj.ToString() == "yes")
            {
                ProtocolService.DefaultService service = new ProtocolService.DefaultService();
                service.url = "freebattle/room/in/";
                service.onRecieveResponse += OnReceiveFindProtocol;
                // Parsing drops leading zeros, so "000120" is sent as "120".
                service.request.param.Add("no", int.Parse(number).ToString());
                service.isLoading = false;
                ProtocolManager.Request(service);
                MonoSingleton<SceneManager>.instance.ShowLoading();
            }
        }

        public void OnReceiveFindProtocol(ProtocolService.ProtocolServiceBase service)
        {
            MonoSingleton<SceneManager>.instance.HideLoading();

            // The response is parsed without checking its status here. The room content receives
            // whatever status the server returned.
            roomData = new BattleRoomData(service.responseObject.param);
            SetContent(CONTENT.ROOM);
        }
    }
}
