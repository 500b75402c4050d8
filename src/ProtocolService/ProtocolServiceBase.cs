/*
 * Defines what CoRequest needs from a request: a URL path, request and response objects, result
 * fields, flags, and the callbacks for success and failure. CoRequest fills resultCode, errorCode
 * and errorMessage, then calls RecieveResponse or RecieveResponseError. Each of these forwards the
 * service to its delegate when one is set.
 */
using UnityEngine;

namespace ProtocolService
{
    public abstract class ProtocolServiceBase
    {
        public delegate void OnRecieveResponse(ProtocolServiceBase service);

        public abstract    string           url { get; set; }                        // リクエストURL
        /// <summary>
        /// Keeps the default server error text until CoRequest sets a specific one.
        /// </summary>
        public             string           errorCode = ErrorCode.SERVER_DEFAULT_ERROR.ToText();
        public             ProtocolResultCode resultCode;
        public             string           errorMessage;
        public abstract    ProtocolRequest    requestObject { get; }                 // リクエスト格納オブジェクト
        public abstract    ProtocolResponse   responseObject { get; set; }           // レスポンス格納オブジェクト

        /// <summary>
        /// Both defaults bind to ApplicationManager's handlers when the service is constructed.
        /// Callers add their own with +=, which then run after the default.
        /// </summary>
        public             OnRecieveResponse  onRecieveResponse = MonoSingleton<ApplicationManager>.instance.OnRecieveResponse;// 受信コールバック
        public             OnRecieveResponse  onRecieveResponseError = MonoSingleton<ApplicationManager>.instance.OnRecieveResponseError;// エラー受信コールバック
        public             bool               isLoading = true;                      // ローディング中にするかどうか
        public             bool               isNavigation = true;
        public             bool               isStatus = true;                       // ステータスコードのチェックをするかどうか
        /// <summary>
        /// Stays true unless Request routes the service through the version hold.
        /// </summary>
        public             bool               isRawRequest = true;
		public             GameObject         messageReceiver;                       // メッセージを受け取るGameObject
		public             string             onClosedStatusErrorDialog;
		/// <summary>
		/// CoRequest polls this while waiting and before callbacks. Setting it stops the send or
		/// suppresses the callbacks.
		/// </summary>
		public             bool               isCancel;                              // キャンセルフラグ

        /// <summary>
        /// 受信レスポンス
        /// </summary>
        public void RecieveResponse()
        {
            if (onRecieveResponse != null)
            {
                onRecieveResponse(this);
            }
        }

        /// <summary>
        /// 受信エラー
        /// </summary>
        public void RecieveResponseError()
        {
            if (onRecieveResponseError != null)
            {
                onRecieveResponseError(this);
            }
        }
    }
}
