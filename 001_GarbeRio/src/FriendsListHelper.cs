/*
 * Holds scene references to the friends overlay's widgets: scroll lists, text fields, titles,
 * buttons, popups and indicators. Its private parameterless handlers each relay one UI action to
 * the FriendsOverlay singleton, such as show, add or remove a friend, refresh, chat, send a
 * message, profile or back. Nothing in this class calls them.
 */
using UnityEngine;
using GarbeRio.Extraordinaries.Server;

public class FriendsListHelper : MonoBehaviour
{
	public Transform _friendsButton;
	
	public UIScrollList _friendsScrollList;
	
	public UITextField _addFriendTextField;
	
	public GameObject _friendListItem;
	public Transform _friendDropdownMenu;
	
	public GameObject _chatListItem;
	
	public FriendListViewContainer _viewContainer;

	public UITextField _chatTextField;
	public UIScrollList _chatScrollList;
	
	public SpriteText OverlayTitle;
	public PackedSprite Background;
	public GameObject OpenButton;
	public GameObject CloseButton;
	public UIButton BackButton;
	
	public ChallengePopup ChallengePopup;
	public NotificationIndicator NotificationIndicator;
	public UIButton BackgroundBlocker;
	
	public SpriteText OnlineCountText;
	
	public ScrollBar friendsScrollBar;
	public ScrollBar chatScrollBar;
	
	public UIButton ProfileButton;
	
	private void Show()
	{
		FriendsOverlay.Instance.Show();
	}
	
	private void AddFriend()
	{
		FriendsOverlay.Instance.AddFriend();
	}
	
	private void Refresh()
	{
		FriendsOverlay.Instance.UpdateFriends();
	}
	
	private void Chat()
	{
		FriendsOverlay.Instance.Chat();
	}
	
	private void Profile()
	{
		FriendsOverlay.Instance.ProfileSelf();
	}
	
	private void RemoveFriend()
	{
		FriendsOverlay.Instance.RemoveFriend();
	}
	
	/// <summary>
	/// A press on the background clears the overlay's current item selection.
	/// </summary>
	private void BgButtonPressed()
	{
		FriendsOverlay.Instance.UnselectItem();
	}
	
	private void ChatSendMessage()
	{
		FriendsOverlay.Instance.ChatSendMessage();
	}
	
	private void Back()
	{
		FriendsOverlay.Instance.Back();
	}
	
	/// <summary>
	/// Unlike the other handlers, this one first checks FriendsOverlay.Visible, so closing an
	/// overlay that is already hidden does nothing.
	/// </summary>
	private void Hide()
	{
		if (FriendsOverlay.Visible)
		{
			FriendsOverlay.Instance.Hide();
		}
	}
}
