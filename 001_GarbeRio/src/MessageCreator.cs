/*
 * Builds the client's requests to the game server. Each public method fills a message object from
 * its arguments and from shared client state (the session id from ConnectionManager, user data
 * from MainSupport), then passes it to one of the private helpers. The helpers stamp the message
 * with the next number from sequenceGenerator and wrap it in a ConnectionRequest whose internal
 * reply handler is MessageReplyHandler._ServerReply. They attach the caller's delegate and queue
 * the request with ConnectionManager, at the back of the buffer or, for the two login calls, at
 * the front. Login details are kept in MainSupport so _AutoRelogin can replay them, retrying
 * through _AutoReloginReply until it succeeds or runs out of attempts.
 */
using System.Collections.Generic;
using GarbeRio.Extraordinaries.Server;
using GarbeRio.GameEngine;
using System;
using UnityEngine;
using GenericServer;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Every member is static, so the counters and the stored relogin callback are shared by all
/// callers; starting a second relogin while one is running replaces the stored callback.
/// </summary>
public static class MessageCreator
{
	/// <summary>
	/// Number of login attempts in the current auto-relogin run. _AutoRelogin raises it before each
	/// attempt and _AutoReloginReply sets it back to 0 when it stops retrying.
	/// </summary>
	public static int autoReloginCount = 0;
	/// <summary>
	/// Callback of the current auto-relogin run. It is kept across retries so the final result is
	/// reported to it once, not once per attempt.
	/// </summary>
	private static DelegateResult autoReloginComplete;

	/// <summary>
	/// Next sequence number to hand out. _CreateMessage reads it and then increments it, so request
	/// numbers start at 0 and rise by one for each request created.
	/// </summary>
	public static int sequenceGenerator;
	/// <summary>
	/// Sequence number of the most recent GameToOpponentMessage created; other message types leave
	/// it unchanged.
	/// </summary>
	public static int discardMessageSequence;
	
	#region Helper
	/// <summary>
	/// Encodes the text as UTF-8, computes its MD5 digest and returns it as lower-case hex. The
	/// password methods below send this digest instead of the raw text. A null argument makes
	/// GetBytes throw ArgumentNullException.
	/// </summary>
	public static string HashString(string strToEncrypt)
	{
		UTF8Encoding ue = new UTF8Encoding();
		byte[] bytes = ue.GetBytes(strToEncrypt);
		
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
		byte[] hashBytes = md5.ComputeHash(bytes);
		
		string hashString = string.Empty;
		
		for (int x = 0; x < hashBytes.Length; x++)
		{
			// Each byte becomes hex padded to two digits, so 10 becomes "a" and then "0a", and 255
			// becomes "ff". Without the padding, bytes below 16 would shorten the string and shift
			// every later digit.
			hashString = hashString + System.Convert.ToString(hashBytes[x], 16).PadLeft(2, '0');
		}
		// MD5 always yields 16 bytes, so the loop has already built 32 characters and this padding
		// leaves the string unchanged.
		return hashString.PadLeft(32, '0');
	}

	// Create a message with a delegate to be called on reply!
	private static void _CreateAndSendMessage(System.Delegate endDel, Protocol protocol, Message msg, int tryReconnect)
	{
		// Builds the request with a retry value and appends it to the end of ConnectionManager's
		// buffer, behind anything already queued.
		ConnectionRequest connRequest = _CreateMessage(endDel, protocol, msg, tryReconnect);

		ConnectionManager._AddRequestToBuffer(connRequest);
	}

	private static void _CreateAndSendMessage(System.Delegate endDel, Protocol protocol, Message msg)
	{
		// Leaves TryReconnect at whatever ConnectionRequest starts with. The friend, chat, quest
		// and in-match calls use this overload.
		ConnectionRequest connRequest = _CreateMessage(endDel, protocol, msg);

		ConnectionManager._AddRequestToBuffer(connRequest);
	}
	
	private static void _CreateAndSendPriorityMessage(System.Delegate endDel, Protocol protocol, Message msg, int tryReconnect)
	{
		// Inserts the request at the front of the buffer, ahead of requests already waiting. Only
		// _LogIn and _LogInFacebook use this path.
		ConnectionRequest connRequest = _CreateMessage(endDel, protocol, msg, tryReconnect);
		
		ConnectionManager.Instance.AddRequestAsFirstInBuffer(connRequest);
	}

	private static ConnectionRequest _CreateMessage(System.Delegate endDel, Protocol protocol, Message msg, int tryReconnect)
	{
		// Numbering and delegate wiring happen in the overload below; this one only adds the retry
		// value, passed through unchanged. Values used in this class are 5 for most account and
		// game calls, 3 for store and leaderboard queries, 10 for influence purchases, 1 for logs
		// and 0 for the keep-alive.
		ConnectionRequest connRequest = _CreateMessage(endDel, protocol, msg);

		connRequest.TryReconnect = tryReconnect;

		return connRequest;
	}

