/// <summary>
/// Server answer to SetUserIdIG: success or an error.
/// </summary>
public class SetUserIdIGResponse : XmlRpcResponseBase
{
    public SetUserIdIGResponse() : base(XmlRpcHandler.RequestType.SetUserIdIG)
    {
    }
}
