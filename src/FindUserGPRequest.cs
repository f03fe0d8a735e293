/// <summary>
/// Server request that looks up a user by id for the Google Play friend search.
/// </summary>
public class FindUserGPRequest : IXmlRpcRequest
{
    public int UserId;

    public XmlRpcHandler.RequestType RequestType
    {
        get
        {
            return XmlRpcHandler.RequestType.FindUserGP;
        }
    }

    public string XmlRequest
    {
        get
        {
            return XmlRpcHandler.GenerateMethod("FindUserGP", UserId);
        }
    }
}