	private static ConnectionRequest _CreateMessage(System.Delegate endDel, Protocol protocol, Message msg)
	{
		// provide the delegate here that will be called internally after request had been processed
		DelegateRequest reqDel = new DelegateRequest(MessageReplyHandler._ServerReply);
		// The number is assigned when the request is created, not when it is sent. A request
		// placed at the front of the buffer can therefore carry a higher number than requests
		// behind it. For example, with the counter at 7 this message gets 7 and the counter
		// becomes 8.
		msg.sequence = MessageCreator.sequenceGenerator;

		// This is checked before the increment, so discardMessageSequence equals this message's
		// own number.
		if (msg is GameToOpponentMessage)
			MessageCreator.discardMessageSequence = MessageCreator.sequenceGenerator;

		MessageCreator.sequenceGenerator++;

		// Every request shares the same internal handler; what differs between them is the message
		// object and the caller delegate added below.
		ConnectionRequest connRequest = new ConnectionRequest(reqDel, protocol, msg);

		// register the user delegate in the request - this will be called after processing internal delegate
		if (endDel != null)
		{
			connRequest.AddDelegate(endDel);
		}
		else
		{
			// A null delegate, as _LogMessage passes, only causes this error log. The request is
			// still returned and queued, just without a user callback.
			Debug.LogError("Request delegate was null!");
		}

		return connRequest;
	}
	#endregion
	
	#region Login, register, autologin
	/// <summary>
	/// The password is hashed before it is put in the message. The platform comes from GetPlatform,
	/// which always reports WEB.
	/// </summary>
	public static void _Register(DelegateRegisterResult del, string email, string password)
	{
		RegisterMessage regMsg = new RegisterMessage();

		regMsg.email = email;
		regMsg.password = HashString(password);
		regMsg.platform = ((int)GetPlatform());

		_CreateAndSendMessage(del, GenericServer.Protocol.Https, regMsg, 5);
	}
	
	/// <summary>
	/// Registers by social user id instead of a password, so nothing is hashed here.
	/// </summary>
	public static void _RegisterFacebook(DelegateRegisterResult del, string email, string fbUserId)
	{
		SocialRegisterMessage regMsg = new SocialRegisterMessage();

		regMsg.email = email;
		regMsg.userId = fbUserId;
		regMsg.platform = ((int)GetPlatform());
		
		_CreateAndSendMessage(del, GenericServer.Protocol.Https, regMsg, 5);
	}

	/// <summary>
	/// Clears and then records the identity that _AutoRelogin will reuse. A string that passes
	/// Validation._EmailFormat is stored as accountName, any other non-empty string as playerNick,
	/// and a null or empty string leaves both null.
	/// </summary>
	public static void _LogIn(DelegateResult del, string email, string password)
	{
		LoginMessage loginMsg = new LoginMessage();

		loginMsg.email = email;
		loginMsg.password = HashString(password);
		
		MainSupport.accountName = null;
		MainSupport.playerNick = null;
		
		if (!string.IsNullOrEmpty(email))
		{
			if (Validation._EmailFormat(email))
			{
				MainSupport.accountName = email;
			}
			else
			{
				MainSupport.playerNick = email;
			}
		}
		
		// Stores the password argument exactly as given. _AutoRelogin passes this value back into
		// _LogIn, which hashes it when it builds the message, so the server receives the same
		// digest on every relogin.
		MainSupport.accountPasswordHash = password;
		
		// The client version goes out with the login, so the server receives it before any other
		// queued request.
		loginMsg.clientVersion = VersionNumber.VERSION_NUMBER;
		
		_CreateAndSendPriorityMessage(del, Protocol.Https, loginMsg, 5); // we need prio, since pending requests won't be send until login is performed
	}
	
	/// <summary>
	/// Social login keyed by user id. _AutoRelogin calls this with a null email.
	/// </summary>
	public static void _LogInFacebook(DelegateResult del, string fbUserId, string email)
	{
		SocialLoginAndRegisterEmailMessage loginMsg = new SocialLoginAndRegisterEmailMessage();
		
		loginMsg.userId = fbUserId;
		loginMsg.providerPlatform = SOCIAL_PLATFORM.FACEBOOK;
		
		loginMsg.email = email;
		loginMsg.clientVersion = VersionNumber.VERSION_NUMBER;

		_CreateAndSendPriorityMessage(del, Protocol.Https, loginMsg, 5); // we need prio, since pending requests won't be send until login is performed
	}

	public static void _GetUserInfoAndCards(DelegateUserInfoAndCards del)
	{
		// The session id is read when the message is built, so a request created before a relogin
		// carries the session id that was current at the time.
		GetUserInfoAndCardsMessage uiMsg = new GetUserInfoAndCardsMessage(ConnectionManager.SessionId);
		uiMsg.clientVersion = VersionNumber.VERSION_NUMBER;

		_CreateAndSendMessage(del, Protocol.Https, uiMsg, 5);
	}

	public static void _GetProfileInformation(DelegateGetProfileInfo del, int userId)
	{
		// A lookup by id sends an empty user name.
		_GetProfileInformation(del, userId, string.Empty);
	}
	
	public static void _GetProfileInformation(DelegateGetProfileInfo del, string userName)
	{
		// A lookup by name sends -1 as the user id.
		_GetProfileInformation(del, -1, userName);
	}
	
	private static void _GetProfileInformation(DelegateGetProfileInfo del, int userId, string userName)
	{
		GetProfileInfoMessage profileMessage = new GetProfileInfoMessage(ConnectionManager.SessionId);
		profileMessage.userId = userId;
		profileMessage.username = userName;

		_CreateAndSendMessage(del, Protocol.Https, profileMessage, 5);
	}
	
