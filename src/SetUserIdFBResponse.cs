/// <summary>
/// Server answer to SetUserIdFB: success or an error.
/// </summary>
public class SetUserIdFBResponse : XmlRpcResponseBase
{
    public SetUserIdFBResponse() : base(XmlRpcHandler.RequestType.SetUserIdFB)
    {
    }
}
