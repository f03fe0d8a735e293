/*
 * Declares a local notification with a type, an id and a wait in seconds, plus settable sound,
 * vibration, title and message. Load and Save return bool, and Send and Cancel return nothing.
 */
using UnityEngine;

public interface ILocalNotification
{
	LocalNotificationController.NotificationType NotificationType	{ get; }
	int											WaitSecondsDuration		{ get; set; }
	int											Id						{ get; }
	bool										UseSound				{ get; set; }
	bool										UseVibration			{ get; set; }
	string										SoundName				{ get; set; }
	string										Title					{ get; set; }
	string										Message					{ get; set; }
	
	bool										Load					();
	bool										Save					();
	void										Send					();
	void										Cancel					();
}