	public static void _AutoRelogin(DelegateResult loginComplete)
	{
		// In the Unity editor this returns at once: no attempt is made, the counter does not
		// change, and loginComplete is never called.
		if (Application.isEditor) return;

		// On retries _AutoReloginReply passes back the stored callback, so this assignment keeps
		// the same one; the counter records one more attempt.
		autoReloginComplete = loginComplete;
		autoReloginCount++;
		
		// A non-empty facebook_id takes precedence over the stored account name or nickname.
		if (MainSupport.facebook_id != null && MainSupport.facebook_id != string.Empty)
		{
			_LogInFacebook(new DelegateResult(_AutoReloginReply), MainSupport.facebook_id, null);
		}
		else
		{
			string username = MainSupport.accountName;

			// Falls back to the nickname when the last login used a name that was not an email,
			// matching how _LogIn split the two.
			if (string.IsNullOrEmpty(username))
			{
				username = MainSupport.playerNick;
			}
			
			_LogIn(new DelegateResult(_AutoReloginReply), username, MainSupport.accountPasswordHash);		
		}
	}
	
	/// <summary>
	/// A null error ends the run at once. A failure while the count is 3 or below triggers another
	/// attempt, while a failure with the count above 3 ends the run and reports that error. Traced:
	/// attempts 1 to 3 fail and retry, and the fourth failure (count 4) stops, so there are at most
	/// four attempts.
	/// </summary>
	public static void _AutoReloginReply(string error)
	{
		bool completeLogin = false;

		if (error == null)
		{
			completeLogin = true;
		}
		else
		{
			if (autoReloginCount > 3)
			{
				completeLogin = true;
			}
			else
			{
				_AutoRelogin(autoReloginComplete);
			}
		}

		if (completeLogin)
		{
			// The count is reset before the callback runs, so a relogin started from inside the
			// callback counts from 1 again.
			autoReloginCount = 0;

			if (autoReloginComplete != null)
			{
				autoReloginComplete(error);
			}
		}
	}
	
	public static void _GetAccountCreatedMessage(DelegateAccountCreatedResult del)
	{
		GetAccountCreatedMessage getAccCreatedMsg = new GetAccountCreatedMessage(ConnectionManager.SessionId);

		_CreateAndSendMessage(del, Protocol.Https, getAccCreatedMsg, 5);
	}
	#endregion

	#region Decks
	/// <summary>
	/// Sends the whole deck together with the modified flag; the reply goes to the DelegateDeck
	/// callback.
	/// </summary>
	public static void _SynchroniseDeck(DelegateDeck del, DeckData deck, bool modified)
	{
		SynchroniseDeckMessage _msg = new SynchroniseDeckMessage(ConnectionManager.SessionId);
		_msg.deck = deck;
		_msg.modified = modified;

		_CreateAndSendMessage(del, Protocol.Https, _msg, 5);
	}

	/// <summary>
	/// Save and delete both send the full DeckData, not only an id.
	/// </summary>
	public static void _SaveDeck(DelegateDeck del, DeckData deck)
	{
		SaveDeckMessage _msg = new SaveDeckMessage(ConnectionManager.SessionId);
		_msg.deck = deck;

		_CreateAndSendMessage(del, Protocol.Https, _msg, 5);
	}

	public static void _DeleteDeck(DelegateDeck del, DeckData deck)
	{
		DeleteDeckMessage _msg = new DeleteDeckMessage(ConnectionManager.SessionId);
		_msg.deck = deck;

		_CreateAndSendMessage(del, Protocol.Https, _msg, 5);
	}
	
	/// <summary>
	/// Fetches the decks and the card pool in one request.
	/// </summary>
	public static void _GetDecksAndCardPool(DelegateDecksAndCardPool del)
	{
		GetDecksAndCardPoolMessage _msg = new GetDecksAndCardPoolMessage(ConnectionManager.SessionId);

		_CreateAndSendMessage(del, Protocol.Https, _msg, 5);
	}
	#endregion

	#region Tutorial Related
	/// <summary>
	/// Sends the chosen hero id; the tutorial calls below all use retry value 5.
	/// </summary>
	public static void _ChooseDefaultDeck(DelegateDefaultDeckChosen del, int heroId)
	{
		ChooseDefaultDeckMessage del_msg = new ChooseDefaultDeckMessage(ConnectionManager.SessionId);
		del_msg.heroId = heroId;

		_CreateAndSendMessage(del, Protocol.Https, del_msg, 5);
	}

	public static void _ChooseBooster(DelegateBoosterChosen del)
	{
		ChooseBoosterMessage cb_msg = new ChooseBoosterMessage(ConnectionManager.SessionId);

		_CreateAndSendMessage(del, Protocol.Https, cb_msg, 5);
	}

	/// <summary>
	/// Sends the picked card's id.
	/// </summary>
	public static void _ChooseTutorialElite(DelegateTutorialEliteChosen del, int cardId)
	{
		ChooseTutorialEliteMessage cte_msg = new ChooseTutorialEliteMessage(ConnectionManager.SessionId);
		cte_msg.cardID = cardId;

		_CreateAndSendMessage(del, Protocol.Https, cte_msg, 5);
	}

