/// <summary>
/// Server answer to UseKeys: success, or an error where the user has too few keys.
/// </summary>
public class UseKeysResponse : XmlRpcResponseBase
{
    public UseKeysResponse() : base(XmlRpcHandler.RequestType.UseKeys)
    {
    }
}
