/*
 * Wraps a SocketIO component for the chat connection and sends chat messages either over that
 * socket or through an HTTP API request. Awake sets the socket URL from system settings, so it has
 * to run before Connect. Handlers are registered by event name, and OnSendMessage filters, escapes
 * and routes each outgoing message. Sending needs a live socket even on the HTTP path, and
 * destroying the object closes the connection.
 */
using UnityEngine;
using System;


namespace Commons {
    /// <summary>
    /// チャットAPI管理クラス（SocketIOのラッパー）
    /// チャット機能のApiAPIとサーバAPIは別物であり
    ///　このクラスはチャットAPIを管理するクラス
    /// サーバAPIはApiManageを使用する
    /// </summary>
    class ChatApiManager : MonoBehaviour {
        [SerializeField]
        private SocketIO.SocketIOComponent socket;

        private void Awake() {
            socket.url = MonoSingleton<SystemSetting>.instance.chaturl;
        }

        /// <summary>
        /// サーバAPIのイベントコールバックメソッドをセットする
        /// </summary>
        /// <param name="eventName">イベント名</param>
        /// <param name="callback">コールバックメソッド</param>
        internal void SetEventCallback(string eventName,Action<SocketIO.SocketIOEvent> callback) {
            // An empty event name or a null callback is ignored without error.
            if(!string.IsNullOrEmpty(eventName) && callback != null) {
                socket.On(eventName,callback);
            }
        }

        /// <summary>
        /// チャットサーバへのコネクト
        /// </summary>
        internal void Connect() {
            socket.Connect();
        }

        /// <summary>
        /// サーバAPIのイベント通知
        /// </summary>
        /// <param name="eventName">イベント名</param>
        /// <param name="sendData">イベント通知パラメータ</param>
        internal void Emit(string eventName, System.Collections.Generic.Dictionary<string,string> sendData = null) {
            // With no data the event is sent without a payload; otherwise the string dictionary is
            // wrapped as a JSON object.
            if(sendData == null) {
               socket.Emit(eventName);
            } else {

               socket.Emit(eventName,new JSONObject(sendData));
            }

        }

        /// <summary>
        /// チャットメッセージ送信
        /// </summary>
        /// <param name="text">送信メッセージ</param>
        /// <param name="eventName">イベント名</param>
        /// <param name="apiUrl">APIのURL</param>
        /// <param name="requestParams">レクエストパラメータ</param>
        /// <param name="successCallback">成功時のコールバック</param>
        /// <param name="connectionFailureCallback">接続失敗時のコールバック</param>
        internal void OnSendMessage(string text, string eventName, string apiUrl, System.Collections.Generic.Dictionary<string, string> requestParams = null, Action successCallback = null, Action connectionFailureCallback = null) {
            // NGワードのチェック
            if (MonoSingleton<DataManager>.instance.FindNGWord(text)) {
                Alert.cautionDesc = Localization.Get("CMN_CANT_SAY_NG_WORD");
                MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
                return;
            }
            string sendMessage = text;
            // 改行コードを置換
            sendMessage = sendMessage.Replace(Environment.NewLine, "[rn]");
            sendMessage = sendMessage.Replace("\r\n", "[rn]").Replace("\r", "[rn]").Replace("\n", "[rn]");
            // Backslashes are doubled before quotes are escaped, so the backslash added in front
            // of a quote is not doubled again. A quote becomes one backslash plus the quote, not
            // three backslashes plus the quote.
            sendMessage = sendMessage.Replace("\\", "\\\\").Replace("\"", "\\\"");

            // The stamp id is taken from the raw text, not from the escaped message.
            long stampId = ChatStampUtility.GetValidStampMid(text);

            if (socket.IsConnected) {
                if (MonoSingleton<SystemSetting>.instance.isUseChatAPI) {
                    // チャットAPIで送信
                    ProtocolService.DefaultService service = new ProtocolService.DefaultService();
                    service.url = apiUrl;
                    service.request.param.Add("msg", sendMessage);
                    service.request.param.Add("stamp", stampId);
                    if (requestParams != null) {
                        foreach (var key in requestParams.Keys) {
                            service.request.param.Add(key, requestParams[key]);
                        }
                    }
                    service.onRecieveResponse += response => {
                        System.Collections.Generic.IDictionary<string, object> param = response.responseObject.param;
                        object resultCode;
                        // The status code defaults to 100 when the response has no status, and 100
                        // matches none of the handled codes, so nothing is shown. Code 0 runs the
                        // success callback, 1 shows the NG word alert and 2 shows the
                        // stamp-not-owned alert.
                        int code = 100;
                        if (param.TryGetValue("status", out resultCode)) {
                            code = int.Parse(resultCode.ToString());
                        }
                        if (code == 0) {
                            if (successCallback != null) {
                                successCallback();
                            }
                        } else if (code == 1) {
                            Alert.cautionDesc = Localization.Get("CMN_CANT_SAY_NG_WORD");
                            MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
                        } else if (code == 2) {
                            Alert.cautionDesc = Localization.Get("CMN_CANT_SEND_NO_OWN_STAMP");
                            MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
                        }
                    };
                    ProtocolManager.Request(service);
                }
             else {
                    // socket.ioのemitメソッドを使用してメッセージを送信
                    var name = eventName;
                    var Data = new System.Collections.Generic.Dictionary<string, string>();
                    Data.Add("text", sendMessage);
                    Data.Add("stamp", stampId.ToString());
                    // Success is reported right after the emit, without waiting for any reply from
                    // the chat server.
                    Emit(name, Data);
                    if (successCallback != null) {
                        successCallback();
                    }

                }
            } else {
                // When disconnected, the message is dropped: the failure callback runs and a
                // reconnect is started, but the text is not kept for resending.
                if (connectionFailureCallback != null) {
                    connectionFailureCallback();
                }
                socket.Connect();
            }

            }
        /// <summary>
        /// チャットサーバとの通信を閉じる
        /// </summary>
        internal void Close() {
            // Close only acts on an assigned and connected socket, so calling it twice or before
            // connecting leaves the socket untouched.
            if(socket != null) {
                if(socket.IsConnected) {
                   socket.Close();
                }
            }
        }

        private void OnDestroy() {
            Close();
        }
    }
}
