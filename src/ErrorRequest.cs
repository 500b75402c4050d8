/// <summary>
/// メンテナンスとバージョンとネットワーク不通
/// </summary>
public class ErrorRequest
{
    /// <summary>
    /// Service whose request produced the maintenance, version or network error.
    /// </summary>
    public ProtocolService.ProtocolServiceBase service;
}
