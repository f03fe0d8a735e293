/*
 * Singleton component that owns the local notifications, one slot per NotificationType. The first
 * init loads the NotofocationProfile assets from Resources, keyed by type. It then rebuilds a
 * notification object for each type, keeps those with a saved id, and reschedules the four
 * comeback notifications. Rewinding a type cancels its tracked notification, builds a new one from
 * the profile's localized text and options, and sends it. Every public entry point calls
 * InitNotifications first, so they work even before Start has run.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LocalNotificationController : MonoBehaviour
{
	public enum NotificationType
	{
		AmuletRestored,
		Comeback1,
		Comeback2,
		Comeback3,
		Comeback4
	}

	public static LocalNotificationController Instance { get; private set; }

	/// <summary>
	/// When two profile assets share a type, the one loaded later replaces the earlier one.
	/// </summary>
	private readonly Dictionary<NotificationType, NotofocationProfile> _notofocationProfiles = new Dictionary<NotificationType, NotofocationProfile>();
	/// <summary>
	/// Holds only notifications taken to be scheduled: those with a saved id at init, or those sent
	/// by RewindNotification.
	/// </summary>
	private readonly Dictionary<NotificationType, ILocalNotification> _notifications = new Dictionary<NotificationType, ILocalNotification>();

	public bool IsInited { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		InitNotifications();
	}

	public void InitNotifications()
	{
		// Makes repeated calls from the public methods no-ops after the first init.
		if (IsInited)
		{
			return;
		}
		var profiles = Resources.LoadAll<NotofocationProfile>("DesignData/Notifications");
		foreach (var p in profiles)
		{
			_notofocationProfiles[p.NotificationType] = p;
		}

		foreach (NotificationType ntype in System.Enum.GetValues(typeof(NotificationType)).Cast<NotificationType>())
		{
			var notification = CreateNotification(ntype);
			// A type with no saved id (-1) is left untracked, because there is nothing to cancel
			// for it.
			if (notification == null || notification.Id < 0)
			{
			}
			else
			{
				_notifications[ntype] = notification;
			}
		}
		// This is set before rewinding because RewindNotification calls CancelNotification, which
		// calls InitNotifications again. With the flag already set, that call returns at once
		// instead of recursing.
		IsInited = true;

		// Runs at every init, so each comeback timer restarts from the current time.
		RewindComebackNotifications();
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void CancelAllNotifications()
	{
		InitNotifications();
		// Each tracked notification is cancelled through the plugin, then the whole map is
		// emptied.
		foreach (var notification in _notifications)
		{
			notification.Value.Cancel();
		}
		_notifications.Clear();
	}

	public void CancelNotification(NotificationType notificationType)
	{
		InitNotifications();
		if (!_notifications.ContainsKey(notificationType))
		{
			return;
		}
		var notification = _notifications[notificationType];
		notification.Cancel();
		_notifications.Remove(notificationType);
	}

	/// <summary>
	/// Always builds the Android implementation; its constructor loads any saved id for the type.
	/// </summary>
	public static ILocalNotification CreateNotification(NotificationType notificationType)
	{
		var localNotification = new AndroidLocalNotification(notificationType);
		return localNotification;
	}

	public void RewindComebackNotifications()
	{
		RewindNotification(NotificationType.Comeback1);
		RewindNotification(NotificationType.Comeback2);
		RewindNotification(NotificationType.Comeback3);
		RewindNotification(NotificationType.Comeback4);
	}

	/// <summary>
	/// An explicit delay gets 10 seconds added, e.g. 60 becomes 70. Without one, the profile's
	/// NotificationDelay is used.
	/// </summary>
	public void RewindNotification(NotificationType notificationType, int? delay = null)
	{
		CancelNotification(notificationType);

		// A type without a profile stays cancelled and untracked.
		if (!_notofocationProfiles.ContainsKey(notificationType))
		{
			return;
		}

		var notification = CreateNotification(notificationType);
		if (notification == null)
		{
			return;
		}

		var profile = _notofocationProfiles[notificationType];

		notification.Message = Localization.Get(profile.MessageKey);
		notification.Title = Localization.Get(profile.TitleKey);
		notification.UseSound = profile.UseSound;
		notification.UseVibration = profile.UseVibration;
		notification.SoundName = profile.SoundName;
		notification.WaitSecondsDuration = delay != null ? delay.Value + 10 : profile.NotificationDelay;

		// Tracked before sending so a later cancel can find it; Send then saves the new id.
		_notifications[notificationType] = notification;

		notification.Send();
	}
}
