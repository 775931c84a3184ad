/*
 * Request and reply classes between client and server for account data, store catalogues, decks,
 * in-game card actions and friend matches. Requests derive ToServerMessage, ToOpponentMessage or
 * GameToOpponentMessage, and replies derive ReplyMessage or GameReplyMessage. serialize writes the
 * runtime type name, an '&' and the XML. deserialize splits at that '&', resolves the name with
 * Type.GetType and throws MessageErrorException when a reply's error field is non-empty instead of
 * returning it. The int constructors set sessionId through the base class; with the empty ones it
 * stays 0 until the XML supplies it.
 */
using System;
using System.Collections.Generic;

namespace GarbeRio.Extraordinaries.Server {
    /// <summary>
    /// Types in this file travel under their GarbeRio.Extraordinaries.Server names. Moving them to
    /// another namespace changes the prefix that serialize writes.
    /// </summary>
    [System.Serializable]
    public class GetUserInfoAndCardsMessage: GenericServer.ToServerMessage {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor to rebuild the request when
        /// deserialize reads it back.
        /// </summary>
        public GetUserInfoAndCardsMessage () {
        }
        public GetUserInfoAndCardsMessage (int sessionIdP): base(sessionIdP){
        }

        /// <summary>
        /// Sent as its own element beside sessionId; LoginMessage and WaitForQuickMatchMessage
        /// carry a clientVersion field of the same name.
        /// </summary>
        public string clientVersion;
    }

    /// <summary>
    /// cardPool and deckList use the same CardCountData and DeckData records that
    /// GetDecksAndCardPoolReply returns, bundled here with user flags and counters.
    /// </summary>
    [System.Serializable]
    public class GetUserInfoAndCardsReply: GenericServer.ReplyMessage {
        public UserInformation userInfo;
        public List<CardCountData> cardPool;
        public List<DeckData> deckList;
        public List<int> tutorialsDone;
        public bool isDefaultDeckChosen;
        public bool isBoosterChosen;
        public int freeTutorialElite;
        public bool userSkippedTutorial;
        public List<RewardCards> openRewardCards;
        public int rankedMatches;
        public int friendMatches;
        public int influenceSpent;
        public bool kickstarterCampaignEnabled;
        public int ongoingDuel;
    }

    [System.Serializable]
    public class GetLeaderboardsMessage: GenericServer.ToServerMessage {
        public GetLeaderboardsMessage () {
        }
        /// <summary>
        /// Sets both filter fields at once; with the empty constructor peopleNearMe stays false and
        /// league stays 0.
        /// </summary>
        public GetLeaderboardsMessage (int sessionIdP, bool peopleNearMeP, int leagueP): base(sessionIdP){
            peopleNearMe = peopleNearMeP;
            league = leagueP;
        }
        public bool peopleNearMe;
        public int league;
    }
    
    [System.Serializable]
    public class GetLeaderboardsReply: GenericServer.ReplyMessage {
        
        public List<LeaderboardPlayerData> leaderboards;
    }

    [System.Serializable]
    public class LeaderboardPlayerData
    {
        public int rank;
        public string name;
        /// <summary>
        /// Rating is a double here but an int in GetRankReply and InitPlayerData, so values moved
        /// between them need an explicit conversion.
        /// </summary>
        public double rating;
        public int SPexperience;
        public int matches;
        public int boardRank;
    }

    [System.Serializable]
    public class GetInfluenceMessage: GenericServer.ToServerMessage {
        public GetInfluenceMessage () {
        }
        public GetInfluenceMessage (int sessionIdP): base(sessionIdP){

        }
    }

    [System.Serializable]
    public class GetInfluenceReply: GenericServer.ReplyMessage {
        public int influence;
    }

    [System.Serializable]
    public class GetUserNameReply: GenericServer.ReplyMessage {
        public string username;
    }

    [System.Serializable]
    public class AcceptRewardCardsMessage: GenericServer.ToServerMessage {
        public AcceptRewardCardsMessage () {
        }
        /// <summary>
        /// The parameter shadows the field, which is why the assignment goes through this.level.
        /// </summary>
        public AcceptRewardCardsMessage (int sessionIdP, int level): base(sessionIdP){
            this.level = level;
        }
        public int level;
    }

