/// <summary>
/// Server request for a user's scores on the levels from LevelFrom to LevelTo.
/// </summary>
public class GetRangeLevelsProgressRequest : IXmlRpcRequest
{
    public int UserId;
    public int LevelFrom;
    public int LevelTo;

    public XmlRpcHandler.RequestType RequestType
    {
        get
        {
            return XmlRpcHandler.RequestType.GetRangeLevelsProgress;
        }
    }

    public string XmlRequest
    {
        get
        {
            return XmlRpcHandler.GenerateMethod("GetRangeLevelsProgress", UserId, LevelFrom, LevelTo);
        }
    }
}
