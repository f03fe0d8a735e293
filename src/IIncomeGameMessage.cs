/*
 * Declares a received message: a sender id, integer content and message text.
 */
using UnityEngine;

public interface IIncomeGameMessage
{
	int SenderId	{ get; }
	int Content		{ get; }
	string MessageText	{ get; }
}
