using UnityEngine;
using GarbeRio.Extraordinaries.Server;

/// <summary>
/// One message of the chat list.
/// </summary>
public class ChatListItem : MonoBehaviour
{
	public void Init(string senderName, ChatMessageData message)
	{
		throw new System.NotImplementedException();
	}
}
