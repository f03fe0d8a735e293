/*
 * An XML-RPC request, given as its request type plus the XML request text.
 */
using System;

public interface IXmlRpcRequest
{
	XmlRpcHandler.RequestType RequestType { get; }
	String XmlRequest { get; }
}