    [System.Serializable]
    public class AcceptRewardCardsReply: GenericServer.ReplyMessage {
        public RewardCards rewardCards;
    }

    [System.Serializable]
    public class GetWebStoreUrlMessage: GenericServer.ToServerMessage {
        public GetWebStoreUrlMessage () {
        }
        public GetWebStoreUrlMessage (int sessionIdP): base(sessionIdP){
        }
        /// <summary>
        /// Stays null unless the sender fills it.
        /// </summary>
        public List<string> parameters;
    }

    [System.Serializable]
    public class GetWebStoreUrlReply: GenericServer.ReplyMessage {
        public string url;
    }

    [System.Serializable]
    public class GetRankMessage: GenericServer.ToServerMessage {
        public GetRankMessage () {
        }
        public GetRankMessage (int sessionIdP): base(sessionIdP){
        }
    }

    [System.Serializable]
    public class GetRankReply: GenericServer.ReplyMessage {
        public int rank;
        public int rating;
    }

    [System.Serializable]
    public class GetDeckProductsMessage: GenericServer.ToServerMessage {
        public GetDeckProductsMessage () {
        }
        public GetDeckProductsMessage (int sessionIdP): base(sessionIdP){
        }        
    }

    [System.Serializable]
    public class GetDeckProductsReply: GenericServer.ReplyMessage {
        public List<DeckProduct> products;
    }

    [System.Serializable]
    public class GetPlaysetProductsMessage: GenericServer.ToServerMessage {
        public GetPlaysetProductsMessage () {
        }
        public GetPlaysetProductsMessage (int sessionIdP): base(sessionIdP){
        }
    }

    [System.Serializable]
    public class GetPlaysetProductsReply: GenericServer.ReplyMessage {
        public List<PlaysetProduct> products;
    }

    [System.Serializable]
    public class GetBoosterProductsMessage: GenericServer.ToServerMessage {
        public GetBoosterProductsMessage () {
        }
        public GetBoosterProductsMessage (int sessionIdP): base(sessionIdP){
        }
    }

    [System.Serializable]
    public class GetBoosterProductsReply: GenericServer.ReplyMessage {
        /// <summary>
        /// These products arrive as an array, while the deck and playset replies use List; code
        /// reading them uses Length here and Count there.
        /// </summary>
        public BoosterProduct[] products;
    }

    [System.Serializable]
    public class GetCardProductsMessage: GenericServer.ToServerMessage {
        public GetCardProductsMessage () {
        }
        public GetCardProductsMessage (int sessionIdP): base(sessionIdP){
        }
    }

    [System.Serializable]
    public class GetCardProductsReply: GenericServer.ReplyMessage {
        public CardProduct[] products;
    }

    [System.Serializable]
    public class GetInfluenceProductsMessage: GenericServer.ToServerMessage {
        public GetInfluenceProductsMessage () {
        }
        public GetInfluenceProductsMessage (int sessionIdP): base(sessionIdP){
        }
        /// <summary>
        /// An int platform code, typed the same as RegisterMessage.platform.
        /// </summary>
        public int platform;
    }

    [System.Serializable]
    public class GetInfluenceProductsReply: GenericServer.ReplyMessage {
        public InfluenceProduct[] products;
    }

    [System.Serializable]
    public class GetDecksAndCardPoolMessage: GenericServer.ToServerMessage {
        public GetDecksAndCardPoolMessage () {
        }
        public GetDecksAndCardPoolMessage (int sessionIdP): base(sessionIdP){
        }
    }

    [System.Serializable]
    public class GetDecksAndCardPoolReply: GenericServer.ReplyMessage {
        public List<CardCountData> cardPool;
        public List<DeckData> decks;
    }

    [System.Serializable]
    public class DeleteDeckMessage: GenericServer.ToServerMessage {
        public DeleteDeckMessage () {
        }
        public DeleteDeckMessage (int sessionIdP): base(sessionIdP){
        }
        /// <summary>
        /// The whole DeckData travels in the request, not just its deckId, and DeleteDeckReply
        /// sends a DeckData back in its own deck field.
        /// </summary>
        public DeckData deck;
    }

