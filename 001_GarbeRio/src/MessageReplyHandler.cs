/*
 * Turns each server reply into a local callback or game action. `_ServerReply` first deals with
 * session, resend, poll and log replies, since those must not reach a normal handler. For every
 * other reply it finds a static method on this class by name using reflection. The name is "_"
 * plus the reply type's name, unless the lookup table maps it to another name. Most handlers pull
 * the next delegate of their own type from the request and call it with the error and the reply's
 * fields. Opponent-move handlers instead apply the move to the running game through
 * `Game.Instance` and `PlayController.LocalInstance`. The only state shared between calls is the
 * desync event list.
 */
using UnityEngine;
using GarbeRio.Extraordinaries;
using System;
using System.Runtime.CompilerServices;
using GarbeRio.Extraordinaries.Server;
using GarbeRio.GameEngine;
using GenericServer;

using System.Collections.Generic;


/// <summary>
/// Handlers are found by the exact string "_" plus the reply type's name, so renaming a handler or
/// a reply class breaks dispatch without a compile error. The reply then falls back to
/// `_ResultDelegate` or is only logged.
/// </summary>
public static class MessageReplyHandler
{
	private static object lockObject = new object();

	/// <summary>
	/// Starts as an empty delegate and only ever has handlers added to or removed from it, so it is
	/// never null and invoking it with no subscribers does not throw.
	/// </summary>
	private static Action desyncronized = delegate { };

