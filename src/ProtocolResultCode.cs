/// <summary>
/// How a request ended. None is success; the server's header status maps onto these
/// (ProtocolManager.GetResultCode), the others are found on the client side.
/// </summary>
public enum ProtocolResultCode
{
	None,
	ServerError,
	SessionError,
	SessionTimeout,
	InvalidVersion,
	InvalidDataVersion,
	PlatformError,
	AuthError,
	Busy,
	Cancel,
	Confirm,
	Maintenance,
	StatusError,
	NotFoundMasterData,
	FailedLoadAssetBundle,
	AssetTimeout,
	RequestTimeout,
	FailedParseRequest,
	FailedConnection,
	FailedCommunication,
	FailedParseResponse,
	FailedParseUniCodeResponse,
}