    [System.Serializable]
    public class DeleteDeckReply: GenericServer.ReplyMessage {
        public DeckData deck;
    }

    [System.Serializable]
    public class GetExperienceMultiplierMessage: GenericServer.ToServerMessage {
        public GetExperienceMultiplierMessage () {
        }
        public GetExperienceMultiplierMessage (int sessionIdP): base(sessionIdP){
        }        
    }

    [System.Serializable]
    public class GetExperienceMultiplierReply: GenericServer.ReplyMessage {
        public TimeSpan timeLeft;
        public float multiplier;
    }

    /// <summary>
    /// Its wire prefix is GarbeRio.Extraordinaries.Server.GetUserInformation exactly as named,
    /// without the Message suffix the other requests use.
    /// </summary>
    [System.Serializable]
    public class GetUserInformation: GenericServer.ToServerMessage {
        public GetUserInformation () {
        }

        public GetUserInformation (int sessionIdP): base(sessionIdP) {
        }
    }

    /// <summary>
    /// Rebuilt from XML like every reply, so a non-empty error makes deserialize throw before any
    /// of these fields reach the caller.
    /// </summary>
    [System.Serializable]
    public class GetUserInformationReply: GenericServer.ReplyMessage {
        public int idUser;
        public string email;
        public string username;
        public double rating;
        public double ratingsDeviation;
        public int wins;
        public int losses;
        public int influence;
        public int SPexperience;
        public bool isDefaultDeckChosen;
        public bool isBoosterChosen;
        public int freeTutorialElite;
        public string referralCode;
        public List<RewardCards> rewardCards;
        public TimeSpan DoubleExperience;
    }

    /// <summary>
    /// Also inherits currentHandCards and both discard arrays from GameToOpponentMessage, so one
    /// move can carry hand and discard state beside card and coordinate; those arrays start as
    /// null.
    /// </summary>
    [System.Serializable]
    public class DeployCreatureMessage: GenericServer.GameToOpponentMessage {
        public DeployCreatureMessage () {
        }
        public DeployCreatureMessage (int sessionIdP): base(sessionIdP){
        }

        public CardData card;
        public CoordinateData coordinate;
    }

    /// <summary>
    /// Has no fields of its own; the error field and the three card arrays come from
    /// GameReplyMessage.
    /// </summary>
    [System.Serializable]
    public class DeployCreatureReply: GenericServer.GameReplyMessage {

    }

    [System.Serializable]
    public class ActivateAbilityMessage: GenericServer.GameToOpponentMessage {
        public ActivateAbilityMessage () {
        }
        public ActivateAbilityMessage (int sessionIdP): base(sessionIdP){
        }

        public CardData card;
        /// <summary>
        /// Carried as a plain int id next to the full CardData of the acting card.
        /// </summary>
        public int sacrificeTargetId;
    }

    [System.Serializable]
    public class ActivateAbilityReply: GenericServer.GameReplyMessage {
    }

    [System.Serializable]
    public class ActivateAbilityTargetCreatureMessage: GenericServer.GameToOpponentMessage {
        public ActivateAbilityTargetCreatureMessage () {
        }
        public ActivateAbilityTargetCreatureMessage (int sessionIdP): base(sessionIdP){
        }

        public CardData card;
        /// <summary>
        /// The target creature travels only as an int id, while the acting card is sent as a full
        /// CardData.
        /// </summary>
        public int targetCardId;
        public int sacrificeTargetId;
    }

    [System.Serializable]
    public class ActivateAbilityTargetCreatureReply: GenericServer.GameReplyMessage {
    }

    [System.Serializable]
    public class ActivateAbilityTargetNodeMessage: GenericServer.GameToOpponentMessage {
        public ActivateAbilityTargetNodeMessage () {
        }
        public ActivateAbilityTargetNodeMessage (int sessionIdP): base(sessionIdP){
        }

        public CardData card;
        public CoordinateData coordinate;
        public int sacrificeTargetId;
    }

