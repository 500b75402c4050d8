/// <summary>
/// Maps a ProtocolResultCode to a Japanese message, called as an extension, e.g. code.msg(). Some
/// codes have no case, such as None, RequestTimeout or SessionTimeout. These, and
/// FailedParseUniCodeResponse, whose case only breaks, all return the unknown-error default text.
/// </summary>
public static class ProtocolResultCodeExt
{
    public static string msg(this ProtocolResultCode type)
    {
        string text = "不明なエラー";
        switch (type)
        {
            case ProtocolResultCode.ServerError:                text = "サーバーでエラーが発生しました"; break;
            case ProtocolResultCode.SessionError:               text = "セッションエラー"; break;
            case ProtocolResultCode.Maintenance:                text = "メンテナンス中"; break;
            case ProtocolResultCode.InvalidVersion:             text = "最新バージョンのクライアントがあります"; break;
            case ProtocolResultCode.PlatformError:              text = "プラットフォームエラー"; break;
            case ProtocolResultCode.AuthError:                  text = "認証エラー（無効なユーザーです）"; break;
            case ProtocolResultCode.FailedParseRequest:         text = "不正なリクエスト"; break;
            case ProtocolResultCode.FailedConnection:           text = "接続に失敗しました"; break;
            case ProtocolResultCode.FailedCommunication:        text = "通信に失敗しました"; break;
            case ProtocolResultCode.FailedParseResponse:        text = "不正なレスポンス"; break;
            case ProtocolResultCode.FailedParseUniCodeResponse: break;
        }
        return text;
    }
}
