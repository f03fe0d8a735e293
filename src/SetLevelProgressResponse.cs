/// <summary>
/// Server answer to SetLevelProgress: success or an error.
/// </summary>
public class SetLevelProgressResponse : XmlRpcResponseBase
{
    public SetLevelProgressResponse() : base(XmlRpcHandler.RequestType.SetLevelProgress)
    {
    }
}