    [System.Serializable]
    public class ActivateAbilityTargetNodeReply: GenericServer.GameReplyMessage {
    }

    /// <summary>
    /// Adds nothing to GameToOpponentMessage, so its content is only the inherited hand and discard
    /// arrays.
    /// </summary>
    [System.Serializable]
    public class DiscardedCardsMessage: GenericServer.GameToOpponentMessage {
        public DiscardedCardsMessage () {
        }
        public DiscardedCardsMessage (int sessionIdP): base(sessionIdP){
        }
    }

    [System.Serializable]
    public class DiscardedCardsReply: GenericServer.GameReplyMessage {
    }

    [System.Serializable]
    public class CurrentHandMessage: GenericServer.GameToOpponentMessage {
        public CurrentHandMessage () {
        }

        public CurrentHandMessage (int sessionIdP): base(sessionIdP) {
        }

    }

    [System.Serializable]
    public class CurrentHandReply: GenericServer.GameReplyMessage {

        /// <summary>
        /// Holds its own cards array in addition to the currentHandCards array inherited from
        /// GameReplyMessage.
        /// </summary>
        public CardData[] cards;

    }

    [System.Serializable]
    public class InitPlayerMessage: GenericServer.ToServerMessage {
        public InitPlayerMessage () {
        }
        public InitPlayerMessage (int sessionIdP): base(sessionIdP){

        }
    }

    [System.Serializable]
    public class InitPlayerReply: GenericServer.ReplyMessage {
        /// <summary>
        /// One InitPlayerData per player, read together with myPlayerId, randomSeed and the
        /// boardLayout string.
        /// </summary>
        public InitPlayerData[] playerData;
        public int myPlayerId;
        public int randomSeed;
        public string boardLayout;
        public int ratingChangeIfLost;
        public int ratingChangeIfWon;
        public int rankChangeIfLost;
        public int rankChangeIfWon;
    }

    /// <summary>
    /// Derives ToOpponentMessage directly rather than GameToOpponentMessage, so it carries no hand
    /// or discard arrays, and EndTurnReply is a plain ReplyMessage.
    /// </summary>
    [System.Serializable]
    public class EndTurnMessage: GenericServer.ToOpponentMessage {
        public EndTurnMessage () {
        }
        public EndTurnMessage (int sessionIdP): base(sessionIdP){
        }
    }

    [System.Serializable]
    public class EndTurnReply: GenericServer.ReplyMessage {

    }

    /// <summary>
    /// Like EndTurnMessage, this goes through ToOpponentMessage without the card arrays.
    /// </summary>
    [System.Serializable]
    public class ForfeitMessage: GenericServer.ToOpponentMessage {
        public ForfeitMessage () {
        }

        public ForfeitMessage (int sessionIdP): base(sessionIdP) {
        }
    }

    [System.Serializable]
    public class ForfeitReply: GenericServer.ReplyMessage {

    }

    [System.Serializable]
    public class GiveKickstarterRewardMessage: GenericServer.ToServerMessage {
        public GiveKickstarterRewardMessage () {
        }

        public GiveKickstarterRewardMessage (int sessionIdP): base(sessionIdP) {
        }
    }

    [System.Serializable]
    public class GiveKickstarterRewardReply: GenericServer.ReplyMessage {

    }

    [System.Serializable]
    public class ChooseDefaultDeckMessage: GenericServer.ToServerMessage {
        public ChooseDefaultDeckMessage () {
        }

        public ChooseDefaultDeckMessage (int sessionIdP): base(sessionIdP) {
        }
        public int heroId;
    }

    /// <summary>
    /// Returns the chosen deck together with the card pool, so the caller can update both from one
    /// reply.
    /// </summary>
    [System.Serializable]
    public class ChooseDefaultDeckReply: GenericServer.ReplyMessage {
        public DeckData deck;
        public List<CardCountData> cardPool;
    }

    [System.Serializable]
    public class ChooseBoosterMessage: GenericServer.ToServerMessage {
        public ChooseBoosterMessage () {
        }

        public ChooseBoosterMessage (int sessionIdP): base(sessionIdP) {
        }
    }

