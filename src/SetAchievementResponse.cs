/// <summary>
/// Server answer to SetAchievement: success or an error.
/// </summary>
public class SetAchievementResponse : XmlRpcResponseBase
{
    public SetAchievementResponse() : base(XmlRpcHandler.RequestType.SetAchievement)
    {
    }
}