	public static void _UserSkippedTutorial(DelegateUserSkippedTutorial del)
	{
		SetUserSkippedTutorialMessage su_msg = new SetUserSkippedTutorialMessage(ConnectionManager.SessionId);

		_CreateAndSendMessage(del, Protocol.Https, su_msg, 5);
	}

	/// <summary>
	/// Marks a single tutorial, identified by tutorialId, as completed.
	/// </summary>
	public static void _UserCompletedTutorial(DelegateUserCompletedTutorial del, int tutorialId)
	{
		SetUserCompletedTutorialMessage su_msg = new SetUserCompletedTutorialMessage(ConnectionManager.SessionId);
		su_msg.tutorialId = tutorialId;

		_CreateAndSendMessage(del, Protocol.Https, su_msg, 5);
	}
	#endregion

	#region Actions with Card
	/// <summary>
	/// Card actions send only the card id and report back through a plain DelegateResult.
	/// </summary>
	public static void _ConvertToElite(DelegateResult del, int cardId)
	{
		ConvertToEliteMessage m = new ConvertToEliteMessage(ConnectionManager.SessionId);
		m.cardId = cardId;

		_CreateAndSendMessage(del, Protocol.Https, m, 5);
	}

	public static void _SellCardToVendor(DelegateResult del, int cardId)
	{
		SellCardToVendorMessage m = new SellCardToVendorMessage(ConnectionManager.SessionId);
		m.cardId = cardId;

		_CreateAndSendMessage(del, Protocol.Https, m, 5);
	}

	public static void _GetVendorPrices(DelegateGetVendorPrices del)
	{
		GetVendorPricesMessage m = new GetVendorPricesMessage(ConnectionManager.SessionId);

		_CreateAndSendMessage(del, Protocol.Https, m, 5);
	}
	#endregion

	#region Leaderboards 

	/// <summary>
	/// The leaderboard calls use retry value 3 instead of the 5 used by account calls.
	/// </summary>
	public static void _GetLeaderboards(DelegateGetLeaderboards del, bool peopleNearMe, int leaderboardRank)
	{
		// peopleNearMe and leaderboardRank are passed through the constructor rather than set as
		// fields.
		GetLeaderboardsMessage msg = new GetLeaderboardsMessage(ConnectionManager.SessionId, peopleNearMe, leaderboardRank);

		_CreateAndSendMessage(del, Protocol.Https, msg, 3);
	}

	public static void _GetRank(DelegateGetRank del)
	{
		GetRankMessage msg = new GetRankMessage(ConnectionManager.SessionId);

		_CreateAndSendMessage(del, Protocol.Https, msg, 3);
	}

	#endregion

	#region Purchasing

	/// <summary>
	/// Always returns WEB, so every platform field in this class carries that value cast to int.
	/// </summary>
	public static PLATFORM GetPlatform()
	{
		return PLATFORM.WEB;
	}

	public static void _GetWebStoreURL(DelegateGetWebStoreUrl del, List<String> parameters)
	{
		GetWebStoreUrlMessage _msg = new GetWebStoreUrlMessage(ConnectionManager.SessionId);
		// The caller's parameter list is attached as is.
		_msg.parameters = parameters;
		
		_CreateAndSendMessage(del, Protocol.Https, _msg, 3);
	}

	// responds to with GetInfluenceProductsReplyMessage
	public static void _GetInfluenceProducts(DelegateGetInfluenceProducts del)
	{
		// Only the influence product query sends a platform; the other product queries send just
		// the session.
		GetInfluenceProductsMessage _msg = new GetInfluenceProductsMessage(ConnectionManager.SessionId);
		_msg.platform = (int)GetPlatform();

		_CreateAndSendMessage(del, Protocol.Https, _msg, 3);
	}

	// responds to with GetBoosterProductsReplyMessage
	public static void _GetBoosterProducts(DelegateGetBoosterProducts del)
	{
		GetBoosterProductsMessage _msg = new GetBoosterProductsMessage(ConnectionManager.SessionId);

		_CreateAndSendMessage(del, Protocol.Https, _msg, 3);
	}

	// responds to with GetDeckProductsReplyMessage
	public static void _GetDeckProducts(DelegateGetDeckProducts del)
	{
		GetDeckProductsMessage _msg = new GetDeckProductsMessage(ConnectionManager.SessionId);

		_CreateAndSendMessage(del, Protocol.Https, _msg, 3);
	}
	
	// responds to with GetCardProductsReplyMessage
	public static void _GetCardProducts(DelegateGetCardProducts del)
	{
		GetCardProductsMessage _msg = new GetCardProductsMessage(ConnectionManager.SessionId);
		
		_CreateAndSendMessage(del, Protocol.Https, _msg, 3);
	}
	
	// responds to with GetPlaysetProductsReplyMessage
	public static void _GetPlaysetProducts(DelegateGetPlaysetProducts del)
	{
		GetPlaysetProductsMessage _msg = new GetPlaysetProductsMessage(ConnectionManager.SessionId);
		
		_CreateAndSendMessage(del, Protocol.Https, _msg, 3);
	}

