/*
 * Drives one row of the friends list. Set fills the row from a FriendInformation record and picks
 * status text, colors, and which buttons are shown or enabled from the request status and online
 * state. All button presses go through one handler, which marks this row as the overlay's selected
 * item and then dispatches chat, challenge, removal or a profile lookup. While enabled, the row
 * follows state-machine changes to enable or grey out its challenge button. Pending requests are
 * accepted or declined through the server, and the friend list is reloaded afterwards.
 */
using GarbeRio.Extraordinaries.Server;
using UnityEngine;

public class FriendsListItem : MonoBehaviour
{	
	[SerializeField]
	private ProfileButton _profileButton;
	
	[SerializeField]
	private SpriteText playerNameText;
	[SerializeField]
	private SpriteText statusText;
	[SerializeField]
	private GameObject pendingContainer;
	[SerializeField]
	private GameObject _buttonsContainer;

	[SerializeField]
	private UIButton _chatButton;
    [SerializeField]
	private UIButton _challengeButton;
    [SerializeField]
	private UIButton _removeButton;
	[SerializeField]
	private Transform divisor;
	
	[SerializeField]
	private UIButton _backgroundButton;
	
	 /// <summary>
	 /// Defaults come from the static colors declared below; values set in the Inspector override
	 /// them.
	 /// </summary>
	 [SerializeField]
    private Color _normalColor = _defaultColor;
    
    [SerializeField]
    private Color _lightedColor = _defaultLightedColor;
	
	[SerializeField]
	private NotificationIndicator _chatMessageIndicator;
	[SerializeField]
	private NotificationIndicator _newFriendIndicator;
	
	private bool expanded = false;
	
	private Vector3 collapsedPos = new Vector3(0,0,-0.1f);
	private Vector3 expandedPos = new Vector3(0,-3,-0.1f);
	
	private UIScrollList parentList;
	private static readonly Color _defaultColor = new Color(0.0f, 0.0f, 0.0f, 0.275f);
    private static readonly Color _defaultLightedColor = new Color(1.0f, 1.0f, 1.0f, .7f);
	
	private FriendsOverlay _friendsOverlay;
	public string playerName;
	public int playerId;
	
	private FriendInformation friendInfo;
	private int _newMessages = 0;

	/// <summary>
	/// Setting the count also pushes it to the chat message indicator, so assign through this
	/// property rather than the field.
	/// </summary>
	public int NewMessages
	{
		get { return _newMessages; }
		set 
		{ 
			_newMessages = value;
			_chatMessageIndicator.Show(_newMessages);
		}
	}
	
	public FriendInformation FriendInfo
	{
		get { return friendInfo; }
	}
	
	private void Start()
	{
		_friendsOverlay = FriendsOverlay.Instance;
	}
	
	private void OnEnable()
	{
		// Unsubscribing first stops the handler from being attached twice if OnEnable runs again
		// without a matching OnDisable; removing an absent delegate is harmless.
		OnDisable();
		
		StateMachine.StateChanged += HandleStateChanged;
	}
	
	private void OnDisable()
	{
		StateMachine.StateChanged -= HandleStateChanged;
	}
	
	/// <summary>
	/// Only online friends are updated, so an offline row's challenge button stays disabled
	/// whatever the new state allows.
	/// </summary>
	private void HandleStateChanged(State state)
	{
		if (friendInfo.online && _challengeButton != null)
		{
			UpdateButton(_challengeButton, state._allowBattle);
		}
	}
	
	/// <summary>
	/// Rows are reused, so the delegates are removed here and re-added at the end. That keeps each
	/// button at exactly one HandleButtonPress subscription no matter how often Set runs.
	/// </summary>
	public void Set(FriendInformation info, bool lighted, UIScrollList parent)
	{
		_chatButton.RemoveValueChangedDelegate(HandleButtonPress);
		_challengeButton.RemoveValueChangedDelegate(HandleButtonPress);
		_removeButton.RemoveValueChangedDelegate(HandleButtonPress);
		_profileButton.RemoveValueChangedDelegate(HandleButtonPress);
		
		gameObject.SetActive(true);
		
		parentList = parent;
		
		friendInfo = info;
		_newFriendIndicator.Show(0);
		NewMessages = 0;
			
		playerNameText.GetComponent<FontLoader>().SetString(info.username);
		
		playerName = info.username;
		
		// The friend is whichever side of the request is not the local user. For example, sender 5
		// and receiver 9, seen by user 9, gives playerId 5.
		if (info.receiverId != MainSupport.userId)
		{
			playerId = info.receiverId;
		}
		else
		{
			playerId = info.senderId;
		}
		
		string statusString = string.Empty;
		UnityEngine.Color statusColor = Color.white;
			
		switch (info.status)
		{
		case FriendRequestStatus.Accepted:
			_buttonsContainer.SetActive(true);
			UpdateButtons(info.online);
			_profileButton.UpdateColors(info.online);
			if (info.online)
			{
				statusString = "Online";
				statusColor = Color.green;
						
			}
			else
			{
				statusString = "Offline";					
				statusColor = Color.gray;						
			}
	        pendingContainer.SetActive(false);
	        UpdateChatButton(info.online);
        	// Challenging needs both an online friend and a current state that allows battles.
        	UpdateButton(_challengeButton, StateMachine.currentStateObject._allowBattle && info.online);
			break;
		case FriendRequestStatus.Pending:
			
			statusString = "Pending";
			statusColor = Color.gray;
						
			// An incoming request shows the accept/decline container and a new-friend marker. An
			// outgoing one keeps the buttons visible but disables chat and challenge.
			if (info.receiverId == MainSupport.UserId)
			{
				pendingContainer.SetActive(true);
				
				_buttonsContainer.SetActive(false);
				
				_newFriendIndicator.Show(1);
			}
			else
			{
				pendingContainer.SetActive(false);
				_buttonsContainer.SetActive(true);
				UpdateButton(_chatButton, false);
	        	UpdateButton(_challengeButton, false);
			}
			_profileButton.UpdateColors(false);
			break;
		// Ignored requests leave the status text empty and white, and both containers stay as they
		// were.
		case FriendRequestStatus.Ignored:
			break;
		}
		
		statusText.Text = statusString;
		// lighted picks _lightedColor, otherwise _normalColor.
		_backgroundButton.SetColor(!lighted ? _normalColor : _lightedColor);
		statusText.SetColor(statusColor);
		
		_chatButton.AddValueChangedDelegate(HandleButtonPress);
		_challengeButton.AddValueChangedDelegate(HandleButtonPress);
		_removeButton.AddValueChangedDelegate(HandleButtonPress);
		_profileButton.AddValueChangedDelegate(HandleButtonPress);
	}
	
