/*
 * Sends one XML-RPC request per temporary GameObject. SendRequest creates the object and this
 * component and stores the request and callback; Start then launches DoRequest. DoRequest posts
 * the request XML as UTF-16 to XmlRpcHandler.ServerHost and waits for the reply. It then builds a
 * typed response through CreateResponse and fills it from the body only if the transport reported
 * no error. Finally it hands both to the callback as a RequestResponseInfo and destroys the
 * object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

public class XmlRpcWWWWrapper : MonoBehaviour
{
	public IXmlRpcRequest Request { get; private set; }
	public Action<RequestResponseInfo> Callback { get; private set; }

	public static void SendRequest(IXmlRpcRequest request
	                               , Action<RequestResponseInfo> callback)
	{
		Debug.Log ("!!!!!!!!!!!!!!!!!!!!!!!SendRequest " + request.RequestType);
		var gameObject = new GameObject("XmlRpcWWWWrapper");
		// Awake runs inside AddComponent, but Start waits until the next frame, so Request and
		// Callback are set before Start reads them.
		var wrapper = gameObject.AddComponent<XmlRpcWWWWrapper>();
		wrapper.Request = request;
		wrapper.Callback = callback;
	}

	private void Awake()
	{
		// Keeps the request object alive across scene loads, so the callback still runs after a
		// scene change.
		DontDestroyOnLoad(gameObject);
	}

	private void Start()
	{
		// A component added without going through SendRequest has no request and removes its own
		// GameObject.
		if (Request == null)
		{
			Destroy(gameObject);
			return;
		}

		StartCoroutine(DoRequest());
	}

	private IEnumerator DoRequest()
	{
		// Encoding.Unicode is little-endian UTF-16, which matches the charset in the Content-Type
		// header.
		var bytes = Encoding.Unicode.GetBytes(Request.XmlRequest);
		var headers = new Dictionary<string, string>();
		headers["Content-Type"] = "text/xml;charset=UTF-16";
		var www = new WWW(XmlRpcHandler.ServerHost, bytes, headers);

		yield return www;
		if (Callback != null)
		{
			var response = XmlRpcHandler.CreateResponse(Request.RequestType);
			// The response stays unfilled on a transport error, and is null when CreateResponse
			// has no case for the type.
			if (response != null && string.IsNullOrEmpty(www.error))
			{
				response.SetResponse(www.text);
				if (!string.IsNullOrEmpty(response.Error))
				{
					//log
					var sb = new StringBuilder();
					sb.AppendLine("========= Response error =========");
					sb.AppendLine(string.Format("Request type: {0}", Request.GetType().Name));
					sb.AppendLine(string.Format("Request message: {0}", Request.XmlRequest));
					sb.AppendLine(string.Format("Response type: {0}", response.GetType().Name));
					sb.AppendLine(string.Format("Response error: {0}", response.Error));
					if (www.text == null)
					{
						sb.AppendLine("Received text is empty");
					}
					else
					{
						sb.AppendLine(string.Format("Income text: {0}", www.text));
					}
					sb.AppendLine("==================================");
					Debug.Log(sb.ToString());
				}
			}

			var requestResponsePair = new RequestResponseInfo(Request, response);
			if (!string.IsNullOrEmpty( www.error))
			{
				requestResponsePair.ErrorMessage = www.error;
			}
			
			Callback.UseCallback(requestResponsePair);
		}

		// The object is destroyed whether or not a callback was given.
		Destroy(gameObject);
	}

}
