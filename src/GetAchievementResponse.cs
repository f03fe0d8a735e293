using System.Collections.Generic;

/// <summary>
/// Server answer to GetAchievement: a struct with the achievement's arrived flag and progress.
/// </summary>
public class GetAchievementResponse : XmlRpcResponseBase
{
    public GetAchievementResponse() : base(XmlRpcHandler.RequestType.GetAchievement)
    {
    }

    public bool IsArrived { get; private set; }
    public string Progress { get; private set; }

    protected override void ReadValue(object value)
    {
        var achievement = (Dictionary<string, object>)value;
        IsArrived = (bool)achievement["IsArrived"];
        Progress = (string)achievement["Progress"];
    }
}
