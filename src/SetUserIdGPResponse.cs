/// <summary>
/// Server answer to SetUserIdGP: success or an error.
/// </summary>
public class SetUserIdGPResponse : XmlRpcResponseBase
{
    public SetUserIdGPResponse() : base(XmlRpcHandler.RequestType.SetUserIdGP)
    {
    }
}