	// responds to with PurchasedInfluenceReplyMessage
	public static void _PurchasedInfluenceProductWithMuneris(DelegatePurchasedInfluence del, int quantity, string productId, string source, string reason)
	{
		// Influence purchases use 10, the largest retry value in this class.
		PurchasedInfluenceMunerisMessage _msg = new PurchasedInfluenceMunerisMessage(ConnectionManager.SessionId);
		_msg.quantity = quantity;
		_msg.productId = productId;
		_msg.platform = (int)GetPlatform();
		_msg.source = source;
		_msg.reason = reason;

		_CreateAndSendMessage(del, Protocol.Https, _msg, 10);	
	}

	// responds to with PurchasedInfluenceReplyMessage
	public static void _PurchasedInfluenceProduct(DelegatePurchasedInfluence del, string receipt, string signature)
	{
		PurchasedInfluenceMessage _msg = new PurchasedInfluenceMessage(ConnectionManager.SessionId);
		// Receipt and signature are passed through unchanged, without hashing.
		_msg.receipt = receipt;
		_msg.signature = signature;
		_msg.platform = (int)GetPlatform();

		_CreateAndSendMessage(del, Protocol.Https, _msg, 10);
	}

	// responds to with GetInfluenceReplyMessage
	public static void _GetInfluence(DelegateGetInfluence del)
	{
		GetInfluenceMessage _msg = new GetInfluenceMessage(ConnectionManager.SessionId);
		
		_CreateAndSendMessage(del, Protocol.Https, _msg, 3);
	}

	// responds to with PurchaseReplyMessage
	public static void _PurchaseCard(DelegatePurchase del, int cardClass)
	{
		// Cards are bought by class; boosters and decks are bought by product id string.
		PurchaseCardMessage _msg = new PurchaseCardMessage (ConnectionManager.SessionId);
		_msg.cardClass = cardClass;

		_CreateAndSendMessage(del, Protocol.Https, _msg, 3);
	}

	// responds to with PurchaseReplyMessage
	public static void _PurchaseBooster(DelegatePurchaseBooster del, string productID)
	{
		PurchaseBoosterMessage _msg = new PurchaseBoosterMessage (ConnectionManager.SessionId);
		_msg.productID = productID;

		_CreateAndSendMessage (del, Protocol.Https, _msg, 3);
	}

	// responds to with PurchaseReplyMessage
	public static void _PurchaseDeck(DelegatePurchase del, string productID)
	{
		PurchaseDeckMessage _msg = new PurchaseDeckMessage(ConnectionManager.SessionId);
		_msg.productID = productID;
		
		_CreateAndSendMessage(del, Protocol.Https, _msg, 3);
	}

	// responds to with PurchaseReplyMessage
	public static void _PurchasePlayset(DelegatePurchase del, GameConstants.Faction faction)
	{
		PurchasePlaysetMessage _msg = new PurchasePlaysetMessage(ConnectionManager.SessionId);
		// The faction enum is sent as its integer value.
		_msg.faction = (int)faction;
		
		_CreateAndSendMessage(del, Protocol.Https, _msg, 3);
	}
	#endregion

	#region Social/Friends Related
	public static void _GetFriends(DelegateGetFriends callback)
	{
		// The friend and chat calls use the overload without a retry value. Some set sessionId as
		// a field here rather than through a constructor.
		GetFriendsMessage msg = new GetFriendsMessage();
		msg.sessionId = ConnectionManager.SessionId;
		msg.userId = MainSupport.userId;

		_CreateAndSendMessage(callback, GenericServer.Protocol.Https, msg);
	}

	public static void _AddFriend(DelegateAddFriend callback, string friend)
	{
		AddFriendMessage msg = new AddFriendMessage();
		// The sender is always the logged-in user from MainSupport.userId; the friend is given by
		// name or email.
		msg.senderId = MainSupport.userId;
		msg.friendNameOrEmail = friend;
		
		_CreateAndSendMessage(callback, GenericServer.Protocol.Https, msg);
	}
	
	public static void _RemoveFriend(DelegateRemoveFriend callback, int senderId, int receiverId)
	{
		RemoveFriendMessage msg = new RemoveFriendMessage();
		msg.senderId = senderId;
		// Sender and receiver come from the caller, not from MainSupport.
		msg.receiverId = receiverId;
		
		_CreateAndSendMessage(callback, GenericServer.Protocol.Https, msg);
	}
	
	public static void _ConfirmFriendRequests(DelegateConfirmFriendRequests callback, int senderId, int receiverId, FriendRequestStatus status)
	{
		ConfirmFriendRequestsMessage msg = new ConfirmFriendRequestsMessage();
		msg.senderId = senderId;
		msg.receiverId = receiverId;
		msg.status = status;

		_CreateAndSendMessage(callback, GenericServer.Protocol.Https, msg);
	}

	public static void _FriendPollMessage(DelegateFriendPollMessage callback)
	{
		FriendPollMessage msg = new FriendPollMessage();
		msg.sessionId = ConnectionManager.SessionId;

		_CreateAndSendMessage(callback, GenericServer.Protocol.Https, msg);
	}

	public static void _ChatMessage(DelegateChatMessage callback, ChatMessageData data)
	{
		// Fully qualified to pick GenericServer's ChatMessage type.
		GenericServer.ChatMessage msg = new GenericServer.ChatMessage();
		msg.chatMessage = data;
		
		_CreateAndSendMessage(callback, GenericServer.Protocol.Https, msg);
	}
	
