/*
 * Shows a persistent friend list and per-friend chat overlay that slides a view container between
 * hidden and visible local positions. Init instantiates the prefab's FriendsListHelper and copies
 * its references into fields, and Start relies on those fields. Start also begins a two-second
 * poll; when a reply flags changes, the overlay refetches the friend list or the new chat
 * messages. Friend list replies rebuild or reuse scroll list items, carry unread counts across by
 * player id, and add the child notification indicators into the overlay badge. Chat messages for
 * all friends pile up in one list that is filtered by the selected friend when the chat view is
 * drawn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GarbeRio.Extraordinaries.Server;
using UnityEngine;

public class FriendsOverlay : MonoBehaviour
{
    #region Private Fields
    private PackedSprite _background;
    /// <summary>
    /// Decides which view is active, what Update syncs, and whether Show turns the back button on.
    /// </summary>
    private ViewState _state;
    /// <summary>
    /// Rebuilt in display order on each successful friends reply, and appended to by
    /// AddFriendReply. GetPlayerName searches it.
    /// </summary>
    private List<FriendInformation> _friends = new List<FriendInformation>();
    /// <summary>
    /// Stays null until Init runs; Init uses that null check so its setup happens only once.
    /// </summary>
    private FriendsListHelper _friendsListHelper;
    private Transform _friendsButton;
    private UIScrollList _friendsScrollList;
    private GameObject _friendsListItem;
    private UITextField _addFriendTextField;
    private Transform _friendDropdownMenu;
    private FriendListViewContainer _viewContainer;
    /// <summary>
    /// Local positions of the view container. Show compares the container's position with
    /// _visiblePos to decide whether to open or close.
    /// </summary>
    private Vector3 _visiblePos = new Vector3(1.2f, -2.4f, 0f);
    private Vector3 _hiddenPos = new Vector3(1.2f, -50f, 0f);
    /// <summary>
    /// Camera offset applied most recently, so that AdjustIconPosWithDelay moves the overlay by the
    /// change only.
    /// </summary>
    private Vector3 _cameraOffset = Vector3.zero;
    private Transform selectedView;
    private GameObject _chatListItem;
    private SpriteText _overlayTitle;
    private UITextField _chatTextField;
    private UIScrollList _chatScrollList;
    /// <summary>
    /// Holds sent and received messages for every friend. UpdateChatView picks out those for the
    /// selected friend.
    /// </summary>
    private List<ChatMessageData> _chatMessageData = new List<ChatMessageData>();
    /// <summary>
    /// True while a poll request is waiting for its reply, which stops FriendPollMessage from
    /// sending another.
    /// </summary>
    private bool _polling;
    private FriendsListItem _selectedItem;
    private FriendMatchHandler _friendMatchHandler;
    private int _notifications;
    private SpriteText _onlineCountText;
    private NotificationIndicator _overlayIndicator;
    private ScrollBar _friendsScrollBar;
    /// <summary>
    /// Set once the friends list overflows its viewable area; Update moves the bar only while it is
    /// set.
    /// </summary>
    private bool _friendsScrollBarEnabled;
    private ScrollBar _chatScrollBar;
    private bool _chatScrollBarEnabled;
    private static FriendsOverlay _instance;
    /// <summary>
    /// Alternates with each item added, so consecutive list items get different lighting.
    /// </summary>
    private bool _lightedItem = true;
    /// <summary>
    /// Cache of child indicators that UpdateNotifications adds up; UpdateIndicators refreshes it.
    /// </summary>
    private List<NotificationIndicator> _indicators = new List<NotificationIndicator>();
    #endregion

    #region Enums
    public enum ViewState
    {
        FriendList,
        Chat
    }
    #endregion

    /// <summary>
    /// Set by Show and Hide. Update does nothing while it is false.
    /// </summary>
    public static bool Visible { get; private set; }

    /// <summary>
    /// Goes through Instance, so reading it can create the overlay object.
    /// </summary>
    public static List<FriendInformation> Get_friends
    {
        get
        {
            return Instance._friends;
        }
    }

    #region FriendMatch
    /// <summary>
    /// Start callback for the friend match handler. It hooks the loader's cancel button to
    /// CancelFriendMatch.
    /// </summary>
    private void StartFriendMatch()
    {
        Debug.Log("FriendMatch Started");
        LoaderIcon.Get().EnableCancelButton(CancelFriendMatch);
    }

    private void UpdateLoaderFeedback(string text)
    {
        LoaderIcon.Get().SetFeedbackText(text, false);
    }

    /// <summary>
    /// Cancels the handler, shows the cancel text, and leaves the loader on screen for two seconds
    /// through HideLoader.
    /// </summary>
    private void CancelFriendMatch()
    {
        _friendMatchHandler.Cancel();
        Debug.Log("FriendMatch cancelled");
        LoaderIcon.Get().SetFeedbackText("FriendMatch cancelled", false);
        HideLoader();
    }

    /// <summary>
    /// Translates the raw error before showing it, then closes the loader after the same two-second
    /// delay.
    /// </summary>
    private void HandleFriendMatchError(string error)
    {
        Debug.LogError("FriendMatch error: " + error);
        error = MainSupport.TranslationFromError(error);
        LoaderIcon.Get().SetFeedbackText(error, false);
        HideLoader();
    }

    private void HideLoader()
    {
        StartCoroutine(CloseLoader());
    }

    /// <summary>
    /// Leaves the loader's feedback text visible for two seconds, then destroys the loader's game
    /// object.
    /// </summary>
    private IEnumerator CloseLoader()
    {
        yield return new WaitForSeconds(2f);
        Destroy(LoaderIcon.Get().gameObject);
    }

    /// <summary>
    /// Formats the code into translated string 3121 and puts it on the loader.
    /// </summary>
    private void HandleGameCode(int code)
    {
        Debug.Log("GameCode: " + code);
        UpdateLoaderFeedback(Translations.GetString(3121, code));
    }

    /// <summary>
    /// Resets FriendMatch and drops the handler, so the next FriendMatchHandler read builds a new
    /// one.
    /// </summary>
    public void ReleaseFriendMatchHandler()
    {
        FriendMatch.Reset();
        _friendMatchHandler = null;
    }

    /// <summary>
    /// Built lazily with this class's five loader callbacks. The setter can replace the handler or
    /// clear it.
    /// </summary>
    public FriendMatchHandler FriendMatchHandler
    {
        get
        {
            if (_friendMatchHandler == null)
            {
                _friendMatchHandler = new FriendMatchHandler(
                    StartFriendMatch,
                    UpdateLoaderFeedback,
                    CancelFriendMatch,
                    HandleFriendMatchError,
                    HandleGameCode);
            }
            return _friendMatchHandler;
        }
        set { _friendMatchHandler = value; }
    }
    #endregion

    #region MonoBehaviour functions
    /// <summary>
    /// Reuses an overlay already in the scene, or else creates one on a new GameObject; either way
    /// it is kept across scene loads. A newly created one has no helper until Init is called.
    /// </summary>
    public static FriendsOverlay Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<FriendsOverlay>();
                if(_instance == null)
                {
                    _instance = new GameObject("_FriendsOverlay").AddComponent<FriendsOverlay>();
                }
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    /// <summary>
    /// _instance is left as is, but Unity's overloaded null check treats the destroyed object as
    /// null, so the next Instance read searches again.
    /// </summary>
    public static void DeleteFriendOverlay()
    {
        if (_instance != null)
        {
            Destroy(_instance.gameObject);
        }
    }

    public FriendsListItem SelectedItem
    {
        get
        {
            // ReferenceEquals sees a live C# reference, while Unity's == reports the object as
            // destroyed. In that case the getter swaps in the current list item with the same
            // playerId, or null if there is none.
            if (!ReferenceEquals(_selectedItem, null) && _selectedItem == null && _selectedItem.playerId != 0)
            {
                _selectedItem = GetFriendListItem(_selectedItem.playerId);
            }
            return _selectedItem;
        }
        set { _selectedItem = value; }
    }

    /// <summary>
    /// Adds up the counts of every cached indicator except the overlay's own and shows the total on
    /// the overlay indicator. It fills the cache on first use, then nudges the friends scroll list
    /// by a tiny wheel step.
    /// </summary>
    public void UpdateNotifications()
    {
        _notifications = 0;
        if(_indicators.Count == 0)
        {
            UpdateIndicators();
        }
        foreach(NotificationIndicator i in _indicators)
        {
            if (i != _overlayIndicator)
            {
                _notifications += i.Notifications;
            }
        }
        _overlayIndicator.Show(_notifications);
        _friendsScrollList.ScrollWheel(.01f);
    }

    /// <summary>
    /// Includes inactive children. It runs after friend list rebuilds so the cache matches the
    /// current children.
    /// </summary>
    private void UpdateIndicators()
    {
        _indicators.Clear();
        _indicators.AddRange(GetComponentsInChildren<NotificationIndicator>(true));
    }

    /// <summary>
    /// The setup inside the guard runs once per overlay. The friend list request at the end runs on
    /// every call.
    /// </summary>
    public void Init(GameObject friendsOverlayPrefab)
    {
        if(_friendsListHelper == null)
        {
            _friendsListHelper = ((GameObject)Instantiate(friendsOverlayPrefab)).GetComponent<FriendsListHelper>();
            _friendsListHelper.transform.parent = transform;
            _friendsListHelper.transform.localPosition = Vector3.zero;
            _friendsButton = _friendsListHelper._friendsButton;
            _friendsScrollList = _friendsListHelper._friendsScrollList;
            _friendsListItem = _friendsListHelper._friendListItem;
            _addFriendTextField = _friendsListHelper._addFriendTextField;
            _friendDropdownMenu = _friendsListHelper._friendDropdownMenu;
            _viewContainer = _friendsListHelper._viewContainer;
            _chatListItem = _friendsListHelper._chatListItem;
            _chatTextField = _friendsListHelper._chatTextField;
            _chatScrollList = _friendsListHelper._chatScrollList;
            _overlayTitle = _friendsListHelper.OverlayTitle;
            _background = _friendsListHelper.Background;
            _onlineCountText = _friendsListHelper.OnlineCountText;
            _friendsScrollBar = _friendsListHelper.friendsScrollBar;
            _chatScrollBar = _friendsListHelper.chatScrollBar;
            _overlayIndicator = _friendsListHelper.NotificationIndicator;

            // Also clears the background blocker and sets ChallengePopup.Visible to false.
            ShowChallengePopup(false);
            _viewContainer.transform.localPosition = _hiddenPos;

            // Hide starts the slide tween, which locks UI input until UnlockInput runs.
            Hide();
            UnselectItem();
            ShowView(ViewState.FriendList);

            AdjustIconPos();

            // AdjustIconPos adds only a y change, and it runs at least a frame later, so this z
            // value is kept.
            Vector3 pos = transform.position;
            pos.z = -20f;
            transform.position = pos;
        }

        MessageCreator._GetFriends(UpdateFriendsList);
    }

    /// <summary>
    /// Uses fields that Init fills, so Init must run first. The commit delegates let a committed
    /// text field send chat or add a friend. The language subscription is removed in OnDestroy.
    /// </summary>
    void Start()
    {
        StartCoroutine(FriendPollMessage());
        _chatTextField.SetCommitDelegate(ChatSendMessage);
        _addFriendTextField.SetCommitDelegate(AddFriend);
        _viewContainer.transform.localPosition = _hiddenPos;
        Translations.LanguageChangedEvent += UpdateFontChange;
    }

    /// <summary>
    /// The overlay outlives scene loads, so it realigns to the new scene's camera.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        AdjustIconPos();
    }

    public void AdjustIconPos(bool delay = true)
    {
        StartCoroutine(AdjustIconPosWithDelay(delay));
    }

    /// <summary>
    /// Works out a target offset and moves by its difference from the previous one. For example, a
    /// previous y of 3 and a new y of 5 moves the overlay up 2 and stores 5. In the main game
    /// outside the tutorial, it uses the negated camera adjustment and a 0.9 alpha background.
    /// Otherwise it uses the camera's y minus the adjustment.
    /// </summary>
    IEnumerator AdjustIconPosWithDelay(bool delay)
    {
        Vector3 newCameraOffset = Vector3.zero;
        if (delay)
        {
            // Even a zero-second wait yields, which puts the calculation off to a later frame.
            yield return new WaitForSeconds(0);
        }
        if (StateMachine.currentState == STATES.MainGame && !GarbeRio.GameEngine.TutorialManager.GameStarted)
        {
            _background.SetColor(new Color(1f, 1f, 1f, 0.9f));
            newCameraOffset = new Vector3(0f, (float)(-Camera.main.GetComponent<iPadCameraAdjust>().PositionAdjustment()), 0f);
        }
        else
        {
            _background.SetColor(Color.white);
            newCameraOffset = new Vector3(0f, (Camera.main.transform.position.y - (float)Camera.main.GetComponent<iPadCameraAdjust>().PositionAdjustment()), 0f);
        }
        transform.position += (newCameraOffset - _cameraOffset);
        _cameraOffset = newCameraOffset;
        yield return null;
    }

    /// <summary>
    /// Only while visible, keeps the active view's scroll bar in line with its list's scroll
    /// position.
    /// </summary>
    void Update()
    {
        if (!Visible)
        {
            return;
        }
        if (_state == ViewState.FriendList)
        {
            if (_friendsScrollBarEnabled)
            {
                _friendsScrollBar.UpdateBarPosition(_friendsScrollList.ScrollPosition);
            }
        }
        else if (_state == ViewState.Chat)
        {
            if (_chatScrollBarEnabled)
            {
                _chatScrollBar.UpdateBarPosition(_chatScrollList.ScrollPosition);
            }
        }
    }

    void EnableBackButton(bool enabled)
    {
        // Shows and enables the button together, or hides and disables it together.
        _friendsListHelper.BackButton.gameObject.SetActive(enabled);
        _friendsListHelper.BackButton.controlIsEnabled = enabled;
    }

    /// <summary>
    /// Shifts the dropdown menu 100 units along x, as UnselectItem does, then turns on only the
    /// view for the new state. The chat branch dereferences SelectedItem, so a friend must be
    /// selected. It also zeroes that friend's unread count and rebuilds the chat view.
    /// </summary>
    private void ShowView(ViewState newState)
    {
        _friendDropdownMenu.position += new Vector3(100f, 0f, 0f);
        _state = newState;
        EnableBackButton(false);
        _viewContainer.SetViewsActive(false);
        selectedView = _viewContainer.GetView(_state);
        selectedView.gameObject.SetActive(true); 
        switch (_state)
        {
            case ViewState.FriendList:
                _overlayTitle.Text = "FRIEND LIST";
                break;
            case ViewState.Chat:
                _overlayTitle.Text = SelectedItem.playerName.ToUpper();
                SelectedItem.NewMessages = 0;
                UpdateNotifications();
                EnableBackButton(true);
                UpdateChatView();
                break;
        }
    }

    /// <summary>
    /// Runs for the overlay's lifetime. Every two seconds it sends a poll, but only when none is
    /// outstanding and the connection buffer is empty. FriendPollReply clears the flag.
    /// </summary>
    private IEnumerator FriendPollMessage()
    {
        while (true)
        {
            if (!_polling && ConnectionManager.isEmptyBuffer())
            {
                _polling = true;
                MessageCreator._FriendPollMessage(FriendPollReply);
            }
            yield return new WaitForSeconds(2f);
        }
    }

    /// <summary>
    /// Ignores the error and acts on the two flags: new messages fetch chat, and a friend change
    /// refetches the list.
    /// </summary>
    private void FriendPollReply(string error, bool shouldUpdate, bool newMessages)
    {
        _polling = false;
        if (newMessages)
        {
            GetChat();
        }
        if (shouldUpdate)
        {
            UpdateFriends();
        }
    }

    #region Handle Requests
    /// <summary>
    /// Sorts by status, then by not-online, then by username. It then moves pending requests the
    /// local user sent to the end, keeping their order. For example, [A sent-pending, B, C] becomes
    /// [B, C, A].
    /// </summary>
    private List<FriendInformation> OrderFriendList(List<FriendInformation> toBeOrderedFriendList)
    {
        toBeOrderedFriendList = toBeOrderedFriendList.JalririaOrderBy(x => x.status, x => !x.online, x => x.username);
        List<FriendInformation> reposition = new List<FriendInformation>();

        for (int i = 0; i < toBeOrderedFriendList.Count; i++)
        {
            FriendInformation friend = toBeOrderedFriendList[i];
            if (friend.status == FriendRequestStatus.Pending && friend.senderId == MainSupport.UserId)
            {
                reposition.Add(friend);
                toBeOrderedFriendList.Remove(friend);
                // Remove shifts the next friend into index i, so the index is stepped back to look
                // at it.
                i--;
            }
        }
        toBeOrderedFriendList.AddRange(reposition);
        return toBeOrderedFriendList;
    }

    /// <summary>
    /// Applies a friends reply: rebuilds _friends and the list items, restores unread counts and
    /// scroll position, shows or hides the challenge popup, and refreshes the online count, scroll
    /// bar and notifications. An error is only logged.
    /// </summary>
    private void UpdateFriendsList(string error, FriendInformation[] friends, FriendMatchData[] matches)
    {
        if (string.IsNullOrEmpty(error))
        {
            _friendsScrollList.positionItemsImmediately = false;
            float friendScrollPos = _friendsScrollList.ScrollPosition;

            // Unread counts are saved as flat pairs [id, count, id, count] before items are reused
            // or removed. For example, ids 7 and 9 with 2 and 0 unread give [7,2,9,0], and friend
            // 9 later reads messages[3].
            List<int> messages = new List<int>();
            foreach(FriendsListItem item in _friendsScrollList.GetComponentsInChildren<FriendsListItem>(true))
            {
                messages.Add(item.playerId);
                messages.Add(item.NewMessages);
            }

            _friends.Clear();
            // A null array becomes an empty list.
            List<FriendInformation> orderedFriendsList = OrderFriendList(friends != null ? new List<FriendInformation>(friends) : new List<FriendInformation>());

            // First fill: when the list has no items, each friend gets a new item in sorted order.
            if (friends != null && _friendsScrollList.Count == 0)
            {
                _lightedItem = true;
                _friendsScrollList.ClearList(true);
                foreach (FriendInformation friend in orderedFriendsList)
                {
                    _friends.Add(friend);
                    GameObject go = Instantiate(_friendsListItem) as GameObject;
                    FriendsListItem item = go.GetComponent<FriendsListItem>();
                    item.Set(friend, _lightedItem, _friendsScrollList);
                    _lightedItem = !_lightedItem;
                    _friendsScrollList.AddItem(go);

                    if (messages.Contains(item.playerId))
                    {
                        item.NewMessages = messages[messages.IndexOf(item.playerId) + 1];
                        if (item.NewMessages > 0)
                        {
                            item.UpdateChatButton(true);
                        }
                    }
                    // A pending request addressed to the local user refreshes the notification
                    // totals.
                    if (friend.status == FriendRequestStatus.Pending && friend.receiverId == MainSupport.userId)
                    {
                        UpdateNotifications();
                    }
                }
            }
            else if (friends != null)
            {
                // Later fills: items are reused by index and rewritten by Set, and new items are
                // made only beyond the existing count.
                bool newGameObject = false;
                int i;
                GameObject go = null;
                for (i = 0; i < orderedFriendsList.Count; i++)
                {
                    newGameObject = false;
                    FriendInformation friend = orderedFriendsList[i];
                    _friends.Add(friend);
                    go = null;
                    if (_friendsScrollList.GetItem(i) != null)
                    {
                        go = _friendsScrollList.GetItem(i).gameObject;
                    }
                    if (go == null)
                    {
                        newGameObject = true;
                        go = Instantiate(_friendsListItem) as GameObject;
                    }
                    FriendsListItem item = go.GetComponent<FriendsListItem>();
                    item.Set(friend, _lightedItem, _friendsScrollList);
                    _lightedItem = !_lightedItem;
                    if (newGameObject)
                    {
                        _friendsScrollList.AddItem(go);
                    }

                    if (messages.Contains(item.playerId))
                    {
                        item.NewMessages = messages[messages.IndexOf(item.playerId) + 1];
                        if (item.NewMessages > 0)
                        {
                            item.UpdateChatButton(true);
                        }
                    }

                    if (friend.status == FriendRequestStatus.Pending && friend.receiverId == MainSupport.userId)
                    {
                        UpdateNotifications();
                    }
                }
                //Remove from index i until Count as we have less friends then we have objects.

                if (i < _friendsScrollList.Count)
                {
                    // Removes from the end so the indices still to be removed stay valid. For
                    // example, 5 items and 3 friends removes index 4, then index 3.
                    for (int r = _friendsScrollList.Count - 1; r >= i; r--)
                    {
                        _friendsScrollList.RemoveItem(r, true);
                    }
                }
            }
            // Only the first match is shown.
            if (matches != null && matches.Length > 0)
            {
                Debug.Log("GOT A CHALENGE!");
                ShowChallengePopup(true, matches[0]);
            }
            else if (ChallengePopup.Visible)
            {
                // The challenge was called off.
                HideChallengePopup();
            }

            _onlineCountText.Text = _friends.FindAll(x => x.online).Count.ToString();
            // Sizes the bar to the viewable height and the total height, which is viewable plus
            // any positive overflow. Then it restores the scroll position saved before the
            // rebuild.
            _friendsScrollBar.Initialize(_friendsScrollList.viewableArea.y, _friendsScrollList.viewableArea.y + (_friendsScrollList.UnviewableArea > 0 ? _friendsScrollList.UnviewableArea : 0), false);
            _friendsScrollList.ScrollPosition = friendScrollPos;
            if (_friendsScrollList.UnviewableArea > 0)
            {
                _friendsScrollBarEnabled = true;
            }
            // Refreshes the cache first, so indicators on the rebuilt items are counted.
            UpdateIndicators();
            UpdateNotifications();
        }
        else
        {
            Debug.LogError("GetFriends error: " + error);
        }
    }
    #endregion

    /// <summary>
    /// GetComponentsInChildren skips inactive objects by default. All views are activated so
    /// FontLoaders in every view update, and then only the current view is turned back on.
    /// </summary>
    private void UpdateFontChange()
    {
        _viewContainer.SetViewsActive(true);
        foreach (FontLoader fl in _friendsListHelper.transform.GetComponentsInChildren<FontLoader>())
        {
            fl.UpdateFont();
        }
        _viewContainer.SetViewsActive(false);
        selectedView = _viewContainer.GetView(_state);
        selectedView.gameObject.SetActive(true);
    }

    public void HideChallengePopup()
    {
        ShowChallengePopup(false);
    }

    /// <summary>
    /// The default argument new FriendMatchData() requires FriendMatchData to be a value type.
    /// Hiding always clears the blocker and puts it back at z 0.2. Showing sets a white blocker at
    /// the popup's local z plus 0.1, unless the blocker is already white.
    /// </summary>
    void ShowChallengePopup(bool show, FriendMatchData data = new FriendMatchData())
    {
        _friendsListHelper.ChallengePopup.gameObject.SetActive(show);
        if(!show || _friendsListHelper.BackgroundBlocker.Color != Color.white)
        {
            EnableBackgroundBlocker(show, !show ? Color.clear : Color.white, !show ? 0.2f : _friendsListHelper.ChallengePopup.transform.localPosition.z + 0.1f);
        }
        if (show)
        {
            AudioManager.Instance.PlaySfx(SFX.BattleBegin);
            _friendsListHelper.ChallengePopup.Show(data);
        }
        ChallengePopup.Visible = show;
    }

    /// <summary>
    /// Turns the blocker on or off, sets its color, and places it at zPos on the local z axis,
    /// centred.
    /// </summary>
    public void EnableBackgroundBlocker(bool enabled, Color color, float zPos = 0.2f)
    {
        _friendsListHelper.BackgroundBlocker.gameObject.SetActive(enabled);
        _friendsListHelper.BackgroundBlocker.SetColor(color);
        _friendsListHelper.BackgroundBlocker.transform.localPosition = new Vector3(0f, 0f, zPos);
    }

    /// <summary>
    /// Also works as a toggle: if the container already sits at the visible position, it calls Hide
    /// instead. In chat state it first clears the open friend's unread count so the badge total
    /// leaves it out.
    /// </summary>
    public void Show()
    {
        GlobalUIController.playSoundEffect();
        if (_state == ViewState.Chat)
        {
            SelectedItem.NewMessages = 0;
        }
        UpdateNotifications();
        EnableBackgroundBlocker(true, Color.clear);
        Visible = true;
        EnableBackButton(_state == ViewState.Chat);
        if (_viewContainer.transform.localPosition == _visiblePos)
        {
            Hide();
            return;
        }
        ToggleOpenButton(true);
        MoveToPosition(_visiblePos);
    }

    public void Hide()
    {
        Visible = false;
        ToggleOpenButton(false);
        MoveToPosition(_hiddenPos);
        EnableBackButton(false);
    }

    /// <summary>
    /// Locks UI input, then tweens the container in local space for 0.25 seconds. iTween calls
    /// UnlockInput on this object by method name when it finishes, so that method name must not
    /// change.
    /// </summary>
    private void MoveToPosition(Vector3 pos)
    {
        UIManager.instance.LockInput();
        iTween.MoveTo(_viewContainer.gameObject, iTween.Hash("position", pos, "time", .25f, "islocal", true, "oncomplete", "UnlockInput", "oncompletetarget", gameObject, "easetype", iTween.EaseType.easeInOutExpo));
    }

    /// <summary>
    /// The blocker is removed only at the end of a hide animation; after Show it stays active.
    /// </summary>
    void UnlockInput()
    {
        UIManager.instance.UnlockInput(true);
        if (!Visible)
        {
            EnableBackgroundBlocker(false, Color.clear);
        }
    }

    /// <summary>
    /// The open button and online count show while the overlay is closed; the close button shows
    /// while it is open.
    /// </summary>
    private void ToggleOpenButton(bool open)
    {
        _friendsListHelper.OpenButton.SetActive(!open);
        _friendsListHelper.CloseButton.SetActive(open);
        _onlineCountText.gameObject.SetActive(!open);
    }

    #region EventListeners
    /// <summary>
    /// Matches the commit delegate signature of the add-friend text field.
    /// </summary>
    public void AddFriend(IKeyFocusable control)
    {
        AddFriend();
    }

    /// <summary>
    /// A name equal to the player's own nick, ignoring case, is rejected, and empty text sends
    /// nothing. The field is cleared in every case.
    /// </summary>
    public void AddFriend()
    {
        GlobalUIController.playSoundEffect();
        string innerText = _addFriendTextField.Text;
        if (innerText.ToLower() == MainSupport.PlayerNick.ToLower())
        {
            Debug.LogWarning("AddFriend: Invalid username");
        }
        else if (!string.IsNullOrEmpty(innerText))
        {
            Debug.Log("Sending AddFriend message with parameter: " + innerText);
            MessageCreator._AddFriend(AddFriendReply, innerText);
        }
        _addFriendTextField.Text = string.Empty;
    }

    /// <summary>
    /// Appends the new friend at the end without sorting. The next full friends reply puts it in
    /// order. On error nothing changes.
    /// </summary>
    private void AddFriendReply(string error, FriendInformation friend)
    {
        if (string.IsNullOrEmpty(error))
        {
            _friends.Add(friend);
            GameObject go = Instantiate(_friendsListItem) as GameObject;
            go.GetComponent<FriendsListItem>().Set(friend, _lightedItem, _friendsScrollList);
            _lightedItem = !_lightedItem;
            _friendsScrollList.AddItem(go);
            _friendsScrollBar.Initialize(_friendsScrollList.viewableArea.y, _friendsScrollList.viewableArea.y + (_friendsScrollList.UnviewableArea > 0 ? _friendsScrollList.UnviewableArea : 0), false);
            if (_friendsScrollList.UnviewableArea > 0)
            {
                _friendsScrollBarEnabled = true;
            }
        }
    }

    /// <summary>
    /// Reads _selectedItem directly, so a friend must be selected before the confirmation popup
    /// opens.
    /// </summary>
    public void RemoveFriend()
    {
        SimplePopup sp = SimplePopup._PopupSmall();
        sp.Initialize(HandleRemoveFriendConfirmation, string.Empty, Translations.GetString(1975, _selectedItem.playerName), true, -40f, true, true, false, true);
    }

    private void HandleRemoveFriendConfirmation(bool confirm)
    {
        if (!confirm)
        {
            return;
        }
        // Uses the selection before UnselectItem clears it, so these two steps must stay in this
        // order.
        MessageCreator._RemoveFriend(RemoveFriendReply, _selectedItem.FriendInfo.senderId, _selectedItem.FriendInfo.receiverId);
        UnselectItem();
    }

    private void RemoveFriendReply(string error)
    {
        if (string.IsNullOrEmpty(error))
        {
            UpdateFriends();
        }
    }

    public void UpdateFriends()
    {
        MessageCreator._GetFriends(UpdateFriendsList);
    }

    public void Chat()
    {
        ShowView(ViewState.Chat);
    }

    /// <summary>
    /// Puts loading text on the loader and requests the local user's own profile; ShowProfile
    /// handles the reply.
    /// </summary>
    public void ProfileSelf()
    {
        LoaderIcon.Get().SetFeedbackText(Translations.GetString(1050), false);
        MessageCreator._GetProfileInformation(ShowProfile, MainSupport.UserId);
        GlobalUIController.playSoundEffect();
    }

    /// <summary>
    /// On success it hides the loader at once and opens the profile card. On error it hides the
    /// loader with translated text 1722 and a value of 2.
    /// </summary>
    private void ShowProfile(string error, ProfileInformation info)
    {
        if (string.IsNullOrEmpty(error))
        {
            LoaderIcon.Get().Hide(string.Empty, 0f);
            ProfileCard.Instance.Show(info);
            return;
        }
        LoaderIcon.Get().Hide(Translations.GetString(1722), 2f);
    }

    /// <summary>
    /// Clears the field directly and shifts the dropdown by the same 100 units as ShowView.
    /// </summary>
    public void UnselectItem()
    {
        _selectedItem = null;
        _friendDropdownMenu.position += new Vector3(100f, 0f, 0f);
    }

    public void ChatSendMessage(IKeyFocusable control)
    {
        ChatSendMessage();
    }

    /// <summary>
    /// The message is not added locally here; it reaches the chat view only when ChatReply gets it
    /// back. A friend must be selected.
    /// </summary>
    public void ChatSendMessage()
    {
        GlobalUIController.playSoundEffect();
        if (!string.IsNullOrEmpty(_chatTextField.Text))
        {
            ChatMessageData data = new ChatMessageData();
            data.message = _chatTextField.Text;
            data.senderId = MainSupport.userId;
            data.receiverId = SelectedItem.playerId;
            MessageCreator._ChatMessage(ChatReply, data);
            _chatTextField.Text = string.Empty;
        }
    }

    private void ChatReply(string error, ChatMessageData message)
    {
        if (string.IsNullOrEmpty(error))
        {
            _chatMessageData.Add(message);
            UpdateChatView();
        }
    }

    private void GetChat()
    {
        MessageCreator._GetChatMessage(GetChatReply);
    }

    /// <summary>
    /// Stores every message, and raises the sender's unread count unless that sender's chat is open
    /// and the overlay is visible. For example, with chat open on player 7 and the overlay shown, a
    /// message from 7 adds nothing, while one from 9 adds one.
    /// </summary>
    private void GetChatReply(string error, ChatMessageData[] data)
    {
        if (string.IsNullOrEmpty(error))
        {
            foreach (ChatMessageData message in data)
            {
                _chatMessageData.Add(message);
                FriendsListItem item = GetFriendListItem(message.senderId);
                if (item != null && ((_state != ViewState.Chat || message.senderId != _selectedItem.playerId) || !Visible))
                {
                    item.NewMessages += 1;
                }
            }
            if (_state == ViewState.Chat)
            {
                UpdateChatView();
            }
            UpdateNotifications();
        }
    }

    /// <summary>
    /// Searches the list items one by one, including inactive ones, and returns null when no item
    /// has that id.
    /// </summary>
    private FriendsListItem GetFriendListItem(int playerId)
    {
        foreach (FriendsListItem item in _friendsScrollList.GetComponentsInChildren<FriendsListItem>(true))
        {
            if (item.playerId == playerId)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Rebuilds the chat list from all stored messages that involve the selected friend. Each is
    /// inserted at index 0, so the last stored message comes first. The scroll position is reset to
    /// 0 after the scroll bar is resized.
    /// </summary>
    private void UpdateChatView()
    {
        _chatScrollList.ClearList(true);
        ChatListItem listItem = null;
        foreach (ChatMessageData message in _chatMessageData)
        {
            if (_selectedItem.playerId == message.senderId || _selectedItem.playerId == message.receiverId)
            {
                listItem = ((GameObject) Instantiate(_chatListItem)).GetComponent<ChatListItem>();
                listItem.Init(GetPlayerName(message.senderId), message);
                _chatScrollList.InsertItem(listItem.GetComponent<UIListItemContainer>(), 0);
            }
        }
        _chatScrollBar.Initialize(_chatScrollList.viewableArea.y, _chatScrollList.viewableArea.y + (_chatScrollList.UnviewableArea > 0 ? _chatScrollList.UnviewableArea : 0), true);
        _chatScrollList.ScrollPosition = 0;
        if (_chatScrollList.UnviewableArea > 0)
        {
            _chatScrollBarEnabled = true;
        }
    }

    /// <summary>
    /// Returns the player's own nick for their own id. Otherwise it returns the username of the
    /// first friend entry where the id is the sender or receiver, or an empty string if none
    /// matches.
    /// </summary>
    public string GetPlayerName(int playerId)
    {
        if (playerId == MainSupport.userId)
        {
            return MainSupport.playerNick;
        }
        foreach (FriendInformation friend in _friends)
        {
            if (friend.receiverId == playerId || friend.senderId == playerId)
            {
                return friend.username;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Keeps the selection but turns off the chat button when that friend is offline.
    /// </summary>
    public void Back()
    {
        ShowView(ViewState.FriendList);
        if(SelectedItem != null)
        {
            if (!SelectedItem.FriendInfo.online)
            {
                SelectedItem.UpdateChatButton(false);
            }
        }
    }
    #endregion

    /// <summary>
    /// Clears the static reference so Instance will not return this object after quitting.
    /// </summary>
    void OnApplicationQuit()
    {
        _instance = null;
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        // Undoes the subscription made in Start.
        Translations.LanguageChangedEvent -= UpdateFontChange;
    }
    #endregion
}
