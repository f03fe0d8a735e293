/// <summary>
/// Server answer to SetUserIdGC: success or an error.
/// </summary>
public class SetUserIdGCResponse : XmlRpcResponseBase
{
    public SetUserIdGCResponse() : base(XmlRpcHandler.RequestType.SetUserIdGC)
    {
    }
}