	/// <summary>
	/// Any friendly match in progress is reset before dispatch. SelectedItem is set first so the
	/// overlay's Chat and RemoveFriend run with this row selected.
	/// </summary>
	private void HandleButtonPress(IUIObject obj)
	{
		GlobalUIController.playSoundEffect();
		
		FriendMatch.Reset();
		FriendsOverlay.Instance.ReleaseFriendMatchHandler();
		
		_friendsOverlay.SelectedItem = this;
		
		if (obj == _chatButton)
			_friendsOverlay.Chat();
		else if (obj == _challengeButton)
			Challenge();
		else if (obj == _removeButton)
			_friendsOverlay.RemoveFriend();
		else if (obj == _profileButton.UIButton)
			Profile();
	}
	
	/// <summary>
	/// When online, every button in the container is enabled. When offline, all of them are greyed
	/// except the remove button, which keeps its current state.
	/// </summary>
	private void UpdateButtons(bool online)
	{
		foreach (UIButton button in _buttonsContainer.GetComponentsInChildren<UIButton>())
		{
			if (button != _removeButton || online)
				UpdateButton(button, online);
		}
	}
	
	private void UpdateButton(UIButton button, bool enabled)
	{
		button.controlIsEnabled = enabled;
		// Greys the first PackedSprite under the button, inactive ones included, to mark it
		// disabled.
		button.GetComponentsInChildren<PackedSprite>(true)[0].SetColor(!enabled ? Color.gray : Color.white);
	}
	
	public void UpdateChatButton(bool enabled)
	{
		if (_chatButton.GetComponentsInChildren<PackedSprite>(true) != null)
			UpdateButton(_chatButton, enabled);
	}
	
	private void Chat()
	{
	}
	
	/// <summary>
	/// Shows loader text, then requests the profile for playerId. The reply arrives in ShowProfile.
	/// </summary>
	private void Profile()
	{
		LoaderIcon.Get().SetFeedbackText(Translations.GetString(1050), false);
		
		MessageCreator._GetProfileInformation(new DelegateGetProfileInfo(ShowProfile), playerId);
	}
	
	/// <summary>
	/// An empty error means success: the loader hides at once and the profile card opens. Otherwise
	/// the loader shows a translated failure text for 2 seconds.
	/// </summary>
	private void ShowProfile(string error, ProfileInformation info)
	{
		if (string.IsNullOrEmpty(error))
		{
			LoaderIcon.Get().Hide(string.Empty, 0.0f);
			
			ProfileCard.Instance.Show(info);
		}
		else
		{
			LoaderIcon.Get().Hide(Translations.GetString(1722), 2.0f);
		}
	}
	
	/// <summary>
	/// Marks a new outgoing friendly match (not joining, join code -1), hands the friend to the
	/// overlay's match handler, then opens deck selection.
	/// </summary>
	private void Challenge()
	{
		FriendMatch.friendlyMatchStarted = true;
		FriendMatch.joining = false;
		FriendMatch.joinCode = -1;
				
		_friendsOverlay.FriendMatchHandler.SetFriendToChallenge(playerId);
		
		DeckSelection.Show(null, Translations.GetString(1148));
	}
	
	private void RemoveFriend()
	{
		_friendsOverlay.RemoveFriend();
	}
	
	private void PendingAccept()
	{
		GlobalUIController.playSoundEffect();
	
	    // Replies for this request's sender/receiver pair. Notifications are updated right away,
	    // without waiting for the server's answer.
	    MessageCreator._ConfirmFriendRequests(PendingReply, friendInfo.senderId, friendInfo.receiverId, FriendRequestStatus.Accepted);
		
        _friendsOverlay.UpdateNotifications();
	}
	
	private void PendingDecline()
	{
		GlobalUIController.playSoundEffect();
		
        MessageCreator._ConfirmFriendRequests(PendingReply, friendInfo.senderId, friendInfo.receiverId, FriendRequestStatus.Ignored);
		
        _friendsOverlay.UpdateNotifications();
	}
	
	/// <summary>
	/// On success the friend list is reloaded so this row shows its new status; errors are only
	/// logged.
	/// </summary>
	private void PendingReply(string error)
    {
        Debug.Log("PendingFriendReply: " + (!string.IsNullOrEmpty(error) ? error : "Success"));
		
        if (string.IsNullOrEmpty(error))
		{
            _friendsOverlay.UpdateFriends();
		}
    }
}
