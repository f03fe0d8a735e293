/// <summary>
/// Server answer to SetProgress: success or an error.
/// </summary>
public class SetProgressResponse : XmlRpcResponseBase
{
    public SetProgressResponse() : base(XmlRpcHandler.RequestType.SetProgress)
    {
    }
}
