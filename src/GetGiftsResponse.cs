using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Server answer to GetGifts: an array of the gifts the user received, each a struct with the
/// fields of GiftInfo.
/// </summary>
public class GetGiftsResponse : XmlRpcResponseBase
{
    public class GiftInfo
    {
        public int GiftId;
        public int GiftType;
        public bool IsWarned;
        public int SenderId;
        public DateTime SentDate;
    }

    public GetGiftsResponse() : base(XmlRpcHandler.RequestType.GetGifts)
    {
    }

    public IEnumerable<GiftInfo> Gifts { get; private set; }

    protected override void ReadValue(object value)
    {
        Gifts = ((List<object>)value).Cast<Dictionary<string, object>>().Select(x => new GiftInfo
        {
            GiftId = (int)x["GiftId"],
            GiftType = (int)x["GiftType"],
            IsWarned = (bool)x["IsWarned"],
            SenderId = (int)x["SenderId"],
            SentDate = (DateTime)x["SentDate"]
        }).ToList();
    }
}