	public static void _GetChatMessage(DelegateGetChatMessage callback)
	{
		GetChatMessage msg = new GetChatMessage();
		msg.sessionId = ConnectionManager.SessionId;
		
		_CreateAndSendMessage(callback, GenericServer.Protocol.Https, msg);
	}

	public static void _CreateFriendGame(DelegateCreateFriendGame del, int deckId, int friendId)
	{
		// msg.data is filled field by field, so the constructor must have created it. Level comes
		// from XPManager and rank from MainSupport.
		CreateFriendGameMessage msg = new CreateFriendGameMessage(ConnectionManager.SessionId);
		msg.data.senderDeckId = deckId;
		msg.data.senderId = MainSupport.userId;
		msg.data.receiverId = friendId;
		msg.data.senderLevel = XPManager.Instance.currentLevel;
		msg.data.senderRank = MainSupport.playerRank;
		
		_CreateAndSendMessage(del, GenericServer.Protocol.Https, msg, 5);	
	}

	public static void _CancelFriendGame(DelegateResult del, int friendId)
	{
		CancelFriendGameMessage msg = new CancelFriendGameMessage(ConnectionManager.SessionId);
		msg.friendId = friendId;
		
		_CreateAndSendMessage(del, GenericServer.Protocol.Https, msg, 5);
	}

	public static void _JoinFriendGame(DelegateResult del, int deckId, int gameCode)
	{
		JoinFriendGameMessage msg = new JoinFriendGameMessage(ConnectionManager.SessionId);
		// Joining needs the caller's deck and the game code of the friend's game.
		msg.deckID = deckId;
		msg.gameCode = gameCode;
		
		_CreateAndSendMessage(del, GenericServer.Protocol.Https, msg, 5);
	}

	#endregion

	#region Quest Related
	public static void _GetQuests(DelegateGetQuests del)
	{
		GetQuestsMessage msg = new GetQuestsMessage(ConnectionManager.SessionId);
		// Quest calls also send MainSupport.userId next to the session id.
		msg.userId = MainSupport.userId;

		_CreateAndSendMessage(del, GenericServer.Protocol.Https, msg);
	}
	
	public static void _UpdateQuestProgress(DelegateUpdateQuestProgress del, int progression, int status, int partId, int questId)
	{
		UpdateQuestProgressMessage msg = new UpdateQuestProgressMessage(ConnectionManager.SessionId);
		// Progress, status, part and quest ids are sent exactly as passed, with no checking here.
		msg.progression = progression; 
		msg.status = status;
		msg.partId = partId;
		msg.questId = questId;
		msg.userId = MainSupport.userId;

		_CreateAndSendMessage(del, GenericServer.Protocol.Https, msg);
	}

	public static void _GiveKickstarterReward(DelegateGiveKickstarterReward del)
	{
		// Sends only the session id; the reply goes to the caller's delegate.
		GiveKickstarterRewardMessage msg = new GiveKickstarterRewardMessage(ConnectionManager.SessionId);
		
		_CreateAndSendMessage(del, GenericServer.Protocol.Https, msg);
	}
	#endregion

	#region XML Related
	public static void _CardXML(DelegateXml del)
	{
		// Goes straight to ConnectionManager.GetCardXML instead of through _CreateMessage, so this
		// request gets no sequence number.
		ConnectionManager.Instance.GetCardXML(new DelegateXml(xmlDelegate));
	}
	
	private static void xmlDelegate(string error, string xml)
	{
	}
	#endregion

	#region Voucher
	public static void _RedeemVoucher(DelegateRedeemVoucher del, bool newStyle, string voucher)
	{
		RedeemVoucherMessage msg = new RedeemVoucherMessage(ConnectionManager.SessionId);
		msg.voucher = voucher;
		// The current language is sent as the text of Translations.CurrentLanguage.
		msg.newStyle = newStyle;
		msg.language = Translations.CurrentLanguage.ToString();
		
		_CreateAndSendMessage(del, GenericServer.Protocol.Https, msg, 3);
	}
	#endregion

	#region Options Screen
	public static void _GetUserInformation(DelegateGetUserInformation del)
	{
		GetUserInformation msg = new GetUserInformation(ConnectionManager.SessionId);
		
		_CreateAndSendMessage(del, GenericServer.Protocol.Https, msg, 3);
	}

	public static void _GetUserID(DelegateGetUserID del)
	{
		GetUserIDMessage msg = new GetUserIDMessage(ConnectionManager.SessionId);
		
		_CreateAndSendMessage(del, GenericServer.Protocol.Https, msg);
	}
	
	public static void _SetUserName(DelegateResult del, string newUsername, string newEmail)
	{
		// The new user name and email are sent as plain values.
		SetUserNameMessage msg = new SetUserNameMessage(ConnectionManager.SessionId, newUsername, newEmail);
		
		_CreateAndSendMessage(del, GenericServer.Protocol.Https, msg, 3);
	}
	
