using System.Collections.Generic;

/// <summary>
/// Server answer to GetProgress: a struct with the user's last level and keys.
/// </summary>
public class GetProgressResponse : XmlRpcResponseBase
{
    public GetProgressResponse() : base(XmlRpcHandler.RequestType.GetProgress)
    {
    }

    public int LastLevelId { get; private set; }
    public int Keys { get; private set; }

    protected override void ReadValue(object value)
    {
        var progress = (Dictionary<string, object>)value;
        LastLevelId = (int)progress["LastLevelId"];
        Keys = (int)progress["Keys"];
    }
}