	/// <summary>
	/// Marking a static accessor `Synchronized` makes it lock on the type itself. So concurrent
	/// adds and removes from different threads run one at a time instead of losing an update to the
	/// delegate field.
	/// </summary>
	public static event Action DesyncronizedEvent
	{
		// lock (lockObject) { ... } doesn't work as it should on adding
		// so I made these
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			desyncronized += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			desyncronized -= value;
		}
	}


	/// <summary>
	/// Failed connections skip reply dispatch entirely; the request itself reports the failure to
	/// its callers.
	/// </summary>
	public static void _ConnectionFailed( ConnectionRequest request)
	{
		request.ConnectionFailedToDelegate();
	}

	/// <summary>
	/// Hands each reply to the handler of its type.
	/// </summary>
	public static void _ServerReply(ConnectionRequest request)
	{
		// Every branch below reads this reply's runtime type, so the order of the checks decides
		// which path wins.
		Message reply = request.ReplyMessage;

		if (reply is InvalidSessionMessage)
		{
			// The request waits in the queue until the automatic re-login has made a new session.
			ConnectionManager.ResetSession();
			// The session is cleared before the request is requeued, so the request cannot go out
			// again with the old id. The early return keeps the invalid reply away from any
			// handler or delegate.
			ConnectionManager.Instance.AddRequestAsFirstInBuffer(request);
			// Only a failed relogin is acted on in the completion callback; a successful one does
			// nothing there.
			MessageCreator._AutoRelogin(new DelegateResult(AutoReloginComplete));
			return;
		}

		if (reply is ResendReply)
		{
			// The request goes back to the front of the buffer so that it is the next one sent.
			// None of its delegates are called, so the caller keeps waiting for the real reply.
			ConnectionManager.Instance.AddRequestAsFirstInBuffer(request);
			return;
		}

		// Poll and log replies are only reported to the request when they carry an error; a
		// successful one ends here silently and never reaches the reflection lookup.
		if (reply is PollReply || reply is LogReply)
		{
			if (request.Error != null)
			{
				request.CallDelegateResult(request.Error);
			}
			return;
		}

		// The reply to the last move sent carries both discard piles as the server holds them.
		GameReplyMessage gameReply = reply as GameReplyMessage;
		// All five conditions must hold: a game reply, discard data present, no error, the
		// sequence number equal to the one stored for the last discard message, and a remote
		// controller. The cast below relies on the last check. Execution carries on afterwards, so
		// the reply's own handler still runs.
		if (gameReply != null && gameReply.p1DiscardCards != null && request.Error == null && reply.sequence == MessageCreator.discardMessageSequence && PlayController.Instance is RemotePlayController)
		{
			((RemotePlayController) PlayController.Instance).ReceivedDiscardPileCardsFromServer(null, gameReply.p1DiscardCards, gameReply.p2DiscardCards);
		}

		string handlerName;
		// Example: a `GetProfileInfoReply` is found in the table and goes to
		// `_GetProfileInformationReply`, while a `LoginReply` is not in the table and becomes
		// "_LoginReply".
		if (!replyHandlerNames.TryGetValue(reply.GetType().Name, out handlerName))
		{
			handlerName = "_" + reply.GetType().Name;
		}

		// The search covers static methods of either visibility and needs exactly one
		// `ConnectionRequest` parameter. A same-named method with any other signature, such as
		// `_CardXMLReply(WWW)`, is not selected.
		System.Reflection.MethodInfo handler = typeof(MessageReplyHandler).GetMethod(handlerName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new Type[] { typeof(ConnectionRequest) }, null);

		if (handler != null)
		{
			// `CreateDelegate` throws if the found method's signature does not fit
			// `DelegateRequest`. The delegate is built again for each reply.
			DelegateRequest handlerDelegate = (DelegateRequest)Delegate.CreateDelegate(typeof(DelegateRequest), handler);
			handlerDelegate(request);
		}
		else if (reply is ReplyMessage)
		{
			// Replies whose callback only takes the error.
			_ResultDelegate(request);
		}
		else
		{
			// A reply that has no handler and is not a `ReplyMessage` is only logged, so no
			// delegate of its request is ever called.
			Debug.LogWarning("No handler for " + reply.GetType().Name);
		}
	}

	/// <summary>
	/// Replies whose handler is not named "_" + the reply type.
	/// </summary>
	private static Dictionary<string, string> replyHandlerNames = new Dictionary<string, string>()
	{
		{ "GetProfileInfoReply", "_GetProfileInformationReply" },
		{ "RegisterReply", "_RegisterResultDelegate" },
		{ "RemovedFromQuickMatchQueue", "_RemovedFromQuickMatchQueueMessage" },
	};

	/// <summary>
	/// Has an empty body, yet each call site still builds its argument string, including the member
	/// reads inside it, before the call.
	/// </summary>
	private static void EditorDebugLog(string logMessage)
	{
	}


	#region Poll

	/// <summary>
	/// Ends the opponent's turn and stops polling.
	/// </summary>
	/// <param name="request">Request.</param>
	private static void _EndTurnMessage(ConnectionRequest request)
	{
		// Returns without doing anything when no game or controller exists, for example after
		// leaving the match screen.
		if (PlayController.Instance == null || Game.Instance == null)
		{
			return;
		}

		// The turn is ended for the opponent because this message reports the other player's end
		// of turn. Polling stops after that.
		Player.PLAYER_ID opponentPlayerId = Game.OpponentOfPlayerID(Game.Instance.LocalPlayerID);
		PlayController.LocalInstance.EndTurn(opponentPlayerId);
		ConnectionManager._StopPoll();
	}

	#endregion


	#region cache
	private static void _LoginReply(ConnectionRequest request)
	{
		// The cast comes before the error check, so the ban date can be read on the error path
		// below.
		LoginReply reply = ( LoginReply) request.ReplyMessage;

		if (request.Error == null)
		{
			// The new session id is stored before the callback runs, so any request the callback
			// sends already carries it.
			ConnectionManager.SessionId = reply.newSessionId;

			MainSupport.canMakePayments = true;

            IABAndroid.init("YOUR_GOOGLE_PLAY_LICENSE_KEY");

        }
        else
		{
			// Create friendly error-message for banned users
			if(request.Error.Contains("Account is banned!"))
			{
				DateTime banTime = reply.banned;
				// Appends the ban date's year, month and day, joined by hyphens with no zero
				// padding, to the error text the callback will show.
				request.Error = "Account is banned!" + banTime.Year + "-" + banTime.Month + "-" + banTime.Day;
			}
		}

		// Reached on both paths, so the callback always runs, with the error either unchanged,
		// rewritten for a ban, or null.
		_ResultDelegate(request);	
	}

	private static void _OldVersionReply(ConnectionRequest request)
	{
		// An existing error from the server is kept; only a missing one is replaced. Either way
		// the callback always gets a non-null error.
		if(request.Error == null)
		{
			request.Error = "Client not up-to-date";
		}
		_ResultDelegate(request);	
	}

	private static void _StartedAIMatchReply(ConnectionRequest request)
	{
		StartedAIMatchReply reply;
		InitPlayerData playerData = null;

		// On error this logs and still calls the delegate, passing null player data. The
		// product-list handlers below instead log and return without calling their delegate.
		if (request.Error == null)
		{
			reply = ( StartedAIMatchReply) request.ReplyMessage;
			playerData = reply.playerData;
		}
		else
		{
			Debug.LogError(request.Error);
		}

		DelegateStartedAIMatch del = request.GetNextDelegate(typeof(DelegateStartedAIMatch)) as DelegateStartedAIMatch;
		del(request.Error, playerData);
	}

	#endregion

	#region GET_USER

	private static void _GetUserNameReply(ConnectionRequest request)
	{
		// On error the callback gets an empty string, not null.
		string username = string.Empty;

		if (request.Error == null)
		{
			GetUserNameReply reply = ( GetUserNameReply) request.ReplyMessage;
			username = reply.username;
		}

		DelegateGetUsername del = request.GetNextDelegate(typeof(DelegateGetUsername)) as DelegateGetUsername;
		del(request.Error, username);
	}

	private static void _SetReferrerReply(ConnectionRequest request)
	{
		// -1 marks "no reward" for the callback when the request failed.
		int rewardClass = -1;

		if (request.Error == null)
		{
			SetReferrerReply reply = ( SetReferrerReply) request.ReplyMessage;
			rewardClass = reply.rewardClass;
        }

		DelegateSetReferrer del = request.GetNextDelegate(typeof(DelegateSetReferrer)) as DelegateSetReferrer;
		del(request.Error, rewardClass);
	}

	private static void _SetFacebookIdReply(ConnectionRequest request)
	{
		// Only the error is passed on; nothing is read from the reply.
		if (request.Error == null)
		{
			SetFacebookIdReply reply = ( SetFacebookIdReply) request.ReplyMessage;
		}

		DelegateSetFacebookId del = request.GetNextDelegate(typeof(DelegateSetFacebookId)) as DelegateSetFacebookId;
		del(request.Error);
	}

	private static void _RemoveFacebookIdReply(ConnectionRequest request)
	{
		if (request.Error == null)
		{
			RemoveFacebookIdReply reply = ( RemoveFacebookIdReply) request.ReplyMessage;
		}

		DelegateRemoveFacebookId del = request.GetNextDelegate(typeof(DelegateRemoveFacebookId)) as DelegateRemoveFacebookId;
		del(request.Error);
	}

	private static void _GetProfileInformationReply(ConnectionRequest request)
	{
		// `IsNullOrEmpty` is used here, so an empty error string counts as success. When there is
		// an error, the delegate is not called at all. On success the callback gets the reply's
		// own error field, not the request's.
		if(String.IsNullOrEmpty(request.Error))
		{
			GetProfileInfoReply reply = ( GetProfileInfoReply) request.ReplyMessage;
			DelegateGetProfileInfo del = request.GetNextDelegate(typeof(DelegateGetProfileInfo)) as DelegateGetProfileInfo;
			del(reply.error, reply.profileInfo);
		}
	}

	private static void _GetUserInformationReply(ConnectionRequest request)
	{

		// Stays null on error, which selects the default values passed in the else branch below.
		GetUserInformationReply reply = null;

		if (request.Error == null)
		{
			reply = ( GetUserInformationReply) request.ReplyMessage;
		}

		DelegateGetUserInformation del = request.GetNextDelegate(typeof(DelegateGetUserInformation)) as DelegateGetUserInformation;

		if(reply != null)
		{
			del(request.Error, reply.idUser, reply.email, reply.username, reply.rating, reply.ratingsDeviation, reply.wins, reply.losses, reply.influence, reply.SPexperience, reply.referralCode, reply.rewardCards);
		}
		else
		{
			// Zeros, empty strings, a fixed referral string and null rewards stand in for the
			// reply fields when the request failed.
			del(request.Error, 0, string.Empty, string.Empty, 0, 0, 0, 0, 0, 0, "FFFFFFF", null);
		}
	}

	private static void _GetUserIDReply(ConnectionRequest request)
	{
		// -1 is passed as the id when the request failed.
		int playerID = -1;

		if (request.Error == null)
		{
			GetUserIDReply reply = ( GetUserIDReply) request.ReplyMessage;
			playerID = reply.userId;
		}

		DelegateGetUserID del = request.GetNextDelegate(typeof(DelegateGetUserID)) as DelegateGetUserID;
		del(request.Error, playerID);
	}
	#endregion
	#region LEADERBOARD

	private static void _RedeemVoucherReply(ConnectionRequest request)
	{
		string descriptionString = string.Empty;
		// The first callback argument comes from the reply's own error description on success and
		// from the request's error otherwise. So a failed redeem reported by the server still
		// arrives as an error.
		string errorString = "";
		if (request.Error == null)
		{
			RedeemVoucherReply reply = ( RedeemVoucherReply ) request.ReplyMessage;
			descriptionString = reply.description;
			errorString = reply.error_description;
		} else {
			errorString = request.Error;
		}

		DelegateRedeemVoucher del = request.GetNextDelegate(typeof(DelegateRedeemVoucher)) as DelegateRedeemVoucher;
		del(errorString, descriptionString);
	}

	private static void _GetLeaderboardsReply(ConnectionRequest request)
	{
		// Null on failure; the callback must tell a null list (error) apart from an empty one.
		List<LeaderboardPlayerData> leaderboards = null;

		if (request.Error == null)
		{
			GetLeaderboardsReply reply = ( GetLeaderboardsReply) request.ReplyMessage;
			leaderboards = reply.leaderboards;
		}

		DelegateGetLeaderboards del = request.GetNextDelegate(typeof(DelegateGetLeaderboards)) as DelegateGetLeaderboards;
		del(request.Error, leaderboards);
	}

	private static void _GetRankReply(ConnectionRequest request)
	{
		// The reply is read whether or not the request failed. The stored player rating is updated
		// before the callback runs.
		GetRankReply reply = ( GetRankReply) request.ReplyMessage;
		MainSupport.playerRating = reply.rating;
		DelegateGetRank del = request.GetNextDelegate(typeof(DelegateGetRank)) as DelegateGetRank;
		del(request.Error, reply.rank, reply.rating);
	}

	private static void _GetWebStoreUrlReply(ConnectionRequest request)
	{
		// As with rank, the url is read without checking the request error first.
		GetWebStoreUrlReply reply = ( GetWebStoreUrlReply) request.ReplyMessage;
		DelegateGetWebStoreUrl del = request.GetNextDelegate(typeof(DelegateGetWebStoreUrl)) as DelegateGetWebStoreUrl;
		del(request.Error, reply.url);
	}

	private static void _GetInfluenceProductsReply(ConnectionRequest request)
	{
		// Because the error branch returns, the delegate for product lists only runs on success,
		// and `request.Error` is then always null.
		InfluenceProduct[] products = null;

		if (request.Error == null)
		{
			GetInfluenceProductsReply reply = ( GetInfluenceProductsReply) request.ReplyMessage;
			products = reply.products;
		}
		else
		{
			Debug.LogError(request.Error);
			return;
		}

		DelegateGetInfluenceProducts del = request.GetNextDelegate(typeof(DelegateGetInfluenceProducts)) as DelegateGetInfluenceProducts;
		del(request.Error, products);
	}

	private static void _GetBoosterProductsReply(ConnectionRequest request)
	{
		BoosterProduct[] products = null;

		if (request.Error == null)
		{
			GetBoosterProductsReply reply = ( GetBoosterProductsReply) request.ReplyMessage;
			products = reply.products;
		}
		else
		{
			Debug.LogError(request.Error);
			return;
		}

		DelegateGetBoosterProducts del = request.GetNextDelegate(typeof(DelegateGetBoosterProducts)) as DelegateGetBoosterProducts;
		del(request.Error, products);
	}

	private static void _GetDeckProductsReply(ConnectionRequest request)
	{
		List<DeckProduct> products = null;

		if (request.Error == null)
		{
			GetDeckProductsReply reply = ( GetDeckProductsReply) request.ReplyMessage;
			products = reply.products;
		}
		else
		{
			Debug.LogError(request.Error);
			return;
		}

		DelegateGetDeckProducts del = request.GetNextDelegate(typeof(DelegateGetDeckProducts)) as DelegateGetDeckProducts;
		del(request.Error, products);
	}

	private static void _GetCardProductsReply(ConnectionRequest request)
	{
		CardProduct[] products = null;

		if (request.Error == null)
		{
			GetCardProductsReply reply = ( GetCardProductsReply) request.ReplyMessage;
			products = reply.products;
		}
		else
		{
			Debug.LogError(request.Error);
			return;
		}

		DelegateGetCardProducts del = request.GetNextDelegate(typeof(DelegateGetCardProducts)) as DelegateGetCardProducts;
		del(request.Error, products);
	}

	private static void _GetPlaysetProductsReply(ConnectionRequest request)
	{
		List<PlaysetProduct> products = null;

		if (request.Error == null)
		{
			GetPlaysetProductsReply reply = ( GetPlaysetProductsReply) request.ReplyMessage;
			products = reply.products;
		}
		else
		{
			Debug.LogError(request.Error);
			return;
		}

		DelegateGetPlaysetProducts del = request.GetNextDelegate(typeof(DelegateGetPlaysetProducts)) as DelegateGetPlaysetProducts;
		del(request.Error, products);
	}

	private static void _PurchasedInfluenceMunerisReply(ConnectionRequest request)
	{
		// The delegate is taken before the branch because both paths call it. This variant always
		// passes null transaction ids, even on success.
		DelegatePurchasedInfluence del = request.GetNextDelegate(typeof(DelegatePurchasedInfluence)) as DelegatePurchasedInfluence;
		List<string> transactionIds = null;
		StoreError errorCode = StoreError.OK;

		// `IsNullOrEmpty` here means an empty error string counts as success, unlike the `== null`
		// checks in most handlers.
		if (string.IsNullOrEmpty(request.Error))
		{
			PurchasedInfluenceMunerisReply reply = ( PurchasedInfluenceMunerisReply) request.ReplyMessage;
			errorCode = reply.errorCode;
			Debug.Log("MessageReplyHandler: _PurchasedInfluenceMunerisReply");
			del(request.Error, errorCode, null);
		}
		else
		{
			Debug.LogError(request.Error);
			del(request.Error, errorCode, null);
		}
	}

	private static void _PurchasedInfluenceReply(ConnectionRequest request)
	{
		DelegatePurchasedInfluence del = request.GetNextDelegate(typeof(DelegatePurchasedInfluence)) as DelegatePurchasedInfluence;
		List<string> transactionIds = null;
		StoreError errorCode = StoreError.OK;

		// On success the transaction ids come from the reply. On failure they stay null, and
		// errorCode stays OK.
		if (request.Error == null)
		{
			PurchasedInfluenceReply reply = ( PurchasedInfluenceReply) request.ReplyMessage;
			transactionIds = reply.transactionIds;
			errorCode = reply.errorCode;
			Debug.Log("MessageReplyHandler: _PurchasedInfluenceReply: " + transactionIds);
			del(request.Error, errorCode, transactionIds);
		}
		else
		{
			Debug.LogError(request.Error);
			del(request.Error, errorCode, transactionIds);
		}
	}

	private static void _GetInfluenceReply(ConnectionRequest request)
	{
		DelegateGetInfluence del = request.GetNextDelegate(typeof(DelegateGetInfluence)) as DelegateGetInfluence;
		// -1 means unknown influence. Unlike the product-list handlers, the error is logged and
		// the callback is still called.
		int influence = -1;

		if (request.Error == null)
		{
			GetInfluenceReply reply = ( GetInfluenceReply ) request.ReplyMessage;
			influence = reply.influence;
		}
		else
		{
			Debug.LogError(request.Error);
		}
		
		del(request.Error, influence);
	}

	private static void _PurchaseCardReply(ConnectionRequest request)
	{
		DelegatePurchase del = request.GetNextDelegate(typeof(DelegatePurchase)) as DelegatePurchase;
		// Card, deck and playset purchases share `DelegatePurchase` and report only the new
		// influence, or -1 on failure.
		int influence = -1;

		if (request.Error == null)
		{
			PurchaseCardReply reply = ( PurchaseCardReply ) request.ReplyMessage;
			influence = reply.newInfluence;
		}

		del(request.Error, influence);
	}

	private static void _PurchaseBoosterReply(ConnectionRequest request)
	{
		DelegatePurchaseBooster del = request.GetNextDelegate(typeof(DelegatePurchaseBooster)) as DelegatePurchaseBooster;
		int influence = -1;
		// A booster purchase also returns the opened cards, which are null on failure.
		CardData[] cards = null;

		if (request.Error == null)
		{
			PurchaseBoosterReply reply = ( PurchaseBoosterReply ) request.ReplyMessage;
			influence = reply.newInfluence;
			cards = reply.cards;
		}

		del(request.Error, cards, influence);
	}

	private static void _PurchaseDeckReply(ConnectionRequest request)
	{
		DelegatePurchase del = request.GetNextDelegate(typeof(DelegatePurchase)) as DelegatePurchase;
		int influence = -1;

		if (request.Error == null)
		{
			PurchaseDeckReply reply = ( PurchaseDeckReply ) request.ReplyMessage;
			influence = reply.newInfluence;
        }

		del(request.Error, influence);
	}

	private static void _PurchasePlaysetReply(ConnectionRequest request)
	{
		DelegatePurchase del = request.GetNextDelegate(typeof(DelegatePurchase)) as DelegatePurchase;
		int influence = -1;

		if (request.Error == null)
		{
			PurchasePlaysetReply reply = ( PurchasePlaysetReply ) request.ReplyMessage;
			influence = reply.newInfluence;
		}

		del(request.Error, influence);
	}

	private static void _CreateFriendGameReply(ConnectionRequest request)
	{
		DelegateCreateFriendGame del = request.GetNextDelegate(typeof(DelegateCreateFriendGame)) as DelegateCreateFriendGame;
		int gameCode = -1;

		if (request.Error == null)
		{
			CreateFriendGameReply reply = ( CreateFriendGameReply) request.ReplyMessage;
			// The game code sits inside the reply's nested `data` object; -1 is passed when the
			// request failed.
			gameCode = reply.data.gameCode;
		}

		del(request.Error, gameCode);
	}


	private static void _InitPlayerReply(ConnectionRequest request)
	{
		// Defaults used on error: player P1, turn 0, seed 0, an empty board layout, and a two-slot
		// array whose entries are null.
		Player.PLAYER_ID myPlayerId = Player.PLAYER_ID.P1;
		// Never read from the reply, so the callback always gets 0 as the starting turn.
		int initTurn = 0;
		int randomSeed = 0;
        InitPlayerData[] playerData = new InitPlayerData[2];
		string boardLayout = string.Empty;

		if (request.Error == null)
		{
			InitPlayerReply reply = ( InitPlayerReply ) request.ReplyMessage;
			randomSeed = reply.randomSeed;
			boardLayout = reply.boardLayout;

			// Only an exact match with P2's integer value selects P2; any other value leaves P1.
			if (reply.myPlayerId == (int)Player.PLAYER_ID.P2)
			{
				myPlayerId = Player.PLAYER_ID.P2;
			}

			// Replaces the two-slot default with the reply's own array, whatever its length.
			playerData = reply.playerData;
        }

		DelegateInitPlayer del = request.GetNextDelegate(typeof(DelegateInitPlayer)) as DelegateInitPlayer;
		del(request.Error, playerData, myPlayerId, initTurn, randomSeed, boardLayout);
	}

	private static void _WaitForQuickMatchReply(ConnectionRequest request)
	{
		// 30 is the wait time passed when the request failed.
		int time = 30;

		if (request.Error == null)
		{
			WaitForQuickMatchReply reply = ( WaitForQuickMatchReply ) request.ReplyMessage;

			time = reply.maxWaitTime;
        }

		DelegateWaitForQuickMatch del = request.GetNextDelegate(typeof(DelegateWaitForQuickMatch)) as DelegateWaitForQuickMatch;
		del(request.Error, time);
	}

	#endregion

	#region quests
	//-----------------------------------------------------------

	private static void _CurrentHandReply(ConnectionRequest request)
	{
		// Null on error. On success the array holds the current hand as the server has it.
		CardData[] cards = null;

		if (request.Error == null)
		{
			CurrentHandReply reply = ( CurrentHandReply ) request.ReplyMessage;
			cards = reply.cards;
        }

		DelegateCards del = request.GetNextDelegate(typeof(DelegateCards)) as DelegateCards;
		del(request.Error, cards);
	}

	private static void _DiscardedCardsReply(ConnectionRequest request)
	{
		// Both piles stay null on error and are set together on success.
		CardData[] p1DiscardedCards = null;
		CardData[] p2DiscardedCards = null;

		if (request.Error == null)
		{
			DiscardedCardsReply reply = ( DiscardedCardsReply ) request.ReplyMessage;
			p1DiscardedCards = reply.p1DiscardCards;
			p2DiscardedCards = reply.p2DiscardCards;
		}
		
		Debug.Log("Call delegate: DelegateDiscardedCards");
		
		DelegateDiscardedCards del = request.GetNextDelegate(typeof(DelegateDiscardedCards)) as DelegateDiscardedCards;
		del(request.Error, p1DiscardedCards, p2DiscardedCards);
	}

	#endregion




	private static void _DeployCreatureMessage(ConnectionRequest request)
	{
		// Get the player that sent the message
		Player.PLAYER_ID opponentPlayerId = Game.OpponentOfPlayerID(Game.Instance.LocalPlayerID);

		Message message = request.ReplyMessage;
		DeployCreatureMessage cardDeployMessage = message as DeployCreatureMessage;

		Node node = Game.Instance.Grid.GetNode(cardDeployMessage.coordinate.x, cardDeployMessage.coordinate.y);
		// A new card is built from the message's class and id and owned by the opponent.
		Card card = CardManager.GetCopyOfCard(Game.Instance, cardDeployMessage.card.cardClass, cardDeployMessage.card.id, opponentPlayerId);

		// The copy goes into the opponent's hand before `DeployCreature` is called, the same order
		// the ability handlers use when they add a card so it can activate.
		Game.Instance.PlayerWithID(opponentPlayerId).HandCards.Add(card);
		PlayController.LocalInstance.DeployCreature(opponentPlayerId, card as Creature, node);
	}

	private static void _MoveCreatureMessage(ConnectionRequest request)
	{
		Message message = request.ReplyMessage;
		MoveCreatureMessage cardMoveMessage = message as MoveCreatureMessage;
		EditorDebugLog("Opponent moved card: " + cardMoveMessage.cardId + " x: " + cardMoveMessage.coordinate.x + " y: " + cardMoveMessage.coordinate.y);

		// Moves refer to a card already on the grid by id. No copy is made, unlike deploys.
		Card card = Game.Instance.Grid.GetCardWithID(cardMoveMessage.cardId);
		Node node = Game.Instance.Grid.GetNode(cardMoveMessage.coordinate.x, cardMoveMessage.coordinate.y);

		Player.PLAYER_ID opponentPlayerId = Game.OpponentOfPlayerID(Game.Instance.LocalPlayerID);
		PlayController.LocalInstance.MoveCreature(opponentPlayerId, card as Creature, node);

	}

	private static void _ActivateAbilityMessage(ConnectionRequest request)
	{
		Player.PLAYER_ID opponentPlayerId = Game.OpponentOfPlayerID(Game.Instance.LocalPlayerID);
		Player opponentPlayerClient = Game.Instance.OpposingPlayer;

		ActivateAbilityMessage abilityActivationMessage = request.ReplyMessage as ActivateAbilityMessage;
		// A card already on the grid is used first. Only when it is missing is a copy built and
		// put into the opponent's hand.
		Card card = Game.Instance.Grid.GetCardWithID(abilityActivationMessage.card.id);

		if (card == null)
		{
			// Add card to the opponent's hand so that it can activate
			card = CardManager.GetCopyOfCard(Game.Instance, abilityActivationMessage.card.cardClass, abilityActivationMessage.card.id, opponentPlayerId);

			if (card == null)
			{
				Debug.LogError("Card required to activate ability not found.");
				return;
			}

			opponentPlayerClient.HandCards.Add(card);
		}

		Card sacrificeTarget = Game.Instance.Grid.GetCardWithID(abilityActivationMessage.sacrificeTargetId);
		// The sacrifice is chosen before activation so that the activation sees it; the id is
		// looked up on the grid like the card.
		card.Ability.chosenSacrifice = sacrificeTarget;

		PlayController.LocalInstance.ActivateAbility(opponentPlayerId, card);
	}

	private static void _ActivateAbilityTargetNodeMessage(ConnectionRequest request)
	{
		Player.PLAYER_ID opponentPlayerId = Game.OpponentOfPlayerID(Game.Instance.LocalPlayerID);
		Player opponentPlayerClient = Game.Instance.OpposingPlayer;

		ActivateAbilityTargetNodeMessage abilityActivationMessage = request.ReplyMessage as ActivateAbilityTargetNodeMessage;
		Card card = Game.Instance.Grid.GetCardWithID(abilityActivationMessage.card.id);
		// The target node is resolved from the coordinates before the card fallback, so it is
		// found whichever path supplies the card.
		Node node = Game.Instance.Grid.GetNode(abilityActivationMessage.coordinate.x, abilityActivationMessage.coordinate.y);

		if (card == null)
		{
			// Add card to the opponent's hand so that it can activate
			card = CardManager.GetCopyOfCard(Game.Instance, abilityActivationMessage.card.cardClass, abilityActivationMessage.card.id, opponentPlayerId);

			if (card == null)
			{
				Debug.LogError("Card required to activate ability not found.");
				return;
			}

			opponentPlayerClient.HandCards.Add(card);
		}

		Card sacrificeTarget = Game.Instance.Grid.GetCardWithID(abilityActivationMessage.sacrificeTargetId);
		card.Ability.chosenSacrifice = sacrificeTarget;

		PlayController.LocalInstance.ActivateAbilityWithTargetNode(opponentPlayerId, card, node);
	}

	private static void _ActivateAbilityTargetCreatureMessage(ConnectionRequest request)
	{
		Player.PLAYER_ID opponentPlayerId = Game.OpponentOfPlayerID(Game.Instance.LocalPlayerID);
		Player opponentPlayerClient = Game.Instance.OpposingPlayer;

		ActivateAbilityTargetCreatureMessage abilityActivationMessage = request.ReplyMessage as ActivateAbilityTargetCreatureMessage;
		Card card = Game.Instance.Grid.GetCardWithID(abilityActivationMessage.card.id);
		// Both the acting card and the target creature are looked up on the grid by id.
		Card targetCard = Game.Instance.Grid.GetCardWithID(abilityActivationMessage.targetCardId);

		// Enters when either card or target is missing. Inside, the card is rebuilt from class and
		// id even if the grid had it, and the function returns only when that copy is null.
		if (card == null || targetCard == null)
		{
			// Add card to the opponent's hand so that it can activate
			card = CardManager.GetCopyOfCard(Game.Instance, abilityActivationMessage.card.cardClass, abilityActivationMessage.card.id, opponentPlayerId);

			if (card == null || targetCard == null)
			{
				Debug.LogError("Information to activate ability not found.");
				if (card == null)
					return;
			}

			opponentPlayerClient.HandCards.Add(card);
        }

		Card sacrificeTarget = Game.Instance.Grid.GetCardWithID(abilityActivationMessage.sacrificeTargetId);
		card.Ability.chosenSacrifice = sacrificeTarget;

		PlayController.LocalInstance.ActivateAbilityWithTargetCreature(opponentPlayerId, card, targetCard as Creature);
	}

	private static void _RegisterResultDelegate(ConnectionRequest request)
	{
		// Reached for `RegisterReply` through the name table. The account is read with an `as`
		// cast after the delegate has been taken.
		DelegateRegisterResult del = request.GetNextDelegate(typeof(DelegateRegisterResult)) as DelegateRegisterResult;
		del(request.Error, (request.ReplyMessage as RegisterReply).account);
	}

	private static void _ResultDelegate(ConnectionRequest request)
	{
		// The shared path for any reply whose callback only takes an error string; the dispatcher
		// also uses it as the fallback for unmatched `ReplyMessage` types.
		DelegateResult del = request.GetNextDelegate(typeof(DelegateResult)) as DelegateResult;
		del(request.Error);
	}

	/// <summary>
	/// The server paired this client with an opponent: the match starts; a friend's declined
	/// challenge ends the wait.
	/// </summary>
	private static void _StartGameMessage(ConnectionRequest request)
	{
		// A started game moves the state machine on without calling the request's delegate; only
		// the cancelled path reports back to the request, with a translated message.
		if (!((StartGameMessage) request.ReplyMessage).cancelled)
		{
			StateMachine.Trigger(SM_EVENTS.StartOnlineGame);
		}
		else
		{
			request.CallDelegateResult(Translations.GetString(3122));
		}
	}

	/// <summary>
	/// The server refused a move: client and server are out of step.
	/// </summary>
	private static void _IllegalActionReply(ConnectionRequest request)
	{
		// Desync subscribers are told before the request's own callback gets the error.
		desyncronized();
		_ResultDelegate(request);
	}

	private static void _RemovedFromQuickMatchQueueMessage(ConnectionRequest request)
	{
		// Reached through the name table. The error text is fixed and does not come from the
		// reply.
		string error = "Same account joined quickmatch queue";

		request.CallDelegateResult(error);
		EditorDebugLog("Player removed from quickmatch queue");
	}



	private static void _NoGameMessage(ConnectionRequest request)
	{
		NoGameMessage noGameMessage = (NoGameMessage) request.ReplyMessage;
		EditorDebugLog("NoGameMessage: " + noGameMessage.winnerInfo);

		if (Game.Instance != null)
		{
			// Polling stops whenever a game exists, even when the game is already over and the
			// function returns next.
			ConnectionManager._StopPoll();

			if (Game.Instance.IsGameOver())
			{
				return;
			}

			Player.PLAYER_ID winnerPlayerID;

			// Example: `winnerInfo` is Opponent and `expired` is true, so `GameOver` runs with the
			// opposing player's id and `Time_Out`.
			if (noGameMessage.winnerInfo == WinnerInfo.Self)
			{
				winnerPlayerID = Game.Instance.LocalPlayerID;
			}
			else if (noGameMessage.winnerInfo == WinnerInfo.Opponent)
			{
				winnerPlayerID = Game.Instance.OpposingPlayer.PlayerID;
			}
			else
			{
				// Any other winner info ends the game with the local player as winner by lost
				// connection, without checking `expired`.
				winnerPlayerID = Game.Instance.LocalPlayerID;
				Game.Instance.GameOver(winnerPlayerID, Game.VictoryType.Lost_Connection);
				return ;
			}

			// For a decided winner, an expired game ends by time-out; otherwise it ends by
			// forfeit.
			if (noGameMessage.expired)
			{
				Game.Instance.GameOver(winnerPlayerID, Game.VictoryType.Time_Out);
			}
			else
			{
				Game.Instance.GameOver(winnerPlayerID, Game.VictoryType.Forfeit);
			}
		}
	}


	#region SAVE_DECK
	private static void _GetDecksAndCardPoolReply(ConnectionRequest request)
	{
		// The deck handlers read the reply before any error check and pass the request's error,
		// except `_DeleteDeckReply`, which passes the reply's own error field.
		GetDecksAndCardPoolReply reply = (GetDecksAndCardPoolReply) request.ReplyMessage;

		DelegateDecksAndCardPool del = request.GetNextDelegate(typeof(DelegateDecksAndCardPool)) as DelegateDecksAndCardPool;
		del(request.Error, reply.cardPool, reply.decks);
	}

	private static void _SaveDecksReply(ConnectionRequest request)
	{
		SaveDecksReply reply = (SaveDecksReply) request.ReplyMessage;

		DelegateDecks del = request.GetNextDelegate(typeof(DelegateDecks)) as DelegateDecks;
		del(request.Error, reply.decks);
	}

	private static void _SaveDeckReply(ConnectionRequest request)
	{
		SaveDeckReply reply = (SaveDeckReply) request.ReplyMessage;

		DelegateDeck del = request.GetNextDelegate(typeof(DelegateDeck)) as DelegateDeck;
		del(request.Error, reply.deck);
	}

	private static void _DeleteDeckReply(ConnectionRequest request)
	{
		DeleteDeckReply reply = (DeleteDeckReply) request.ReplyMessage;

		DelegateDeck del = request.GetNextDelegate(typeof(DelegateDeck)) as DelegateDeck;
		del(reply.error, reply.deck);
	}

	private static void _SynchroniseDeckReply(ConnectionRequest request)
	{
		SynchroniseDeckReply reply = (SynchroniseDeckReply) request.ReplyMessage;

		DelegateDeck del = request.GetNextDelegate(typeof(DelegateDeck)) as DelegateDeck;
		del(request.Error, reply.deck);
	}
	#endregion


	private static void _SetPlayerExperienceReply(ConnectionRequest request)
	{
		SetPlayerExperienceReply reply = (SetPlayerExperienceReply) request.ReplyMessage;

		// Reward cards earned from the experience update go to the callback along with the
		// request's error.
		DelegateSetExperienceResult del = request.GetNextDelegate(typeof(DelegateSetExperienceResult)) as DelegateSetExperienceResult;
		del(request.Error, reply.rewardCards);
	}

	private static void _GetUserInfoAndCardsReply(ConnectionRequest request)
	{
		GetUserInfoAndCardsReply reply = (GetUserInfoAndCardsReply) request.ReplyMessage;

		DelegateUserInfoAndCards del = request.GetNextDelegate(typeof(DelegateUserInfoAndCards)) as DelegateUserInfoAndCards;
		UserInformation info = reply.userInfo;
		
		// Every field of the reply is passed to the callback in this fixed order, which must match
		// the `DelegateUserInfoAndCards` signature.
		del(request.Error, reply.userInfo, reply.cardPool, reply.deckList, reply.isDefaultDeckChosen, reply.isBoosterChosen, reply.freeTutorialElite, reply.userSkippedTutorial, reply.tutorialsDone, reply.openRewardCards, reply.rankedMatches, reply.friendMatches, reply.influenceSpent, reply.kickstarterCampaignEnabled, reply.ongoingDuel);
	}

	#region Choose_Cards
	private static void _ChooseDefaultDeckReply(ConnectionRequest request)
	{
		// The card-choice handlers pass the reply's own error field instead of `request.Error`.
		ChooseDefaultDeckReply reply = (ChooseDefaultDeckReply) request.ReplyMessage;

		DelegateDefaultDeckChosen del = request.GetNextDelegate(typeof(DelegateDefaultDeckChosen)) as DelegateDefaultDeckChosen;
		del(reply.error, reply.deck, reply.cardPool);
	}

	private static void _ChooseBoosterReply(ConnectionRequest request)
	{
		ChooseBoosterReply reply = (ChooseBoosterReply) request.ReplyMessage;

		DelegateBoosterChosen del = request.GetNextDelegate(typeof(DelegateBoosterChosen)) as DelegateBoosterChosen;
		del(reply.error);
	}

	private static void _ChooseTutorialEliteReply(ConnectionRequest request)
	{
		ChooseTutorialEliteReply reply = (ChooseTutorialEliteReply) request.ReplyMessage;

		DelegateTutorialEliteChosen del = request.GetNextDelegate(typeof(DelegateTutorialEliteChosen)) as DelegateTutorialEliteChosen;
		del(reply.error);
	}
	#endregion


	#region Vendors
		private static void _GetVendorPricesReply(ConnectionRequest request)
		{
			// Prices come with the reply's own error, not the request's.
			GetVendorPricesReply reply = (GetVendorPricesReply) request.ReplyMessage;
			DelegateGetVendorPrices del = request.GetNextDelegate(typeof(DelegateGetVendorPrices)) as DelegateGetVendorPrices;
			del(reply.error, reply.prices);
		}
	#endregion

	#region TUTORIAL
	private static void _SetUserSkippedTutorialReply(ConnectionRequest request)
	{
		// Both tutorial handlers report only the reply's error field.
		SetUserSkippedTutorialReply reply = (SetUserSkippedTutorialReply) request.ReplyMessage;

		DelegateUserSkippedTutorial del = request.GetNextDelegate(typeof(DelegateUserSkippedTutorial)) as DelegateUserSkippedTutorial;
		del(reply.error);
	}

	private static void _SetUserCompletedTutorialReply(ConnectionRequest request)
	{
		SetUserCompletedTutorialReply reply = (SetUserCompletedTutorialReply) request.ReplyMessage;

		DelegateUserCompletedTutorial del = request.GetNextDelegate(typeof(DelegateUserCompletedTutorial)) as DelegateUserCompletedTutorial;
		del(reply.error);
	}
	#endregion

	#region KICKSTARTER
		private static void _GetExperienceMultiplierReply(ConnectionRequest request)
		{
			GetExperienceMultiplierReply reply = (GetExperienceMultiplierReply) request.ReplyMessage;

			DelegateMultiplierAcquired del = request.GetNextDelegate(typeof(DelegateMultiplierAcquired)) as DelegateMultiplierAcquired;
			del(reply.error, reply.multiplier);
		}
	#endregion

	#region FRIENDS
		private static void _GetFriendsReply(ConnectionRequest request)
		{
			// The friends handlers use `as` casts and pass the reply's own error field with its
			// data.
			GetFriendsReply reply = request.ReplyMessage as GetFriendsReply;
			
			DelegateGetFriends del = request.GetNextDelegate(typeof(DelegateGetFriends)) as DelegateGetFriends;
			del(reply.error, reply.friends, reply.friendMatches);
		}
		
		private static void _AddFriendReply(ConnectionRequest request)
		{
			AddFriendReply reply = request.ReplyMessage as AddFriendReply;
			
			DelegateAddFriend del = request.GetNextDelegate(typeof(DelegateAddFriend)) as DelegateAddFriend;
			del(reply.error, reply.friend);
		}

		private static void _RemoveFriendReply(ConnectionRequest request)
		{
			RemoveFriendReply reply = request.ReplyMessage as RemoveFriendReply;

			DelegateRemoveFriend del = request.GetNextDelegate(typeof(DelegateRemoveFriend)) as DelegateRemoveFriend;
			del(reply.error);
		}

		private static void _ConfirmFriendRequestsReply(ConnectionRequest request)
		{
			ConfirmFriendRequestsReply reply = request.ReplyMessage as ConfirmFriendRequestsReply;
			
			DelegateConfirmFriendRequests del = request.GetNextDelegate(typeof(DelegateConfirmFriendRequests)) as DelegateConfirmFriendRequests;
			del(reply.error);
		}

		private static void _FriendPollReply(ConnectionRequest request)
		{
			FriendPollReply reply = request.ReplyMessage as FriendPollReply;

			DelegateFriendPollMessage del = request.GetNextDelegate(typeof(DelegateFriendPollMessage)) as DelegateFriendPollMessage;
			// The callback gets the update flag and the new messages from this poll.
			del(reply.error, reply.shouldUpdate, reply.newMessages);
		}

		private static void _ChatReply(ConnectionRequest request)
		{
			ChatReply reply = request.ReplyMessage as ChatReply;
			
			DelegateChatMessage del = request.GetNextDelegate(typeof(DelegateChatMessage)) as DelegateChatMessage;
			del(reply.error, reply.chatMessage);
		}

		private static void _GetChatReply(ConnectionRequest request)
		{
			GetChatReply reply = request.ReplyMessage as GetChatReply;
			
			DelegateGetChatMessage del = request.GetNextDelegate(typeof(DelegateGetChatMessage)) as DelegateGetChatMessage;
			del(reply.error, reply.messagess);
		}
	#endregion

	#region REWARD_CARDS
	private static void _RewardCardProductPricesReply(ConnectionRequest request)
	{
		// Reward-card handlers pass the reply's error field with its data.
		RewardCardProductPricesReply reply = (RewardCardProductPricesReply) request.ReplyMessage;

		DelegateRewardCardProductPrices del = request.GetNextDelegate(typeof(DelegateRewardCardProductPrices)) as DelegateRewardCardProductPrices;
		del(reply.error, reply.prices);
	}

	private static void _RedrawRewardCardReply(ConnectionRequest request)
	{
		RedrawRewardCardReply reply = (RedrawRewardCardReply) request.ReplyMessage;
		
		DelegateCardReward del = request.GetNextDelegate(typeof(DelegateCardReward)) as DelegateCardReward;
		// Redraw and unlock share `DelegateCardReward` and both pass back a card class.
		del(reply.error, reply.cardclass);
	}

	private static void _UnlockRewardCardReply(ConnectionRequest request)
	{
		UnlockRewardCardReply reply = (UnlockRewardCardReply) request.ReplyMessage;
		
		DelegateCardReward del = request.GetNextDelegate(typeof(DelegateCardReward)) as DelegateCardReward;
		del(reply.error, reply.cardclass);
	}

	private static void _AcceptRewardCardsReply(ConnectionRequest request)
	{
		AcceptRewardCardsReply reply = (AcceptRewardCardsReply) request.ReplyMessage;
		
		DelegateAcceptRewardCards del = request.GetNextDelegate(typeof(DelegateAcceptRewardCards)) as DelegateAcceptRewardCards;
		del(reply.error, reply.rewardCards);
	}
	#endregion

	private static void _GetAccountCreatedReply(ConnectionRequest request)
	{
		// The callback gets the reply's error and its account-created value.
		GetAccountCreatedReply reply = (GetAccountCreatedReply) request.ReplyMessage;
		
		DelegateAccountCreatedResult del = request.GetNextDelegate(typeof(DelegateAccountCreatedResult)) as DelegateAccountCreatedResult;
		del(reply.error, reply.accountCreated);
	}

	private static void _GetQuestsReply(ConnectionRequest request)
	{
		GetQuestsReply reply = ( GetQuestsReply) request.ReplyMessage;
		DelegateGetQuests del = request.GetNextDelegate(typeof(DelegateGetQuests)) as DelegateGetQuests;
		// The quests come with the minutes until new dailies and the unseen rewards, all taken
		// from the reply.
		del(reply.error, reply.quests, reply.minutesToNewDailies, reply.unseenRewards);
	}

	private static void _UpdateQuestProgressReply(ConnectionRequest request)
	{
		UpdateQuestProgressReply reply = ( UpdateQuestProgressReply) request.ReplyMessage;
		DelegateUpdateQuestProgress del = request.GetNextDelegate(typeof(DelegateUpdateQuestProgress)) as DelegateUpdateQuestProgress;
		del(reply.error, reply.reward);
	}

	private static void _GiveKickstarterRewardReply(ConnectionRequest request)
	{
		GiveKickstarterRewardReply reply = (GiveKickstarterRewardReply) request.ReplyMessage;
		
		DelegateGiveKickstarterReward del = request.GetNextDelegate(typeof(DelegateGiveKickstarterReward)) as DelegateGiveKickstarterReward;
		del(reply.error);
	}

	/// <summary>
	/// Takes a `WWW` instead of a `ConnectionRequest`, so the reflection lookup in `_ServerReply`
	/// never selects it.
	/// </summary>
	private static void _CardXMLReply(WWW www)
	{
	}

	private static void CallDelegateConnectionFailed(ConnectionRequest request)
	{
	}

	#region Autologin
	/// <summary>
	/// The completion callback for the automatic relogin started by an invalid-session reply. It
	/// does nothing when the relogin succeeds.
	/// </summary>
	private static void AutoReloginComplete(string error)
	{
		if(error != null)
		{
			// On failure the single-player state, session and polling are all cleared before the
			// state changes to the login screen, so nothing from the old session is still running
			// there.
			SinglePlayerGame.ResetState();
			ConnectionManager.ResetSession();				
			ConnectionManager._StopPoll();
						
			StateMachine.ChangeState(STATES.LoginScreen);
		}
	}
	#endregion
}