	public static void _SetPassword(DelegateResult del, string userName, string email, string password, string fbId)
	{
		// The password is hashed with HashString, as in _Register, before it is given to the
		// message.
		SetPasswordMessage msg = new SetPasswordMessage(ConnectionManager.SessionId, userName, email, HashString(password), fbId);
		
		_CreateAndSendMessage(del, GenericServer.Protocol.Https, msg, 5);
	}

	public static void _SetReferrer(DelegateSetReferrer del, string referrerCode)
	{
		SetReferrerMessage msg = new SetReferrerMessage(ConnectionManager.SessionId);
		msg.referrerCode = referrerCode;
		
		_CreateAndSendMessage(del, GenericServer.Protocol.Https, msg, 5);
	}

	public static void _SetSinglePlayerExperience(DelegateSetExperienceResult del, int oldXP, int newXP)
	{
		// Both the old and the new XP values are sent.
		SetPlayerExperience msg = new SetPlayerExperience(ConnectionManager.SessionId, oldXP, newXP);

		_CreateAndSendMessage(del, GenericServer.Protocol.Https, msg, 5);
	}
	
	public static void _SetFacebookId(DelegateSetFacebookId del, string facebookId, string email)
	{
		// The email is set as a field, while the social id goes through the constructor.
		SetFacebookIdMessage msg = new SetFacebookIdMessage(ConnectionManager.SessionId, facebookId);
		msg.email = email;
		
		_CreateAndSendMessage(del, GenericServer.Protocol.Https, msg, 5);
	}

	public static void _RemoveFacebookId(DelegateSetFacebookId del)
	{
		// Removing the social id needs only the session; the reply uses the same delegate type as
		// setting it.
		RemoveFacebookIdMessage msg = new RemoveFacebookIdMessage(ConnectionManager.SessionId);
		
		_CreateAndSendMessage(del, GenericServer.Protocol.Https, msg, 5);
	}
	#endregion

	#region Rewarding
	public static void _GetExperienceMultiplier(DelegateMultiplierAcquired del)
	{
		GetExperienceMultiplierMessage msg = new GetExperienceMultiplierMessage(ConnectionManager.SessionId);

		_CreateAndSendMessage(del, Protocol.Https, msg, 5);
	}

	public static void _RewardCardProductPrices(DelegateRewardCardProductPrices del)
	{
		RewardCardProductPricesMessage msg = new RewardCardProductPricesMessage(ConnectionManager.SessionId);
		
		_CreateAndSendMessage(del, GenericServer.Protocol.Https, msg, 5);
	}

	public static void _UnlockCardReward(DelegateCardReward del, int rarity, int level)
	{
		// Unlock and redraw both identify the reward slot by rarity and level.
		UnlockRewardCardMessage msg = new UnlockRewardCardMessage(ConnectionManager.SessionId, rarity, level);

		_CreateAndSendMessage(del, GenericServer.Protocol.Https, msg, 5);
	}

	public static void _RedrawCardReward(DelegateCardReward del, int rarity, int level)
	{
		RedrawRewardCardMessage msg = new RedrawRewardCardMessage(ConnectionManager.SessionId, rarity, level);
		
		_CreateAndSendMessage(del, GenericServer.Protocol.Https, msg, 5);
	}

	public static void _AcceptCardRewards(DelegateAcceptRewardCards del, int level)
	{
		// Accepts the rewards for one level.
		AcceptRewardCardsMessage msg = new AcceptRewardCardsMessage(ConnectionManager.SessionId, level);
		
		_CreateAndSendMessage(del, GenericServer.Protocol.Https, msg, 5);
	}
	#endregion

	#region Game Related
	public static void _QuickMatch(DelegateWaitForQuickMatch del, int deckId)
	{
		WaitForQuickMatchMessage qmMsg = new WaitForQuickMatchMessage(ConnectionManager.SessionId);
		qmMsg.deckId = deckId;
		// Matchmaking sends the client version, as login does.
		qmMsg.clientVersion = VersionNumber.VERSION_NUMBER;
		
		_CreateAndSendMessage(del, GenericServer.Protocol.Https, qmMsg, 5);
	}

	public static void _CancelQuickMatch(DelegateResult del)
	{
		CancelWaitForQuickMatch qmMsg = new CancelWaitForQuickMatch(ConnectionManager.SessionId);
		
		_CreateAndSendMessage(del, GenericServer.Protocol.Https, qmMsg, 5);
	}

	public static void _StartPoll()
	{
		// Polling is started by ConnectionManager directly rather than queued as a message, so it
		// gets no sequence number; this overload passes no callback.
		ConnectionManager._StartPoll(GenericServer.Protocol.Https, null);
	}
	
	public static void _StartPoll(DelegateResult del)
	{
		ConnectionManager._StartPoll(GenericServer.Protocol.Https, del);
	}
	
	public static void _StillAlive()
	{
		// Sends a keep-alive only when nothing is queued; if requests are waiting it returns at
		// once, since the buffer will be sent anyway.
		if (!ConnectionManager.isEmptyBuffer()) return;

		StillAliveMessage msg = new StillAliveMessage(ConnectionManager.SessionId);
		
		// A no-op delegate instead of null keeps _CreateMessage from logging its null-delegate
		// error, and the reply is simply dropped.
		System.Action<string> ignoreReply = delegate (string x) {};
		
		_CreateAndSendMessage(ignoreReply, GenericServer.Protocol.Https, msg, 0);
	}

