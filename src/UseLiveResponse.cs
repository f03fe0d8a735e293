/// <summary>
/// Server answer to UseLive: success or an error.
/// </summary>
public class UseLiveResponse : XmlRpcResponseBase
{
    public UseLiveResponse() : base(XmlRpcHandler.RequestType.UseLive)
    {
    }
}
