/*
 * An XML-RPC response that receives raw response text, then executes or reports debug info against
 * its parent request.
 */
using System;

public interface IXmlRpcResponse
{
    XmlRpcHandler.RequestType RequestType { get; }
    String Error { get; }
	void SetResponse(String response);
	void Execute(IXmlRpcRequest parentRequest);
	void GetDebugInfo(IXmlRpcRequest parentRequest, out String info);
}
