/*
 * Exercises the XML-RPC requests against the server from a running scene. Each Test method builds
 * one request from fixed values, random values or the current player's ids, and sends it through
 * XmlRpcHandler.SendModeRequest with OnRequestComplete as the callback. OnRequestComplete checks
 * the reply, logs it, runs Execute and raises _allowToRunNextTest. RunAsyncNextTest uses that flag
 * to send the tests one at a time. Start calls RunTests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class XmlRpcUnitTests : MonoBehaviour
{
	/// <summary>
	/// OnRequestComplete sets this to true once a reply has been handled, and RunAsyncNextTest
	/// resets it to false before each step it waits on.
	/// </summary>
	private bool   _allowToRunNextTest = false;
	private int    _originUserId = 0;
	private int    _user1DatabaseId = 0;
	private int    _user2DatabaseId = 0;
	private List<int> _incomeMessageList = new List<int>();

	/* test */
	private void Start()
	{
		// RunTests begins as soon as the component starts in a scene; no other trigger is needed.
		RunTests();
	}

	/// <summary>
	/// Callback for every request sent here. It throws before setting _allowToRunNextTest when the
	/// request or response is missing or the response carries an error, so a step waiting in
	/// RunAsyncNextTest never advances.
	/// </summary>
	public void OnRequestComplete(RequestResponseInfo requestResponseInfo)
	{
		Debug.Log("---------- OnRequestComplete begin ----------");
		if (requestResponseInfo.Request == null)
		{
			//error
			throw new Exception("No request");
		}
		
		if (requestResponseInfo.Response == null)
		{
			//error
			throw new Exception("No response");
		}
		Debug.Log(string.Format("Request type: {0}", requestResponseInfo.Request.RequestType));
		Debug.Log(string.Format("Response type: {0}", requestResponseInfo.Response.RequestType));
		
		if (!string.IsNullOrEmpty(requestResponseInfo.Response.Error))
		{
			throw new Exception(string.Format("Response error: {0}",requestResponseInfo.Response.Error));
		}
		
		string info = string.Empty;
		requestResponseInfo.GetDebugInfo(out info);
		Debug.Log(info);
		
		requestResponseInfo.Execute();
		Debug.Log("---------- OnRequestComplete end ----------");

		_allowToRunNextTest = true;
	}
	
	public void OnWrongRequest()
	{
		//error
		throw new Exception("OnWrongRequest");
	}
	
	public void OnWrongResponse()
	{
		//error
		throw new Exception("OnWrongResponse");
	}

	/// <summary>
	/// Destroy(this) removes only this component and stops its coroutines; the GameObject remains.
	/// </summary>
	public void OnServerError(Exception e)
	{
		Debug.Log(string.Format("OnServerError: {0}", e.Message));
		
		Destroy(this);
	}

	/// <summary>
	/// Logs completion as soon as its calls return, without waiting for any server reply.
	/// </summary>
	public void RunTests()
	{
		Debug.Log("Starting unit tests!");
		MigrationTest ();
		Debug.Log("Unit tests complete!");
	}

	/// <summary>
	/// Sends each test in turn and polls every half second until OnRequestComplete has handled the
	/// current reply. The FB, GP and GC Set and Get tests use the same id string, so each Get looks
	/// up what the Set before it stored.
	/// </summary>
	private IEnumerator RunAsyncNextTest()
	{
		Debug.Log("Starting unit tests!");
		_allowToRunNextTest = false;
		GetUserIdIGTest();
		while(!_allowToRunNextTest)
		{
			yield return new WaitForSeconds(0.5f);
		}
		
		// The flag is reset before each later step, so each wait holds until that step's request
		// completes; the requests run one after another.
		_allowToRunNextTest = false;
		SetUserIdIGTest();
		while(!_allowToRunNextTest)
		{
			yield return new WaitForSeconds(0.5f);
		}

		_allowToRunNextTest = false;
		SetUserIdFBTest();
		while(!_allowToRunNextTest)
		{
			yield return new WaitForSeconds(0.5f);
		}

		_allowToRunNextTest = false;
		GetUserIdFBTest();
		while(!_allowToRunNextTest)
		{
			yield return new WaitForSeconds(0.5f);
		}

		_allowToRunNextTest = false;
		SetUserIdGPTest();
		while(!_allowToRunNextTest)
		{
			yield return new WaitForSeconds(0.5f);
		}

		_allowToRunNextTest = false;
		GetUserIdGPTest();
		while(!_allowToRunNextTest)
		{
			yield return new WaitForSeconds(0.5f);
		}

		_allowToRunNextTest = false;
		SetUserIdGCTest();
		while(!_allowToRunNextTest)
		{
			yield return new WaitForSeconds(0.5f);
		}

		_allowToRunNextTest = false;
		GetUserIdGCTest();
		while(!_allowToRunNextTest)
		{
			yield return new WaitForSeconds(0.5f);
		}
		
		_allowToRunNextTest = false;
		SetProgressTest();
		while (!_allowToRunNextTest) 
		{
			yield return new WaitForSeconds(0.5f);
		}
		
		_allowToRunNextTest = false;
		GetProgressTest();
		while (!_allowToRunNextTest) 
		{
			yield return new WaitForSeconds(0.5f);
		}
		
		_allowToRunNextTest = false;
		SetLevelProgressTest();
		while(!_allowToRunNextTest)
		{
			yield return new WaitForSeconds(0.5f);
		}
		
		_allowToRunNextTest = false;
		GetLevelProgressTest();
		while(!_allowToRunNextTest)
		{
			yield return new WaitForSeconds(0.5f);
		}
		
		// The last test starts without a wait for its reply, and the component is destroyed
		// straight after.
		MigrationTest();

		Debug.Log("Unit tests complete!");
		Destroy(this);
	}

	private void GetUserIdIGTest()
	{
		Debug.Log("========= GetUserIdIGTest =========");
		// The current player's SocialNetworkId becomes the lookup key for this request.
		var currentPlayer = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer;
		var getUserIdIGRequest = new GetUserIdIGRequest
		{
			InternalUserId = currentPlayer.SocialNetworkId,
		};

		// XmlRequest is read here only to log the generated XML before sending.
		var req = getUserIdIGRequest.XmlRequest;
		Debug.Log(req);
		
		XmlRpcHandler.SendModeRequest(
			getUserIdIGRequest
			, OnRequestComplete
			, false);
	}

	private void SetUserIdIGTest()
	{
		Debug.Log("========= SetUserIdIGTest =========");
		// A new GUID on each run gives a social id that earlier runs did not store; user id 7 is
		// shared with the FB, GP and GC Set tests.
		SetUserIdIGRequest setUserIdIGRequest = new SetUserIdIGRequest
		{
			UserId = 7,
			SocialNetworkId = Guid.NewGuid().ToString(),
		};
		
		XmlRpcHandler.SendModeRequest(
			setUserIdIGRequest
			, OnRequestComplete
			, false);
	}

	private void SetUserIdFBTest()
	{
		Debug.Log("========= SetUserIdFBTest =========");
		// Uses the same string that GetUserIdFBTest looks up.
		SetUserIdFBRequest setUserIdFBRequest = new SetUserIdFBRequest
		{
			UserId = 7,
			SocialNetworkId = "TestFacebookId",
		};
		
		XmlRpcHandler.SendModeRequest(
			setUserIdFBRequest
			, OnRequestComplete
			, false);
	}

	private void GetUserIdFBTest()
	{
		Debug.Log("========= GetUserIdFBTest =========");
		GetUserIdFBRequest getUserIdFBRequest = new GetUserIdFBRequest
		{
			FacebookUserId = "TestFacebookId",
		};
		
		XmlRpcHandler.SendModeRequest(
			getUserIdFBRequest
			, OnRequestComplete
			, false);
	}

	private void SetUserIdGPTest()
	{
		Debug.Log("========= SetUserIdGPTest =========");
		// Uses the same string that GetUserIdGPTest looks up.
		SetUserIdGPRequest setUserIdGPRequest = new SetUserIdGPRequest
		{
			UserId = 7,
			SocialNetworkId = "TestGooglePlayId",
		};
		
		XmlRpcHandler.SendModeRequest(
			setUserIdGPRequest
			, OnRequestComplete
			, false);
	}

	private void GetUserIdGPTest()
	{
		Debug.Log("========= GetUserIdGPTest =========");
		GetUserIdGPRequest getUserIdGPRequest = new GetUserIdGPRequest
		{
			GooglePlayUserId = "TestGooglePlayId",
		};
		
		XmlRpcHandler.SendModeRequest(
			getUserIdGPRequest
			, OnRequestComplete
			, false);
	}

	private void SetUserIdGCTest()
	{
		Debug.Log("========= SetUserIdGCTest =========");
		// Uses the same string that GetUserIdGCTest looks up.
		SetUserIdGCRequest setUserIdGCRequest = new SetUserIdGCRequest
		{
			UserId = 7,
			SocialNetworkId = "TestGameCenterId",
		};
		
		XmlRpcHandler.SendModeRequest(
			setUserIdGCRequest
			, OnRequestComplete
			, false);
	}

	private void GetUserIdGCTest()
	{
		Debug.Log("========= GetUserIdGCTest =========");
		GetUserIdGCRequest getUserIdGCRequest = new GetUserIdGCRequest
		{
			GameCenterUserId = "TestGameCenterId",
		};
		
		XmlRpcHandler.SendModeRequest(
			getUserIdGCRequest
			, OnRequestComplete
			, false);
	}

	private void SetProgressTest()
	{
		Debug.Log("========= SetProgressTest =========");
		// Random.Range with int bounds excludes the maximum, so Lives falls in 1 to 4, Score in
		// 100 to 999 and LastLevelId in 1 to 9.
		var setProgressRequset = new SetProgressRequest
		{
			UserId = 	SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer.InternalNetworkId,
			Lives = 	UnityEngine.Random.Range(1, 5),
			Score = 	UnityEngine.Random.Range(100, 1000),
			LastLevelId = 	UnityEngine.Random.Range(1, 10)
		};
		XmlRpcHandler.SendModeRequest(
			setProgressRequset
			, OnRequestComplete
			, false);
	}

	private void GetProgressTest()
	{
		Debug.Log("========= GetProgressTest =========");
		// Queries the same user id that SetProgressTest has just written.
		var getProgressRequset = new GetProgressRequest
		{
			UserId = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer.InternalNetworkId
		};
		XmlRpcHandler.SendModeRequest(
			getProgressRequset
			, OnRequestComplete
			, false);
	}

	private void SetLevelProgressTest()
	{
		Debug.Log("========= SetLevelProgressTest =========");

		// GetLevelProgressTest queries level 101 with the same user id. The score falls in 100 to
		// 999 because the upper bound is excluded.
		var setLevelProgress = new SetLevelProgressRequest
		{
			LevelId = 101,
			LevelScore = 	UnityEngine.Random.Range(100, 1000),
			UserId = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer.InternalNetworkId
		};
		XmlRpcHandler.SendModeRequest(
			setLevelProgress
			, OnRequestComplete
			, false);
	}

	private void GetLevelProgressTest()
	{
		Debug.Log("========= GetLevelProgressTest =========");
		var getLevelProgressRequest = new GetLevelProgressRequest
		{
			LevelId = 101,
			UserId = SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer.InternalNetworkId
		};

		XmlRpcHandler.SendModeRequest(
			getLevelProgressRequest
			, OnRequestComplete
			, false);
	}

	private void MigrationTest()
	{
	}
}
