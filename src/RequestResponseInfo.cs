/// <summary>
/// A sent request with the response it got. ErrorMessage holds a network error, in which case the
/// response was not parsed.
/// </summary>
public class RequestResponseInfo
{
    public RequestResponseInfo(IXmlRpcRequest request, IXmlRpcResponse response)
    {
        Request = request;
        Response = response;
    }

    public IXmlRpcRequest Request { get; private set; }
    public IXmlRpcResponse Response { get; private set; }
    public string ErrorMessage { get; set; }

    public bool NoErrors
    {
        get
        {
            return string.IsNullOrEmpty(ErrorMessage) && Response != null && string.IsNullOrEmpty(Response.Error);
        }
    }

    public void GetDebugInfo(out string info)
    {
        Response.GetDebugInfo(Request, out info);
    }

    public void Execute()
    {
        Response.Execute(Request);
    }
}
