/*
 * Declares the callback signatures used to hand results back to callers, mostly for server
 * replies. Most of them take a string error as their first parameter, followed by the payload. The
 * XPManager handlers that match two of these shapes treat a null error as success and read the
 * payload only then. A few delegates carry a UI or transport event instead of an error: loader
 * cancel, popup answers, deck selection, a ConnectionRequest and a raw WWW object. Payload types
 * come from the game engine and server namespaces.
 */
using System.Collections.Generic;
using GarbeRio.Extraordinaries.Server;
using GarbeRio.GameEngine;
using UnityEngine;

public delegate void DelegateAcceptRewardCards(string error, RewardCards rewardCards);
public delegate void DelegateAccountCreatedResult(string error, int creationDate);
public delegate void DelegateAddFriend(string error, FriendInformation friend);
public delegate void DelegateBoosterChosen(string error);
public delegate void DelegateCardReward(string error, int cardclass);
public delegate void DelegateCards(string error, CardData[] cards);
public delegate void DelegateChatMessage(string error, ChatMessageData data);
public delegate void DelegateConfirmFriendRequests(string error);
public delegate void DelegateCreateFriendGame(string error, int gameCode);
public delegate void DelegateDeck(string error, DeckData deck);
public delegate void DelegateDecks(string error, List<DeckData> decks);
public delegate void DelegateDecksAndCardPool(string error, List<CardCountData> cardPool, List<DeckData> decks);
public delegate void DelegateDefaultDeckChosen(string error, DeckData deck, List<CardCountData> cardPool);
public delegate void DelegateDiscardedCards(string error, CardData[] p1cards, CardData[] p2cards);
public delegate void DelegateFriendPollMessage(string error, bool shouldUpdate, bool newMessages);
public delegate void DelegateGetBoosterProducts(string error, BoosterProduct[] products);
public delegate void DelegateGetCardProducts(string error, CardProduct[] products);
public delegate void DelegateGetChatMessage(string error, ChatMessageData[] data);
public delegate void DelegateGetDeckProducts(string error, List<DeckProduct> products);
public delegate void DelegateGetFriends(string error, FriendInformation[] friends, FriendMatchData[] matchData);
public delegate void DelegateGetInfluence(string error, int influence);
public delegate void DelegateGetInfluenceProducts(string error, InfluenceProduct[] products);
public delegate void DelegateGetLeaderboards(string error, List<LeaderboardPlayerData> leaderboard);
public delegate void DelegateGetPlaysetProducts(string error, List<PlaysetProduct> products);
public delegate void DelegateGetProfileInfo(string error, ProfileInformation info);
/// <summary>
/// minutesToNewDailies is a plain int count of minutes. Rewards not yet seen arrive in the same
/// callback as the quest list.
/// </summary>
public delegate void DelegateGetQuests(string error, QuestData[] data, int minutesToNewDailies, QuestRewardData[] unseenRewards);
public delegate void DelegateGetRank(string error, int rank, int rating);
public delegate void DelegateGetUserID(string error, int userId);
/// <summary>
/// Every field is passed by position: rating and ratingsDeviation are doubles, while influence and
/// SPexperience are ints. Any change to this order has to be matched by every invoker and every
/// handler.
/// </summary>
public delegate void DelegateGetUserInformation(string error, int idUser, string email, string username, double rating, double ratingsDeviation, int wins, int losses, int influence, int SPexperience, string referralCode, List<RewardCards> rewardCards);
public delegate void DelegateGetUsername(string error, string username);
public delegate void DelegateGetVendorPrices(string error, VendorPrices vendorPrices);
public delegate void DelegateGetWebStoreUrl(string error, string url);
public delegate void DelegateGiveKickstarterReward(string error);
/// <summary>
/// The player id is the nested Player.PLAYER_ID enum from the game engine namespace. The seed and
/// board layout are delivered together with the per-player data.
/// </summary>
public delegate void DelegateInitPlayer(string error, InitPlayerData[] playerData, Player.PLAYER_ID playerId, int initTurn, int randomSeed, string boardLayout);
public delegate void DelegateLoaderCancel();
/// <summary>
/// XPManager.UpdateMultiplier has this shape. When the error is null, it stores the float as the
/// factor applied to pending XP.
/// </summary>
public delegate void DelegateMultiplierAcquired(string error, float multiplier);
public delegate void DelegatePopup(bool response);
/// <summary>
/// This callback gets the Popup that raised it and the pressed button's index, with no error
/// string.
/// </summary>
public delegate void DelegatePopupInput(Popup sender, int buttonPressed);
public delegate void DelegatePurchase(string error, int influence);
public delegate void DelegatePurchaseBooster(string error, CardData[] cards, int influence);
/// <summary>
/// Failures are reported twice, as a text error and as a StoreError code. Transaction ids come back
/// as a list of strings.
/// </summary>
public delegate void DelegatePurchasedInfluence(string error, StoreError errorCode, List<string> transactionIds);
public delegate void DelegateRedeemVoucher(string error, string description);
public delegate void DelegateRegisterResult(string error, string account);
public delegate void DelegateRemoveFacebookId(string error);
public delegate void DelegateRemoveFriend(string error);
public delegate void DelegateRequest(ConnectionRequest request);
/// <summary>
/// The generic form, for replies that carry only the error.
/// </summary>
public delegate void DelegateResult(string error);
public delegate void DelegateRewardCardProductPrices(string error, RewardCardProductPrices productPrices);
public delegate void DelegateSelectDeck(int deckId);
/// <summary>
/// XPManager.handleSaveExperience has this shape. An empty list means no level was gained;
/// otherwise the last entry's level becomes the current level.
/// </summary>
public delegate void DelegateSetExperienceResult(string error, List<RewardCards> rewardCards);
public delegate void DelegateSetFacebookId(string error);
public delegate void DelegateSetReferrer(string error, int rewardClass);
public delegate void DelegateStartedAIMatch(string error, InitPlayerData playerData);
public delegate void DelegateTutorialEliteChosen(string error);
public delegate void DelegateUpdateQuestProgress(string error, QuestRewardData data);
public delegate void DelegateUserCompletedTutorial(string error);
/// <summary>
/// This is the widest signature. Deck, card-pool, tutorial and match counters all arrive in one
/// positional call, so argument order must stay in sync with callers.
/// </summary>
public delegate void DelegateUserInfoAndCards(string error, UserInformation userInfo, List<CardCountData> listCardPool, List<DeckData> deckList, bool isDefaultDeckChosen, bool isBoosterChosen, int tutorialElite, bool userSkippedTutorial, List<int> tutorialsDone, List<RewardCards> rewardCards, int rankedMatches, int friendMatches, int influenceSpent, bool kickstarterCampaignEnabled, int ongoingDuel);
public delegate void DelegateUserSkippedTutorial(string error);
/// <summary>
/// Receives the finished WWW request itself rather than an error string.
/// </summary>
public delegate void DelegateWWW(WWW www);
public delegate void DelegateWaitForQuickMatch(string error, int maxWaitTime);
/// <summary>
/// The XML payload is delivered as an unparsed string.
/// </summary>
public delegate void DelegateXml(string error, string xml);
