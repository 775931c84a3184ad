// Stand-in for the friends overlay prefab (Resources "FriendsOverlay", which the main menu starts) and
// the list rows it names: the objects that FriendsListHelper, FriendsListItem, ChatListItem,
// ChallengePopup and ProfileCard name, each button calling the method the prefab's button names.
// No art: the sprites are blank.
using UnityEngine;
using static Scene;

public static class FriendsOverlayPrefab
{
	public static void Build(GameObject root)
	{
		FriendsListHelper helper = root.AddComponent<FriendsListHelper>();
		helper.Background = Child<PackedSprite>(root, "Background");
		helper.OverlayTitle = Child<SpriteText>(root, "OverlayTitle");
		helper.OnlineCountText = Child<SpriteText>(root, "OnlineCount");
		helper._friendsButton = Child<Transform>(root, "FriendsButton");
		helper.OpenButton = Button(root, "FriendsOpenButton", helper, "Show").gameObject;
		helper.CloseButton = Button(root, "FriendsCloseButton", helper, "Hide").gameObject;
		helper.NotificationIndicator = Indicator(root, "FriendsIndicator");
		helper.BackgroundBlocker = Button(root, "FriendsBackgroundBlocker", helper, "BgButtonPressed");

		helper._viewContainer = Child<FriendListViewContainer>(root, "Views");
		GameObject views = helper._viewContainer.gameObject;
		helper.BackButton = Button(views, "FriendsBackButton", helper, "Back");
		helper.ProfileButton = Button(views, "ProfileSelfButton", helper, "Profile");
		helper._friendDropdownMenu = Child<Transform>(views, "FriendDropdownMenu");

		GameObject list = Child<Transform>(views, "FriendListView").gameObject;
		helper._friendsScrollList = Child<UIScrollList>(list, "FriendsScrollList");
		helper._addFriendTextField = Child<UITextField>(list, "AddFriendField");
		Button(list, "AddFriendButton", helper, "AddFriend");
		Button(list, "FriendsRefreshButton", helper, "Refresh");
		helper.friendsScrollBar = ScrollBar(list, "FriendsScrollBar");

		GameObject chat = Child<Transform>(views, "ChatView").gameObject;
		helper._chatScrollList = Child<UIScrollList>(chat, "ChatScrollList");
		helper._chatTextField = Child<UITextField>(chat, "ChatField");
		Button(chat, "ChatSendButton", helper, "ChatSendMessage");
		helper.chatScrollBar = ScrollBar(chat, "ChatScrollBar");

		helper._viewContainer.UpdateList(new[] { FriendsOverlay.ViewState.FriendList, FriendsOverlay.ViewState.Chat }, new[] { list.transform, chat.transform });

		helper.ChallengePopup = Child<ChallengePopup>(root, "ChallengePopup");
		GameObject popup = helper.ChallengePopup.gameObject;
		Set(helper.ChallengePopup, "_challengeText", Child<SpriteText>(popup, "ChallengeText"));
		Set(helper.ChallengePopup, "_levelText", Child<SpriteText>(popup, "LevelText"));
		Button(popup, "ChallengeAcceptButton", helper.ChallengePopup, "Accept");
		Button(popup, "ChallengeDeclineButton", helper.ChallengePopup, "Decline");

		ProfileCard card = Child<ProfileCard>(root, "ProfileCard");
		GameObject panel = Child<Transform>(card.gameObject, "Card").gameObject;
		Set(card, "_card", panel);
		foreach (string field in new[] { "username", "level", "rating", "rank", "wins", "losses", "joinDate" })
			Set(card, "_" + field, Child<SpriteText>(panel, "Profile_" + field));
		Button(panel, "ProfileCloseButton", card, "Hide");

		helper._friendListItem = Host.AddPrefab("FriendsOverlay/FriendListItem", BuildFriendListItem);
		helper._chatListItem = Host.AddPrefab("FriendsOverlay/ChatListItem", BuildChatListItem);
	}

	// A row of the friends list.
	static void BuildFriendListItem(GameObject root)
	{
		root.AddComponent<UIListItemContainer>();
		FriendsListItem item = root.AddComponent<FriendsListItem>();
		Set(item, "_backgroundButton", Child<UIButton>(root, "Background"));
		SpriteText name = Child<SpriteText>(root, "PlayerName");
		name.gameObject.AddComponent<FontLoader>();
		Set(item, "playerNameText", name);
		Set(item, "statusText", Child<SpriteText>(root, "Status"));
		Set(item, "divisor", Child<Transform>(root, "Divisor"));
		Set(item, "_profileButton", Button(root, "ProfileButton", null, null).gameObject.AddComponent<ProfileButton>());
		Set(item, "_newFriendIndicator", Indicator(root, "NewFriendIndicator"));

		GameObject buttons = Child<Transform>(root, "Buttons").gameObject;
		Set(item, "_buttonsContainer", buttons);
		Set(item, "_chatButton", IconButton(buttons, "ChatButton"));
		Set(item, "_challengeButton", IconButton(buttons, "ChallengeButton"));
		Set(item, "_removeButton", IconButton(buttons, "RemoveButton"));
		Set(item, "_chatMessageIndicator", Indicator(buttons, "ChatIndicator"));

		GameObject pending = Child<Transform>(root, "Pending").gameObject;
		Set(item, "pendingContainer", pending);
		pending.SetActive(false);
		Button(pending, "AcceptButton", item, "PendingAccept");
		Button(pending, "DeclineButton", item, "PendingDecline");
	}

	// A line of the chat.
	static void BuildChatListItem(GameObject root)
	{
		root.AddComponent<UIListItemContainer>();
		ChatListItem item = root.AddComponent<ChatListItem>();
		Set(item, "_senderName", Child<SpriteText>(root, "SenderName"));
		Set(item, "_message", Child<SpriteText>(root, "Message"));
		Set(item, "_time", Child<SpriteText>(root, "Time"));
	}

	// A row's button, tinted through its icon.
	static UIButton IconButton(GameObject parent, string name)
	{
		UIButton button = Button(parent, name, null, null);
		Child<PackedSprite>(button.gameObject, "Icon");
		return button;
	}

	static NotificationIndicator Indicator(GameObject parent, string name)
	{
		NotificationIndicator indicator = Child<NotificationIndicator>(parent, name);
		Set(indicator, "_amount", Child<SpriteText>(indicator.gameObject, "Amount"));
		return indicator;
	}
}
