/// <summary>
/// Server answer to FindUserGC; nothing in it is read.
/// </summary>
public class FindUserGCResponse : XmlRpcResponseBase
{
    public FindUserGCResponse() : base(XmlRpcHandler.RequestType.FindUserGC)
    {
    }
}