	private static void NullDelegate(string error)
	{

	}

	// this method SHOULD be called when in AI match and after reconnect
	public static void _InitPlayer(DelegateInitPlayer del)
	{
		// Asks the server for the player's state; like the other in-match calls it uses no retry
		// value.
		InitPlayerMessage msg = new InitPlayerMessage(ConnectionManager.SessionId);
		
		_CreateAndSendMessage(del, GenericServer.Protocol.Https, msg);
	}

	public static void _CurrentHand(DelegateCards del)
	{
		CurrentHandMessage msg = new CurrentHandMessage(ConnectionManager.SessionId);

		_CreateAndSendMessage(del, GenericServer.Protocol.Https, msg);
	}

	public static void _DiscardedCards(DelegateDiscardedCards del)
	{
		DiscardedCardsMessage msg = new DiscardedCardsMessage(ConnectionManager.SessionId);
		
		_CreateAndSendMessage(del, GenericServer.Protocol.Https, msg);
	}

	public static void _DeployCreature(DelegateResult del, int cardId, int cardClass, int x, int y)
	{
		DeployCreatureMessage msg = new DeployCreatureMessage(ConnectionManager.SessionId);
		// Cards are identified by id and class together, and board positions are wrapped in
		// CoordinateData.
		msg.card = new CardData(cardId, cardClass);
		msg.coordinate = new CoordinateData(x, y);

		_CreateAndSendMessage(del, GenericServer.Protocol.Https, msg);
	}

	public static void _EndTurn(DelegateResult del)
	{
		EndTurnMessage msg = new EndTurnMessage(ConnectionManager.SessionId);

		_CreateAndSendMessage(del, GenericServer.Protocol.Https, msg);
	}

	public static void _Forfeit(DelegateResult del)
	{
		ForfeitMessage msg = new ForfeitMessage(ConnectionManager.SessionId);

		_CreateAndSendMessage(del, GenericServer.Protocol.Https, msg);
	}

	public static void _MoveCreature(DelegateResult del, int cardId, int x, int y)
	{
		MoveCreatureMessage msg = new MoveCreatureMessage(ConnectionManager.SessionId);
		// A move sends only the card id, without the class.
		msg.cardId = cardId;
		msg.coordinate = new CoordinateData(x, y);

		_CreateAndSendMessage(del, GenericServer.Protocol.Https, msg);
	}

	public static void _ActivateAbility(DelegateResult del, int cardId, int cardClass, int sacrificeId)
	{
		ActivateAbilityMessage msg = new ActivateAbilityMessage(ConnectionManager.SessionId);
		msg.card = new CardData(cardId, cardClass);
		// The sacrifice id is sent as given.
		msg.sacrificeTargetId = sacrificeId;
		
		_CreateAndSendMessage(del, GenericServer.Protocol.Https, msg);
	}
	
	public static void _ActivateAbilityTargetNode(DelegateResult del, int cardId, int cardClass, int x, int y, int sacrificeId)
	{
		ActivateAbilityTargetNodeMessage msg = new ActivateAbilityTargetNodeMessage(ConnectionManager.SessionId);
		msg.card = new CardData(cardId, cardClass);
		// Same as _ActivateAbility, plus the target board node.
		msg.coordinate = new CoordinateData(x, y);
		msg.sacrificeTargetId = sacrificeId;
		
		_CreateAndSendMessage(del, GenericServer.Protocol.Https, msg);
	}
	
	public static void _ActivateAbilityTargetCreature(DelegateResult del, int cardId, int cardClass, int targetCardId, int sacrificeId)
	{
		ActivateAbilityTargetCreatureMessage msg = new ActivateAbilityTargetCreatureMessage(ConnectionManager.SessionId);
		msg.card = new CardData(cardId, cardClass);
		// Same as _ActivateAbility, plus the target creature's card id.
		msg.targetCardId = targetCardId;
		msg.sacrificeTargetId = sacrificeId;
		
		_CreateAndSendMessage(del, GenericServer.Protocol.Https, msg);
	}
	#endregion

	#region Metrics

	// sends a log message to the server - the user is not involved and we don't expect a reply, so no delegate is passed
	public static void _LogMessage(string message)
	{
		// The log message is passed to the constructor, and no session id is passed. With a null
		// delegate _CreateMessage logs its error for each call, and the retry value is 1.
		LogMessage msg = new LogMessage(message);

		_CreateAndSendMessage(null, GenericServer.Protocol.Https, msg, 1);
	}
	
	public static void _StartedAIMatchMessage(DelegateStartedAIMatch del)
	{
		// AI match start and finish use retry value 3.
		StartedAIMatchMessage msg = new StartedAIMatchMessage(ConnectionManager.SessionId);
		
		_CreateAndSendMessage(del, GenericServer.Protocol.Https, msg, 3);
	}
	
	public static void _FinishedAIMatchMessage(DelegateResult del, WinnerInfo winner)
	{
		FinishedAIMatchMessage msg = new FinishedAIMatchMessage(ConnectionManager.SessionId);
		// The winner info is attached as given.
		msg.winner = winner;
		
		_CreateAndSendMessage(del, GenericServer.Protocol.Https, msg, 3);
	}
	#endregion
}
