/*
 * Holds the parameter map that CoRequest extends with a header and packs as the body.
 */
using System.Collections.Generic;

/// <summary>
/// リクエスト本体
/// </summary>
public class ProtocolRequest
{
    public Dictionary<string, object> param = new Dictionary<string, object>();
}
