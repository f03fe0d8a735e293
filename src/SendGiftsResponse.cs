using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Server answer to SendGifts: a struct that names each receiver id and whether the gift reached it.
/// </summary>
public class SendGiftsResponse : XmlRpcResponseBase
{
    public SendGiftsResponse() : base(XmlRpcHandler.RequestType.SendGifts)
    {
    }

    public Dictionary<int, bool> SendResults { get; private set; }

    protected override void ReadValue(object value)
    {
        SendResults = ((Dictionary<string, object>)value).ToDictionary(x => int.Parse(x.Key), x => (bool)x.Value);
    }
}
