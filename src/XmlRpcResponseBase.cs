using System.Collections.Generic;

/// <summary>
/// A server answer. SetResponse parses the reply with XmlRpcHandler and hands its value to
/// ReadValue; a fault (a reply with no value) or a reply that doesn't parse sets Error instead.
/// </summary>
public abstract class XmlRpcResponseBase : IXmlRpcResponse
{
    private string _response;

    protected XmlRpcResponseBase(XmlRpcHandler.RequestType requestType)
    {
        RequestType = requestType;
    }

    public XmlRpcHandler.RequestType RequestType { get; private set; }
    public string Error { get; private set; }

    public void SetResponse(string response)
    {
        _response = response;
        List<object> values = XmlRpcHandler.ParseResponse(response);
        if (values == null || values.Count == 0)
        {
            Error = "The server answered with a fault or with a reply that doesn't parse";
            return;
        }

        ReadValue(values[0]);
    }

    /// <summary>
    /// Reads the members that callers use; answers that carry nothing but success read nothing.
    /// </summary>
    protected virtual void ReadValue(object value)
    {
    }

    /// <summary>
    /// The callers act on the response themselves, so nothing is left to do here.
    /// </summary>
    public void Execute(IXmlRpcRequest parentRequest)
    {
    }

    public void GetDebugInfo(IXmlRpcRequest parentRequest, out string info)
    {
        info = string.Format("{0}\n{1}", parentRequest.XmlRequest, _response);
    }
}
