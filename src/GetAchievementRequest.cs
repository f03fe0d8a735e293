/// <summary>
/// Server request for a user's progress on one achievement.
/// </summary>
public class GetAchievementRequest : IXmlRpcRequest
{
    public int UserId;
    public int AchievementId;

    public XmlRpcHandler.RequestType RequestType
    {
        get
        {
            return XmlRpcHandler.RequestType.GetAchievement;
        }
    }

    public string XmlRequest
    {
        get
        {
            return XmlRpcHandler.GenerateMethod("GetAchievement", UserId, AchievementId);
        }
    }
}
