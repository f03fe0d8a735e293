/*
 * Schedules and cancels one Android local notification per notification type through a Java plugin
 * class. The scheduled id is kept in PlayerPrefs under a per-type key, so a later instance can
 * cancel what an earlier one sent. The constructor loads any saved id. Send cancels the previous
 * notification, picks a new id, calls the plugin and saves the id. Cancel calls the plugin,
 * deletes the key and resets Id to -1. The Unity activity is fetched once and cached in a static
 * field shared by every instance.
 */
using UnityEngine;

public class AndroidLocalNotification : ILocalNotification {
	/// <summary>
	/// Stays null until CheckPlayerActivityContext finds a current activity; after that it is
	/// reused by all instances.
	/// </summary>
	private static AndroidJavaObject _playerActivityContext = null;

	public AndroidLocalNotification(LocalNotificationController.NotificationType notificationType)
	{
		this.NotificationType = notificationType;
		// -1 marks "nothing scheduled"; Load on the next line replaces it with the saved id if the
		// key exists.
		this.Id = -1;
		this.Load();
	}

	public LocalNotificationController.NotificationType NotificationType { get; private set; }

	public int WaitSecondsDuration { get; set; }

	public int Id { get; private set; }

	public bool UseSound { get; set; }

	public bool UseVibration { get; set; }

	public string SoundName { get; set; }

	public string Title { get; set; }

	public string Message { get; set; }

	/// <summary>
	/// Uses the enum's name, e.g. AmuletRestored gives "notification_AmuletRestored_id", so each
	/// type has its own saved id.
	/// </summary>
	public string PrefsKey
	{
		get { return string.Format("notification_{0}_id", NotificationType); }
	}

	public bool Load()
	{
		this.Id = PlayerPrefs.GetInt(this.PrefsKey, -1);
		// True only when a saved id was found, since -1 is also the default for a missing key.
		return this.Id != -1;
	}

	public bool Save()
	{
		PlayerPrefs.SetInt(this.PrefsKey, this.Id);
		PlayerPrefs.Save();
		return true;
	}

	public void Send()
	{
		// Cancelling first removes the notification under the old id before this one replaces it.
		Cancel();

		if (!CheckPlayerActivityContext())
		{
			return;
		}
		
		// Milliseconds since startup plus a random value from 0 up to but not including
		// 1073741823.
		Id = (int) (Time.time*1000f) + Random.Range(0, 1073741823);
		AndroidJavaClass elanPluginClass = new AndroidJavaClass("com.CFM.ELAN.ELANManager");
		// Arguments go by position: activity, title, message, delay in seconds as a long, id,
		// activity class name, sound flag, sound name, vibration flag and a trailing long zero.
		elanPluginClass.CallStatic("FireNotification", new object[]
		{
			_playerActivityContext,
			Title,
			Message,
			(long) WaitSecondsDuration,
			Id,
			"com.unity3d.player.UnityPlayerProxyActivity",
			UseSound,
			SoundName,
			UseVibration,
			0L
		});

		// Persisting the new id lets a freshly constructed instance of the same type load it and
		// cancel it.
		Save();
	}

	public void Cancel()
	{
		// A negative id means no scheduled notification, so no plugin call is made. When the
		// activity is unavailable, the method returns before the key and Id are cleared.
		if (Id < 0)
		{
			return;
		}
		
		if (!CheckPlayerActivityContext())
		{
			return;
		}

		AndroidJavaClass elanPluginClass = new AndroidJavaClass("com.CFM.ELAN.ELANManager");
		elanPluginClass.CallStatic("CancelNotification", new object[2]
		{
			_playerActivityContext,
			Id
		});

		PlayerPrefs.DeleteKey(this.PrefsKey);
		this.Id = -1;
	}

	/// <summary>
	/// Reads UnityPlayer.currentActivity only while the cache is empty. A null result returns
	/// false, and the lookup is tried again on the next call.
	/// </summary>
	static bool CheckPlayerActivityContext()
	{
		if (_playerActivityContext != null)
		{
			return true;
		}
		AndroidJavaClass localUnityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		_playerActivityContext = localUnityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
		if (_playerActivityContext == null)
			return false;
		return true;
	}
}
