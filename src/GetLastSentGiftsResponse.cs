using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Server answer to GetLastSentGifts: an array of the gifts the user sent, each a struct with the
/// fields of GiftInfo.
/// </summary>
public class GetLastSentGiftsResponse : XmlRpcResponseBase
{
    public class GiftInfo
    {
        public int ReceiverId;
        public DateTime SentDate;
        public Gift.GiftType GiftType;
    }

    public GetLastSentGiftsResponse() : base(XmlRpcHandler.RequestType.GetLastSentGifts)
    {
    }

    public IEnumerable<GiftInfo> SentGifts { get; private set; }

    protected override void ReadValue(object value)
    {
        SentGifts = ((List<object>)value).Cast<Dictionary<string, object>>().Select(x => new GiftInfo
        {
            ReceiverId = (int)x["ReceiverId"],
            SentDate = (DateTime)x["SentDate"],
            GiftType = (Gift.GiftType)(int)x["GiftType"]
        }).ToList();
    }
}
