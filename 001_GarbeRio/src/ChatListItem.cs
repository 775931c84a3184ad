/*
 * Writes a sender name and one chat message into a list row's three texts.
 */
using UnityEngine;
using GarbeRio.Extraordinaries.Server;

/// <summary>
/// One message of the chat list.
/// </summary>
public class ChatListItem : MonoBehaviour
{
	[SerializeField]
	private SpriteText _senderName;
	[SerializeField]
	private SpriteText _message;
	[SerializeField]
	private SpriteText _time;

	public void Init(string senderName, ChatMessageData message)
	{
		_senderName.Text = senderName;
		_message.Text = message.message;
		// Shown in the device's time zone, as 24-hour hours and minutes.
		_time.Text = message.time.ToLocalTime().ToString("HH:mm");
	}
}
