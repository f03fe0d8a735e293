/// <summary>
/// Server request that spends a user's keys on the gate of a level.
/// </summary>
public class UseKeysRequest : IXmlRpcRequest
{
    public int UserId;
    public int KeysCount;
    public int GateLevelId;

    public XmlRpcHandler.RequestType RequestType
    {
        get
        {
            return XmlRpcHandler.RequestType.UseKeys;
        }
    }

    public string XmlRequest
    {
        get
        {
            return XmlRpcHandler.GenerateMethod("UseKeys", UserId, KeysCount, GateLevelId);
        }
    }
}