    /// <summary>
    /// A false success still arrives as a normal reply, while a non-empty error makes deserialize
    /// throw MessageErrorException instead.
    /// </summary>
    [System.Serializable]
    public class ChooseBoosterReply: GenericServer.ReplyMessage {
        public bool success;
    }

    [System.Serializable]
    public class GetVendorPricesMessage: GenericServer.ToServerMessage {
        public GetVendorPricesMessage () {
        }

        public GetVendorPricesMessage (int sessionIdP): base(sessionIdP) {
        }
    }

    [System.Serializable]
    public class GetVendorPricesReply: GenericServer.ReplyMessage {
        public VendorPrices prices;
    }

    [System.Serializable]
    public class ConvertToEliteMessage: GenericServer.ToServerMessage {
        public ConvertToEliteMessage () {
        }

        public ConvertToEliteMessage (int sessionIdP): base(sessionIdP) {
        }

        /// <summary>
        /// XmlSerializer uses field names as element names, so cardId here and cardID in
        /// ChooseTutorialEliteMessage are different elements; renaming either changes the XML.
        /// </summary>
        public int cardId;
    }

    [System.Serializable]
    public class ConvertToEliteReply: GenericServer.ReplyMessage {

    }

    [System.Serializable]
    public class ChooseTutorialEliteMessage: GenericServer.ToServerMessage {
        public ChooseTutorialEliteMessage () {
        }

        public ChooseTutorialEliteMessage (int sessionIdP): base(sessionIdP) {
        }

        public int cardID;
    }

    [System.Serializable]
    public class ChooseTutorialEliteReply: GenericServer.ReplyMessage {
        public bool success;
    }

    [System.Serializable]
    public class FinishedAIMatchMessage: GenericServer.ToServerMessage {
        public FinishedAIMatchMessage () {
        }

        public FinishedAIMatchMessage (int sessionIdP): base(sessionIdP) {
        }

        /// <summary>
        /// WinnerInfo is sent as a nested element built from its own public fields.
        /// </summary>
        public WinnerInfo winner;
    }

    [System.Serializable]
    public class FinishedAIMatchReply: GenericServer.ReplyMessage {
        //empty reply
    }

    [System.Serializable]
    public class GetAccountCreatedMessage: GenericServer.ToServerMessage {
        public GetAccountCreatedMessage () {
        }

        public GetAccountCreatedMessage (int sessionIdP): base(sessionIdP) {
        }
    }

    [System.Serializable]
    public class GetAccountCreatedReply: GenericServer.ReplyMessage {
        public int accountCreated;
    }

    [System.Serializable]
    public class CreateFriendGameMessage : GenericServer.ToServerMessage {
        /// <summary>
        /// The full FriendMatchData goes in the request, and CreateFriendGameReply carries a
        /// FriendMatchData back in its own data field.
        /// </summary>
        public FriendMatchData data;
        public CreateFriendGameMessage () {
        }

        public CreateFriendGameMessage (int sessionIdP): base (sessionIdP) {
        }
    }

    [System.Serializable]
    public class CreateFriendGameReply : GenericServer.ReplyMessage {
        public FriendMatchData data;
    }

    [System.Serializable]
    public class JoinFriendGameMessage : GenericServer.ToServerMessage {
        /// <summary>
        /// Joining refers to the match by the int gameCode plus a deck id.
        /// </summary>
        public int gameCode;
        public int deckID;

        public JoinFriendGameMessage () {
        }

        public JoinFriendGameMessage (int sessionIdP): base (sessionIdP) {
        }
    }

    [System.Serializable]
    public class JoinFriendGameReply : GenericServer.ReplyMessage {

    }

    [System.Serializable]
    public class CancelFriendGameMessage : GenericServer.ToServerMessage {
        /// <summary>
        /// Cancelling names both the friend and the gameCode.
        /// </summary>
        public int friendId;
        public int gameCode;

        public CancelFriendGameMessage () {
        }

        public CancelFriendGameMessage (int sessionIdP): base (sessionIdP) {
        }
    }

    [System.Serializable]
    public class CancelFriendGameReply : GenericServer.ReplyMessage {

    }
}
