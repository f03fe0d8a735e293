/*
 * Converts between .NET values and XML-RPC text, and hands requests to XmlRpcWWWWrapper for
 * sending. An outgoing call passes from GenerateMethod to GenerateMethodDocument to
 * GenerateMethodAttribute, which recurses into sequences and uses GetXmlRpcTypeName and
 * GetXmlRpcValue to choose each scalar's tag and text. Incoming text passes from ParseResponse to
 * ParseValueNode, which dispatches on the type tag to the Parse helpers; ParseArray and
 * ParseStruct recurse back into ParseValueNode. Failure is signalled by null, or by an empty
 * string from GenerateMethod, not by exceptions. Every member is static and no state is kept.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using UnityEngine;


/// <summary>
/// Handle to create, send and recieve xmlrpc-messages.
/// </summary>
public static class XmlRpcHandler
{
	/// <summary>
	/// Read on every access, so the wrapper picks up the GAME_SERVER_URL environment variable for
	/// each request and uses the built-in default address when it is unset.
	/// </summary>
	public static string ServerHost
	{
		get
		{
			return Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? @"http://game-server.example/";
		}
	}

	/// <summary>
	/// Members take consecutive values from 0 in declaration order, so inserting one shifts every
	/// later value; each member also needs its own case in CreateResponse.
	/// </summary>
	public enum RequestType : int 
	{
		GetUserIdIG,
		GetUserIdFB,
		GetUserIdGP,
		GetUserIdGC,

		SetUserIdIG,
		SetUserIdFB,
		SetUserIdGP,
		SetUserIdGC,

		Migration,

		GetProgress,
		SetProgress,

		SetLevelProgress,
		GetLevelProgress,

		FindUserIG,
		FindUserFB,
		FindUserGP,
		FindUserGC,

		SetSkills,
		GetSkills,

		SetAchievement,
		GetAchievement,

		GetGifts,
		SendGift,
		GetLastSendedGiftTime,

		UseLive,
		UseKeys,
		GetKeysCount,
		GetLivesCount,
		SetWarnedGifts,
		GetRangeLevelsProgress,
		
		GetLastSentGifts,
		SendGifts,
	}
	
	/// <summary>
	/// Returns the serialized call, or an empty string when any argument has an unsupported type.
	/// </summary>
	public static string GenerateMethod(string methodName, params object[] attributes)
	{
		XmlDocument doc = GenerateMethodDocument(methodName, attributes);
		if (doc == null)//wrong args
		{
			return string.Empty;
		}

		// An XmlWriter writing into a StringBuilder emits an XML declaration that names utf-16 as
		// the encoding, because the target is a .NET string.
		var sb = new StringBuilder();
		using (XmlWriter writer = XmlWriter.Create(sb))
		{
			doc.Save(writer);
		}

		return sb.ToString();
	}

	/// <summary>
	/// Builds methodCall, then methodName with a server. prefix, then one param per argument in
	/// order. For example, ("getUser", 5, "ab") gives methodName server.getUser and params holding
	/// &lt;value&gt;&lt;i4&gt;5&lt;/i4&gt;&lt;/value&gt; and
	/// &lt;value&gt;&lt;string&gt;ab&lt;/string&gt;&lt;/value&gt;.
	/// </summary>
	public static XmlDocument GenerateMethodDocument(string methodName, params object[] attributes)
	{
		XmlDocument doc = new XmlDocument();
		XmlElement root = doc.CreateElement("methodCall");
		doc.AppendChild(root);

		XmlElement methodNameElement = doc.CreateElement("methodName");
		methodNameElement.InnerText = "server." + methodName;
		root.AppendChild(methodNameElement);

		XmlElement paramsElement = doc.CreateElement("params");
		root.AppendChild(paramsElement);

		foreach (var attribute in attributes)
		{
			XmlElement paramElement = doc.CreateElement("param");
			paramsElement.AppendChild(paramElement);

			// The first unsupported argument abandons the whole document, so callers get null
			// instead of a partial call.
			if (!GenerateMethodAttribute(doc, paramElement, attribute))
			{
				return null;
			}
		}
		
		return doc;
	}

	public static bool GenerateMethodAttribute(XmlDocument document, XmlElement parentElement, object attribute)
	{
		// Only sequences of reference-type elements pass this cast, such as object[], List<object>
		// or string[]. A string is IEnumerable<char> and an int[] is not covariant, so both go to
		// the scalar path, where int[] is rejected as unsupported.
		var array = attribute as IEnumerable<object>;
		if (array != null)
		{
			XmlElement valueElement = document.CreateElement("value");
			parentElement.AppendChild(valueElement);

			XmlElement arrayElement = document.CreateElement("array");
			valueElement.AppendChild(arrayElement);

			XmlElement dataElement = document.CreateElement("data");
			arrayElement.AppendChild(dataElement);

			// Each element, including a nested sequence, gets its own <value> directly under
			// <data>. Elements already written stay when a later one fails, but the caller then
			// discards the whole document.
			foreach (var element in array)
			{
				if (!GenerateMethodAttribute(document, dataElement, element))
				{
					return false;
				}
			}
			return true;
		}

		// Null, and any type other than int, float, double, string, bool and DateTime, maps to an
		// empty name.
		string typeName = GetXmlRpcTypeName(attribute);
		if (typeName == string.Empty)
		{
			Debug.LogError(string.Format("Can't cast {0} attribute of type {1} to XmlRpcAttribute", attribute, attribute == null ? "null" : attribute.GetType().FullName));
			return false;
		}

		XmlElement valueElem = document.CreateElement("value");
		parentElement.AppendChild(valueElem);

		XmlElement typeElem = document.CreateElement(typeName);
		typeElem.InnerText = GetXmlRpcValue(attribute);
		valueElem.AppendChild(typeElem);

		return true;
	}

	/// <summary>
	/// Returns the param values in document order. It returns null when the text is not well-formed
	/// XML, has no top-level methodResponse, or holds a param whose value is missing or fails to
	/// parse.
	/// </summary>
	public static List<object> ParseResponse(string response)
	{
		var document = new XmlDocument();
		// With no resolver, LoadXml does not fetch external DTDs or entities that the response
		// text refers to.
		document.XmlResolver = null;
		try
		{
			document.LoadXml(response);
		}
		catch(Exception)
		{
			return null;
		}

		XmlNode responseNode = null;
		// Top-level children include the XML declaration, so the root is found by name instead of
		// taken as the first child.
		for (int i = 0; i < document.ChildNodes.Count; i++)
		{	
			XmlNode node = document.ChildNodes[i];
			if (node.Name != "methodResponse")
			{
				continue;
			}
			responseNode = node;
			break;
		}

		if (responseNode == null)
		{
			return null;
		}
		
		List<object> results = new List<object>();
		// Only params children are read and any other child, such as a fault, is skipped, so a
		// response without params yields an empty list, not null.
		for (int i = 0; i < responseNode.ChildNodes.Count; i++)
		{
			XmlNode paramsNode = responseNode.ChildNodes[i];
			if (paramsNode.Name != "params")
			{
				continue;
			}

			for (int j = 0; j < paramsNode.ChildNodes.Count; j++)
			{
				XmlNode valueNode = paramsNode.ChildNodes[j];
				if (valueNode.Name != "param")
				{
					continue;
				}
				
				XmlNodeList childNodes = valueNode.ChildNodes;
				// PreserveWhitespace defaults to false, so indentation between tags is dropped on
				// load and the value element can be expected as the param's first child.
				if (childNodes.Count == 0 || childNodes[0].Name != "value")
				{
					return null;
				}

				object parcedValue = ParseValueNode(childNodes[0]);
				if (parcedValue == null)
				{
					return null;
				}
				
				results.Add(parcedValue);
			}
		}
		return results;
	}

	/// <summary>
	/// Null doubles as "failed to parse", so a value of an unhandled type makes the
	/// whole enclosing response null.
	/// </summary>
	public static object ParseValueNode(XmlNode xmlNode)
	{
		// An empty <value/> has no children and returns null.
		if (xmlNode == null || xmlNode.ChildNodes.Count == 0)
		{
			return null;
		}

		XmlNode typeNode = xmlNode.ChildNodes[0];

		// A value that holds bare text has a #text first child, which matches no case here and
		// returns null.
		switch (typeNode.Name)
		{
			case "i4":
			case "int":
				return ParseInt(typeNode.InnerText);
			case "double":
				// Double text is read into a float, so the boxed result is a Single with about
				// seven significant digits.
				return ParseFloat(typeNode.InnerText);
			case "string":
				return typeNode.InnerText;
			case "boolean":
				return  ParseBool(typeNode.InnerText);
			case "dateTime.iso8601":
				return ParseDateTime(typeNode.InnerText);
			case "array":
				return ParseArray(typeNode);
			case "struct":
				return ParseStruct(typeNode);
		}
		return null;
	}

	/// <summary>
	/// Returns a boxed int, or null when the text is not an integer within Int32 range; for
	/// example, "2147483648" gives null. This TryParse overload uses the current culture.
	/// </summary>
	public static object ParseInt(string value)
	{
		int res;
		if (!int.TryParse(value, out res))
		{
			return null;
		}

		return res;
	}

	/// <summary>
	/// The invariant culture makes "3.5" parse as 3.5 whatever the device locale is.
	/// </summary>
	public static object ParseFloat(string value)
	{
		float res;
		if (!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out res))
		{
			return null;
		}

		return res;
	}

	/// <summary>
	/// Never returns null, so a boolean never fails a response. "0" and empty text read as false,
	/// and any other text, such as "1", reads as true.
	/// </summary>
	public static object ParseBool(string value)
	{
		return (value != "0") && (value != string.Empty);
	}

	public static object ParseDateTime(string value)
	{
		// Returns null on text it cannot parse, like the other parsers.
		DateTime res;
		// The exact pattern is the one GetXmlRpcValue writes: eight date digits, a literal T, then
		// hours:minutes:seconds. Any other text falls back to a parse in the current culture.
		if (DateTime.TryParseExact(value, "yyyyMMddTHH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out res)
		    || DateTime.TryParse(value, out res))
		{
			return res;
		}
		return null;
	}

	/// <summary>
	/// Takes the array's first child as its data element without checking its name. An empty
	/// &lt;array/&gt; returns null, an empty data element returns an empty list, and any element
	/// that fails makes the whole array null.
	/// </summary>
	public static object ParseArray(XmlNode typeNode)
	{
		if (typeNode == null || typeNode.ChildNodes.Count == 0)
		{
			return null;
		}

		List<object> arrayRes = new List<object>();
			
		XmlNode dataNode = typeNode.ChildNodes[0];
		for (int i = 0; i < dataNode.ChildNodes.Count; i++)
		{
			object value = ParseValueNode(dataNode.ChildNodes[i]);
			if (value == null)
			{
				return null;
			}
			
			arrayRes.Add(value);
		}
		return arrayRes;
	}

	/// <summary>
	/// Unlike an array, a struct keeps going past bad members, because ParseMember drops each
	/// member that lacks a name or a parsable value. A struct with no children returns null.
	/// </summary>
	public static object ParseStruct(XmlNode xmlNode)
	{
		if (xmlNode == null || xmlNode.ChildNodes.Count == 0)
		{
			return null;
		}

		Dictionary<string, object> structRes = new Dictionary<string, object>();

		for (int i = 0; i < xmlNode.ChildNodes.Count; i++)
		{
			if (xmlNode.ChildNodes[i].Name != "member")
			{
				continue;
			}
			ParseMember(xmlNode.ChildNodes[i], ref structRes);
		}

		return structRes;
	}

	/// <summary>
	/// When a member repeats name or value children, the last of each wins, and a later member with
	/// the same name replaces an earlier one in res.
	/// </summary>
	public static void ParseMember(XmlNode memberNode, ref Dictionary<string, object> res)
	{
		string memberName = string.Empty;
		object memberValue = null;
		for (int i = 0; i < memberNode.ChildNodes.Count; i++)
		{
			if (memberNode.ChildNodes[i].Name == "name")
			{
				memberName = memberNode.ChildNodes[i].InnerText;
			}
			else if (memberNode.ChildNodes[i].Name == "value")
			{
				memberValue = ParseValueNode(memberNode.ChildNodes[i]);
			}
		}

		if (memberName == string.Empty || memberValue == null)
		{
			return;
		}
		
		res[memberName] = memberValue;
	}

	/// <summary>
	/// Matches on the short type name: int becomes i4, float and double share double, and long,
	/// decimal or byte return an empty string, which callers treat as unsupported.
	/// </summary>
	public static string GetXmlRpcTypeName(object o)
	{
		if (o == null)
		{
			return string.Empty;
		}

		string typeName = o.GetType().Name;
		switch (typeName)
		{
			case "Int32":
				return "i4";
			case "Single":
			case "Double":
				return "double";
			case "String":
				return "string";
			case "Boolean":
				return "boolean";
			case "DateTime":
				return "dateTime.iso8601";
			default:
				return string.Empty;
		}
	}

	/// <summary>
	/// Floating-point values are written with the invariant culture, so the decimal separator is
	/// always a dot.
	/// </summary>
	public static string GetXmlRpcValue(object o)
	{
		if (o == null)
		{
			return string.Empty;
		}
		
		switch (o.GetType().FullName)
		{
			case "System.Single":
			case "System.Double":
				return ((IFormattable) o).ToString(null, CultureInfo.InvariantCulture);
			case "System.Int32":
			case "System.String":
				return o.ToString();
			case "System.Boolean":
				// Booleans are written as 1 or 0, the form ParseBool reads back.
				return ((bool) o) ? "1" : "0";
			case "System.DateTime":
				// This is the pattern ParseDateTime tries first, so the text parses back; the
				// DateTime Kind is not written.
				return ((DateTime)o).ToString("yyyyMMddTHH:mm:ss");
			default:
				return string.Empty;
		} 
	}

	/// <summary>
	/// Forwards to SendRequest and returns at once; the callback runs later, after the wrapper's
	/// download finishes.
	/// </summary>
	public static void SendModeRequest(IXmlRpcRequest request
	                                   , Action<RequestResponseInfo> callback
	                                   , bool async = false)
	{
		SendRequest(request, callback);
	}

	/// <summary>
	/// Each call creates its own XmlRpcWWWWrapper GameObject, so several requests can be in flight
	/// at the same time.
	/// </summary>
	public static void SendRequest(IXmlRpcRequest request
	                               , Action<RequestResponseInfo> callback = null)
	{
		XmlRpcWWWWrapper.SendRequest(request, callback);
	}

	/// <summary>
	/// Returns a new, empty response for each call, which the wrapper fills through SetResponse.
	/// Every RequestType member has a case, so null comes back only for an integer cast outside the
	/// enum. A member added without a case here would reach callbacks with a null response.
	/// </summary>
	public static IXmlRpcResponse CreateResponse(XmlRpcHandler.RequestType requestType)
	{
		switch (requestType)
		{
			case XmlRpcHandler.RequestType.GetUserIdIG:
				return new GetUserIdIGResponse();
			case XmlRpcHandler.RequestType.GetUserIdFB:
				return new GetUserIdFBResponse();
			case XmlRpcHandler.RequestType.GetUserIdGP:
				return new GetUserIdGPResponse();
			case XmlRpcHandler.RequestType.GetUserIdGC:
				return new GetUserIdGCResponse();
			case XmlRpcHandler.RequestType.SetUserIdIG:
				return new SetUserIdIGResponse();
			case XmlRpcHandler.RequestType.SetUserIdFB:
				return new SetUserIdFBResponse();
			case XmlRpcHandler.RequestType.SetUserIdGP:
				return new SetUserIdGPResponse();
			case XmlRpcHandler.RequestType.SetUserIdGC:
				return new SetUserIdGCResponse();
			case XmlRpcHandler.RequestType.Migration:
				return new MigrationResponse();
			case XmlRpcHandler.RequestType.GetProgress:
				return new GetProgressResponse();
			case XmlRpcHandler.RequestType.SetProgress:
				return new SetProgressResponse();
			case XmlRpcHandler.RequestType.SetLevelProgress:
				return new SetLevelProgressResponse();
			case XmlRpcHandler.RequestType.GetLevelProgress:
				return new GetLevelProgressResponse();
			case XmlRpcHandler.RequestType.FindUserIG:
				return new FindUserIGResponse();
			case XmlRpcHandler.RequestType.FindUserFB:
				return new FindUserFBResponse();
			case XmlRpcHandler.RequestType.FindUserGP:
				return new FindUserGPResponse();
			case XmlRpcHandler.RequestType.FindUserGC:
				return new FindUserGCResponse();
			case XmlRpcHandler.RequestType.GetSkills:
				return new GetSkillsResponse();
			case XmlRpcHandler.RequestType.SetSkills:
				return new SetSkillsResponse();
			case XmlRpcHandler.RequestType.SetAchievement:
				return new SetAchievementResponse();
			case XmlRpcHandler.RequestType.GetAchievement:
				return new GetAchievementResponse();
			case XmlRpcHandler.RequestType.GetGifts:
				return new GetGiftsResponse();
			case XmlRpcHandler.RequestType.SendGift:
				return new SendGiftResponse();
			case XmlRpcHandler.RequestType.GetLastSendedGiftTime:
				return new GetLastSendedGiftTimeResponse();
			case XmlRpcHandler.RequestType.UseLive:
				return new UseLiveResponse();
			case XmlRpcHandler.RequestType.UseKeys:
				return new UseKeysResponse();
			case XmlRpcHandler.RequestType.GetKeysCount:
				return new GetKeysCountResponse();
			case XmlRpcHandler.RequestType.GetLivesCount:
				return new GetLivesCountResponse();
			case XmlRpcHandler.RequestType.SetWarnedGifts:
				return new SetWarnedGiftsResponse();
			case XmlRpcHandler.RequestType.GetRangeLevelsProgress:
				return new GetRangeLevelsProgressResponse();
			case XmlRpcHandler.RequestType.GetLastSentGifts:
				return new GetLastSentGiftsResponse();
			case XmlRpcHandler.RequestType.SendGifts:
				return new SendGiftsResponse();
			default:
				return null;
		}
	}
}
