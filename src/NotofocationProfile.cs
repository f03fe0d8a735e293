/*
 * Per-type notification settings loaded by LocalNotificationController: localization keys for
 * title and message, delay in seconds, and sound and vibration options.
 */
using UnityEngine;

public class NotofocationProfile : ScriptableObject {

	public LocalNotificationController.NotificationType NotificationType;
	public int NotificationDelay;
	public string TitleKey;
	public string MessageKey;
	public bool UseVibration;
	public bool UseSound;
	public string SoundName;
}
