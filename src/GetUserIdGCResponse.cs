/// <summary>
/// Server answer to GetUserIdGC; nothing in it is read.
/// </summary>
public class GetUserIdGCResponse : XmlRpcResponseBase
{
    public GetUserIdGCResponse() : base(XmlRpcHandler.RequestType.GetUserIdGC)
    {
    }
}
