/// <summary>
/// Server request that stores a user's progress on one achievement.
/// </summary>
public class SetAchievementRequest : IXmlRpcRequest
{
    public int UserId;
    public int AchievementId;
    public bool IsArrived;
    public string Progress;

    public XmlRpcHandler.RequestType RequestType
    {
        get
        {
            return XmlRpcHandler.RequestType.SetAchievement;
        }
    }

    public string XmlRequest
    {
        get
        {
            return XmlRpcHandler.GenerateMethod("SetAchievement", UserId, AchievementId, IsArrived, Progress);
        }
    }
}
