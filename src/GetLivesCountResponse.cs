/// <summary>
/// Server answer to GetLivesCount; nothing in it is read.
/// </summary>
public class GetLivesCountResponse : XmlRpcResponseBase
{
    public GetLivesCountResponse() : base(XmlRpcHandler.RequestType.GetLivesCount)
    {
    }
}
