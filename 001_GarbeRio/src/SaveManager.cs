/*
 * Stores player settings, login data, decks, the card pool and progress flags in Unity's
 * PlayerPrefs through static methods; beyond a few option fields and the logged-out flag there is
 * no state of its own. Login values, deck and card-pool data and the last used account go through
 * EncryptString and DecryptString, which call Cryptography only while useCryption is set. Deck and
 * card-pool keys join a fixed prefix to the decrypted last used account, and the result is then
 * encrypted itself. SaveLastUsedAccount therefore decides which account's decks and pool every
 * later call reads or writes. Decks and card lists are flattened to comma-separated integers and
 * parsed back by the matching String methods.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GarbeRio.Extraordinaries.Server;

public static class SaveManager
{		
	/* PlayerPrefs keys */
	private static string keyLoginInfoCrypted		= "Login";
	private static string keyLoginAccountName		= "LoginAccountName";
	private static string keyLoginPassword			= "LoginPassword";
	private static string keyLoginRememberMe		= "LoginRememberMe";
	private static string keyChosenDeck				= "ChosenDeck";
	private static string keyMusicOn				= "MusicOn";
	private static string keySoundFxOn				= "SoundFxOn";
	private static string keySPexperience			= "SPexperience";
	private static string keyDeckSaveSlot			= "DeckSaveSlot";
	private static string keyCardPoolCards			= "CardPoolCards";
	private static string keyLastUsedAccount		= "LastUsedAccount";
	private static string keyPixelPerfect			= "PixelPerfect";
	private static string keyShowTips				= "ShowTips";
	private static string keyRecordMatches			= "RecordMatches";
	private static string keySamsungPurchases		= "SamsungPurchases";
	private static string keyLanguage				= "Language";
	private static string keyGamesloadAskCode		= "GamesloadAskCode";
	private static string keyLastReadMessages		= "LastReadMessages";
	private static string keyPasswordSet			= "PasswordSet";
	private static string keyEmailReminder			= "EmailReminder";
	private static string keyRegisterReminder		= "RegisterReminder";
	private static string keyUseAdvancedAI			= "UseAdvancedAI";
	private static string keyUnlockedOnlinePlay 	= "UnlockedOnlinePlay";
	private static string keyVisitedKickstarter		= "VisitedKickstarter";
	private static string keyTutorialsDone			= "TutorialsDone";

	/* Option values */
	private static bool useCryption					= true;
	/// <summary>
	/// GetLanguage replaces defaultLanguage with the device's system language only when this is
	/// true; otherwise the default stays English.
	/// </summary>
	private static bool DETECT_LANGUAGE_AUTOMATICALLY = false;
	private static SystemLanguage defaultLanguage	= SystemLanguage.English;
	
	private static bool loggedOut;
	/// <summary>
	/// Each assignment fires LoggedOutEvent for true or LoggedInEvent for false, even when the
	/// value does not change. Handlers run before the field is updated, so reading LoggedOut inside
	/// a handler still gives the previous value.
	/// </summary>
	public static bool LoggedOut {
		get {
			return loggedOut; 
		}
		set {
			if (value == true) {
				if(LoggedOutEvent != null)
					LoggedOutEvent();
			}
			else {
				if(LoggedInEvent != null)
					LoggedInEvent();
			}
			loggedOut = value;
		}
	}

	public static event Action LoggedInEvent;
	public static event Action LoggedOutEvent;
		
	/// <summary>
	/// Encrypts both credentials and sets the crypted flag so the getters decrypt them. It also
	/// turns remember-me on, then one Save writes everything to disk.
	/// </summary>
	public static void SetLoginInformation(string accountName, string password)
	{
		string cryptedAccount = EncryptString(accountName);
		string cryptedPassword = EncryptString(password);
		
		PlayerPrefs.SetInt(keyLoginInfoCrypted, 1);
		PlayerPrefs.SetString(keyLoginAccountName, cryptedAccount);
		PlayerPrefs.SetString(keyLoginPassword, cryptedPassword);
		SetLoginRememberMe(true);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Works like SetLoginInformation but leaves any stored password untouched; because the crypted
	/// flag covers both keys, GetLoginPassword will also decrypt that old password.
	/// </summary>
	public static void SetUserName(string accountName)
	{
		string cryptedAccount = EncryptString(accountName);
		
		PlayerPrefs.SetInt(keyLoginInfoCrypted, 1);
		PlayerPrefs.SetString(keyLoginAccountName, cryptedAccount);
		SetLoginRememberMe(true);
		PlayerPrefs.Save();
	}
	
	public static void SetPasswordSet(bool isSet) {
		PlayerPrefs.SetInt(keyPasswordSet, isSet ? 1 : 0);
		PlayerPrefs.Save();
	}
	/// <summary>
	/// A missing key counts as set (default 1); the email and register reminder getters below
	/// likewise default to true.
	/// </summary>
	public static bool GetPasswordSet() {
		return (PlayerPrefs.GetInt(keyPasswordSet, 1) == 1);
	}

	public static void SetEmailReminder(bool value) {
		PlayerPrefs.SetInt(keyEmailReminder, value ? 1 : 0);
		PlayerPrefs.Save();
	}
	public static bool GetEmailReminder() {
		return (PlayerPrefs.GetInt(keyEmailReminder, 1) == 1);
	}

	public static void SetRegisterReminder(bool value) {
		PlayerPrefs.SetInt(keyRegisterReminder, value ? 1 : 0);
		PlayerPrefs.Save();
	}
	
	public static bool GetRegisterReminder() {
		return (PlayerPrefs.GetInt(keyRegisterReminder, 1) == 1);
	}
	
	// NOTE: If called like this, won't delete the login
	public static void SetLoginRememberMe(bool remember)
	{
		int remRememberMe = 0;
		
		if(remember)
			remRememberMe = 1;
		
		PlayerPrefs.SetInt(keyLoginRememberMe, remRememberMe);
		PlayerPrefs.Save();	
	}
	
	/// <summary>
	/// Returns false both when the key is missing and when it holds any value other than 1.
	/// </summary>
	public static bool GetLoginRememberMe()
	{
		if(!PlayerPrefs.HasKey(keyLoginRememberMe)) {
			return false;
		}
		
		int loginRemeberMe = PlayerPrefs.GetInt(keyLoginRememberMe);
	
		if(loginRemeberMe == 1)
			return true;
		
		return false;
	}
	
	/// <summary>
	/// A missing flag or a value below 1 means the stored account and password are returned exactly
	/// as written, without DecryptString.
	/// </summary>
	private static bool IsLoginInfoCrypted()
	{
		if(!PlayerPrefs.HasKey(keyLoginInfoCrypted))
			return false;
		
		int crypted = PlayerPrefs.GetInt(keyLoginInfoCrypted);
		
		if(crypted < 1)
			return false;
		
		return true;
	}
		
	/// <summary>
	/// Returns null, not an empty string, when no account name was ever stored; GetLoginPassword
	/// follows the same rule.
	/// </summary>
	public static string GetLoginAccountName()
	{
		if(!PlayerPrefs.HasKey(keyLoginAccountName))
			return null;
		
		string result = PlayerPrefs.GetString(keyLoginAccountName);
		
		if(IsLoginInfoCrypted())
			result = DecryptString(result);

		return result;
	}
	
	public static string GetLoginPassword()
	{
		if(!PlayerPrefs.HasKey(keyLoginPassword))
			return null;
		
		string result = PlayerPrefs.GetString(keyLoginPassword);
		
		if(IsLoginInfoCrypted())
			result = DecryptString(result);
		
		return result;
	}
	
	/// <summary>
	/// In debug builds the DebugOptions value decides. Otherwise CleanLoginInfo writes remember-me
	/// as 0 rather than deleting it, so the key still exists after a logout and the install does
	/// not count as fresh again.
	/// </summary>
	public static bool IsFreshInstall()
	{		
		if (DebugOptions.Debug) {
			return DebugOptions.FreshInstall;
		}
		
		// If RememberMe wasn't stored, this is a fresh install, unless its tutorial is over
		return (!PlayerPrefs.HasKey(keyLoginRememberMe)) && !TutorialsDone.Contains((int)GarbeRio.GameEngine.TutorialManager.TutorialProgress.DONE);
	}
	
	/// <summary>
	/// Deletes the crypted flag and both credentials, then stores remember-me as 0 so that key
	/// still exists afterwards.
	/// </summary>
	public static void CleanLoginInfo()
	{
		PlayerPrefs.DeleteKey(keyLoginInfoCrypted);
		PlayerPrefs.DeleteKey(keyLoginAccountName);
		PlayerPrefs.DeleteKey(keyLoginPassword);
		SetLoginRememberMe(false);
		PlayerPrefs.Save();		
	}
	
	/// <summary>
	/// This setter and several below write without PlayerPrefs.Save, so the value reaches disk only
	/// on a later Save or when Unity flushes preferences on quit.
	/// </summary>
	public static void SetCameraPixelPerfect(bool pp) {
		PlayerPrefs.SetInt(keyPixelPerfect, Convert.ToInt32(pp));
	}
	public static bool GetCameraPixelPerfect() {
		return Convert.ToBoolean(PlayerPrefs.GetInt(keyPixelPerfect, 0));
	}
	
	public static SystemLanguage GetLanguage() {
		if(DETECT_LANGUAGE_AUTOMATICALLY) {
			defaultLanguage = Application.systemLanguage;
		}
		// A stored language always wins; the default applies only when nothing was saved. The enum
		// is stored as its integer value.
		return (SystemLanguage) PlayerPrefs.GetInt(keyLanguage, (int) defaultLanguage);
	}
	public static void SetLanguage(SystemLanguage language) {
		PlayerPrefs.SetInt(keyLanguage, (int) language);
	}
	public static bool GetShowTips() {
		return Convert.ToBoolean(PlayerPrefs.GetInt(keyShowTips, 1));
	}
	public static void SetShowTips(bool showTips) {
		PlayerPrefs.SetInt(keyShowTips, Convert.ToInt32(showTips));
	}

	public static void SetUseAdvancedAI(bool use) {
		PlayerPrefs.SetInt(keyUseAdvancedAI, use ? 1 : 0);
		PlayerPrefs.Save();
	}
	
	public static bool GetUseAdvancedAI() {
		return (PlayerPrefs.GetInt(keyUseAdvancedAI, 0) == 1);
	}
	
	/// <summary>
	/// This getter also writes. If recording is unsupported, it forces the stored flag to false
	/// (only when the flag is missing or 1) and returns false. If recording is supported and no
	/// value exists, it stores and returns true.
	/// </summary>
	public static bool GetRecordMatches() {
		if(!EveryplaySupport.Instance.RecordingSupported) {
			if(!PlayerPrefs.HasKey(keyRecordMatches) || PlayerPrefs.GetInt(keyRecordMatches, 1) == 1) {
				SetRecordMatches(false);
			}
			return false;
		}
		
		if(!PlayerPrefs.HasKey(keyRecordMatches)) {
			SetRecordMatches(true);
			return true;
		}
		return Convert.ToBoolean(PlayerPrefs.GetInt(keyRecordMatches, 1));
	}
	public static void SetRecordMatches(bool recordMatches) {
		PlayerPrefs.SetInt(keyRecordMatches, Convert.ToInt32(recordMatches));
	}
	
	/// <summary>
	/// Uses a literal key rather than one of the key fields above; a missing value reads as true.
	/// </summary>
	public static bool UseOnlineAI {
		get {
			return Convert.ToBoolean(PlayerPrefs.GetInt("OnlineAI", 1));
		}
		set {
			PlayerPrefs.SetInt("OnlineAI", Convert.ToInt32(value));
		}
	}
		
	/* DATA Structure */
	public static void SetChosenDeck(int saveslot)
	{
		// The slot number is stored as given; GetLastChosenDeck reports -1 when nothing has been
		// stored.
		PlayerPrefs.SetInt(keyChosenDeck, saveslot);
	}
	
	public static int GetLastChosenDeck()
	{
		if(!PlayerPrefs.HasKey(keyChosenDeck))
			return -1;
				
		int chosenDeck = PlayerPrefs.GetInt(keyChosenDeck);
		
		return chosenDeck;
	}
	
	public static void SetAudioPreferences(bool musicOn, bool soundFxOn)
	{
		int newMusicOn = 0;
		int newSoundFxOn = 0;
		
		if(musicOn) 
			newMusicOn = 1;
		
		if(soundFxOn)
			newSoundFxOn = 1;
		
		PlayerPrefs.SetInt(keyMusicOn, newMusicOn);
		PlayerPrefs.SetInt(keySoundFxOn, newSoundFxOn);
	}
	
	/// <summary>
	/// Both outputs start true, so a missing key means on; any stored non-zero value also counts as
	/// on.
	/// </summary>
	public static void GetAudioPreferences(out bool musicOn, out bool soundFxOn)
	{
		musicOn = true;
		soundFxOn = true;
		
		if(PlayerPrefs.HasKey(keyMusicOn)) 
			musicOn = PlayerPrefs.GetInt(keyMusicOn) == 0 ? false : true;
		
		if(PlayerPrefs.HasKey(keySoundFxOn))
			soundFxOn = PlayerPrefs.GetInt(keySoundFxOn) == 0 ? false : true;		
	}
	
	public static void SetSPexperience(int experience)
	{
		PlayerPrefs.SetInt(keySPexperience, experience);
	}
	
	public static int GetSPexperience()
	{
		if(PlayerPrefs.HasKey(keySPexperience)) 
			return PlayerPrefs.GetInt(keySPexperience);
		else
			return 0;
	}
	
	/// <summary>
	/// Writes each ticket as paymentId, a colon and the Base64 of verifyUrl, and joins tickets with
	/// commas, e.g. "p1:&lt;b64&gt;,p2:&lt;b64&gt;". Base64 keeps any colons and commas in the URL
	/// out of the separators, but the payment id is written as it is.
	/// </summary>
	public static void SetUnfinishedSamsungPurchases(List<IABSamsungManager.SamsungPurchaseTicket> tickets)
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		
		for(int i=0; i<tickets.Count; i++) {
			var ticket = tickets[i];
			sb.Append(ticket.paymentId);
			sb.Append(":");
			sb.Append(Cryptography.EncodeBase64(ticket.verifyUrl));
			if(i < tickets.Count - 1 )
				sb.Append(",");
		}
		
		PlayerPrefs.SetString(keySamsungPurchases, sb.ToString());
	}
	
	public static List<IABSamsungManager.SamsungPurchaseTicket> GetUnfinishedSamsungPurchases()
	{
		List<IABSamsungManager.SamsungPurchaseTicket> tickets = new List<IABSamsungManager.SamsungPurchaseTicket>();
		
		string rawTickets = PlayerPrefs.GetString(keySamsungPurchases, string.Empty);
		// A missing or empty value splits into one empty piece with no colon, which the length
		// check skips, so an empty list is returned.
		foreach(string rawTicket in rawTickets.Split(',')) {
			string[] rawParts = rawTicket.Split(':');
			// Entries that do not split into exactly two parts, such as an id containing a colon,
			// are dropped instead of raising an error.
			if(rawParts.Length != 2)
				continue;
			
			IABSamsungManager.SamsungPurchaseTicket ticket = new IABSamsungManager.SamsungPurchaseTicket();
			ticket.paymentId = rawParts[0];
			ticket.verifyUrl = Cryptography.DecodeBase64(rawParts[1]);
			tickets.Add(ticket);
		}
		
		return tickets;
	}
	
	/// <summary>
	/// Removes only the single-player experience value; decks, the card pool and other settings
	/// stay.
	/// </summary>
	public static void ClearSinglePlayerSave()
	{
		if(PlayerPrefs.HasKey(keySPexperience)) {
			PlayerPrefs.DeleteKey(keySPexperience);
		}			
	}
	
	public static void SaveDecks(List<DeckData> decks)
	{
		foreach(DeckData deck in decks)
			SaveDeck(deck);
	}
	
	/// <summary>
	/// The slot key must be built exactly as in DeleteDeck and LoadDeck. Lookups rely on
	/// EncryptString turning the same plaintext key into the same stored key on every call.
	/// </summary>
	public static void SaveDeck(DeckData deck)
	{			
		string lastUsedAccount = GetLastUsedAccount();
		string deckData = DeckDataToString(deck);
		string cryptedDeckData = EncryptString(deckData);	
		// Example: slot 3 with last used account "bob" gives "DeckSaveSlot3bob" before encryption.
		// With no account saved, GetLastUsedAccount yields an empty string and the key is just
		// "DeckSaveSlot3".
		string prefsKey = keyDeckSaveSlot + deck.saveSlot + lastUsedAccount;
		string cryptedAccountPrefsKey = EncryptString(prefsKey);
		
		// Delete old deck, if there 
		DeleteDeck(deck.saveSlot);
		
		// DeleteDeck has already saved once; this second Save writes the new entry to disk.
		PlayerPrefs.SetString(cryptedAccountPrefsKey, cryptedDeckData);
		
		PlayerPrefs.Save();
	}
	
	public static void DeleteDeck(int saveSlot)
	{
		string lastUsedAccount = GetLastUsedAccount();
		string prefsKey = keyDeckSaveSlot + saveSlot + lastUsedAccount;
		string cryptedAccountPrefsKey = EncryptString(prefsKey);
		
		PlayerPrefs.DeleteKey(cryptedAccountPrefsKey);
		
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Checks only slots 0 through 17 for the current account, so a deck saved in any other slot is
	/// never returned. The result is null, not an empty list, when no slot holds a deck.
	/// </summary>
	public static List<DeckData> LoadAllDecks()
	{
		List<DeckData> deckList = null;
		
		for(int i=0; i<18; i++) {
			DeckData deck = LoadDeck(i);
			if(deck != null) {
				if(deckList == null) {
					deckList = new List<DeckData>();
				}
				deckList.Add(deck);
			}
		}	
		
		return deckList;
	}
	
	public static DeckData LoadDeck(int saveSlot)
	{			
		string lastUsedAccount = GetLastUsedAccount();
		string prefsKey = keyDeckSaveSlot + saveSlot + lastUsedAccount;
		string cryptedAccountPrefsKey = EncryptString(prefsKey);
		
		// A missing slot yields null; a present entry is decrypted and parsed, and the Convert
		// calls in StringToDeckData throw if the text is malformed.
		if(!PlayerPrefs.HasKey(cryptedAccountPrefsKey))
			return null;
		
		string cryptedDeckData = PlayerPrefs.GetString(cryptedAccountPrefsKey);
		string deckData = DecryptString(cryptedDeckData);
		DeckData deck = StringToDeckData(deckData);
			
		return deck;
	}
	
	/// <summary>
	/// Replaces the account's whole pool with one encrypted string of class,count pairs.
	/// </summary>
	public static void SaveCardPool(List<CardCountData> cardPool) 
	{
		string lastUsedAccount = GetLastUsedAccount();
		string prefsKey = keyCardPoolCards + lastUsedAccount;
		string cryptedAccountPrefsKey = EncryptString(prefsKey);
		
		string cardData = CardListToString(cardPool);
		string cryptedCardData = EncryptString(cardData);
		
		PlayerPrefs.SetString(cryptedAccountPrefsKey, cryptedCardData);
		
		PlayerPrefs.Save();
	}
		
	public static List<CardCountData> LoadCardPool() {
		string lastUsedAccount = GetLastUsedAccount();
		string prefsKey = keyCardPoolCards + lastUsedAccount;
		string cryptedAccountPrefsKey = EncryptString(prefsKey);

		// Returns null when the account has no stored pool, so callers can tell that apart from an
		// empty list.
		if(!PlayerPrefs.HasKey(cryptedAccountPrefsKey))
			return null;
		
		string cryptedCardPool = PlayerPrefs.GetString(cryptedAccountPrefsKey);
		string cardPool = DecryptString(cryptedCardPool);
		List<CardCountData> cardList = StringToCardList(cardPool);
		return cardList;
	}
	
	/// <summary>
	/// Stores the name encrypted; changing it switches which deck and card-pool keys all later
	/// calls use.
	/// </summary>
	public static void SaveLastUsedAccount(string accountName) {
		string crypted = EncryptString(accountName);
				
		PlayerPrefs.DeleteKey(keyLastUsedAccount);		
		PlayerPrefs.SetString(keyLastUsedAccount, crypted);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// A missing key gives an empty string through DecryptString's early return, not null.
	/// </summary>
	public static string GetLastUsedAccount() {
		return DecryptString(PlayerPrefs.GetString(keyLastUsedAccount));
	}
	
	// Data structure in String format
	public static string DeckDataToString(DeckData deck) {
		// Layout is deckId, saveSlot, heroId, lastEdited, then the card pairs. For example, deck 7
		// in slot 2 with hero 5 and cards 10×3 and 11×1 gives "7,2,5,<date>,10,3,11,1".
		string str = string.Empty;
		str += deck.deckId + ",";
		str += deck.saveSlot + ",";
		str += deck.heroId + ",";
		// The date is written in the current culture's format and parsed back the same way. Its
		// text must contain no comma, or the later field positions shift.
		str += deck.lastEdited + ",";
		
		// With no cards the string ends in a comma, which StringToDeckData trims before splitting.
		str += CardListToString(deck.cards);
		
		return str;
	}
	
	public static DeckData StringToDeckData(string text) {
		DeckData deck = new DeckData();
		
		string[] dataString = text.TrimEnd(',').Split(',');
		
		deck.deckId = Convert.ToInt32(dataString[0]);
		deck.saveSlot = Convert.ToInt32(dataString[1]);		
		deck.heroId = Convert.ToInt32(dataString[2]);
		deck.lastEdited = Convert.ToDateTime(dataString[3]);
		// Card pairs start at index 4, directly after the four header fields.
		deck.cards = StringToCardList(dataString, 4);
		
		return deck;
	}
	
	public static string CardListToString(List<CardCountData> cards) {
		string str = string.Empty;
		
		foreach(var cardData in cards) {
			str += cardData.cardClass + "," + cardData.count + ",";
		}
		
		// Remove trailing comma (an empty list has none)
		str = str.TrimEnd(',');
		
		return str;
	}
	
	public static List<CardCountData> StringToCardList(string text) {
		string[] charDataList = text.Split(',');
		List<CardCountData> cardList = StringToCardList(charDataList, 0);
		return cardList;
	}
	
	/// <summary>
	/// Reads alternating class and count values from startIndex and adds a card only once its count
	/// has been read. For example, ["10","3","11"] yields one card (10,3) and drops the unpaired
	/// class. A non-numeric entry makes Convert.ToInt32 throw.
	/// </summary>
	public static List<CardCountData> StringToCardList(string[] text, int startIndex) {
		List<CardCountData> cardList = new List<CardCountData>();
		bool incClassCountPair = true;
		CardCountData cardData = null;
		
		for(int i = startIndex, maxCount = text.Length; i < maxCount; i++) { 
			if(incClassCountPair) {
				cardData = new CardCountData();
				cardData.cardClass = Convert.ToInt32(text[i]);
				incClassCountPair = false;
			}
			else {
				cardData.count = Convert.ToInt32(text[i]);
				cardList.Add(cardData);
				incClassCountPair = true;
			}
		}
		
		return cardList;
	}
	
	/// <summary>
	/// While useCryption is on, every call goes through Cryptography.Encrypt, including the calls
	/// that build PlayerPrefs keys.
	/// </summary>
	private static string EncryptString(string text)
	{
		string result = text;
		
		if(useCryption)
			result = Cryptography.Encrypt(text);
		
		return result;
	}
	
	private static string DecryptString(string text)
	{
		// Null or empty input returns an empty string without calling Cryptography; this is how a
		// missing key read through GetString becomes "".
		if(string.IsNullOrEmpty(text))
			return string.Empty;
			
		string result = text;
		
		if(useCryption)
			result = Cryptography.Decrypt(text);
		
		return result;
	}
	
	/// <summary>
	/// Returns the stored text unparsed, so callers must parse it; the default is DateTime.MinValue
	/// formatted in the current culture.
	/// </summary>
	public static string LoadLastReadMessages()
	{
		// MinValue means ALL messages
		string lastRead = PlayerPrefs.GetString(keyLastReadMessages, Convert.ToString(DateTime.MinValue));
		
		return lastRead;
	}
	
	public static void SaveLastReadMessagesTime(DateTime time)
	{
		PlayerPrefs.SetString(keyLastReadMessages, Convert.ToString(time));
	}

	internal static void SetAskGamesloadCode(bool p)
	{
		PlayerPrefs.SetInt(keyGamesloadAskCode, Convert.ToInt32(p));
	}

	public static bool GetAskGamesloadCode()
	{
		return Convert.ToBoolean(PlayerPrefs.GetInt(keyGamesloadAskCode, 1));
	}
	
	/// <summary>
	/// The ppa string itself is the PlayerPrefs key, so it must not collide with the named keys
	/// above; an unset key reads as not fired.
	/// </summary>
	public static bool IsPPAFired(string ppa) {
		return Convert.ToBoolean(PlayerPrefs.GetInt(ppa, 0));
	}
	
	public static void SetPPAFired(string ppa) {
		PlayerPrefs.SetInt(ppa, 1);
	}
	
	/// <summary>
	/// A missing key reads as 0, which means locked.
	/// </summary>
	public static bool UnlockedOnlinePlay {
		get {
			return Convert.ToBoolean(PlayerPrefs.GetInt(keyUnlockedOnlinePlay));
		}
		set {
			PlayerPrefs.SetInt(keyUnlockedOnlinePlay, value ? 1 : 0);
		}
	}
	
	/// <summary>
	/// The tutorials completed on this device, as their TutorialProgress numbers.
	/// </summary>
	public static List<int> TutorialsDone {
		// Builds a new list on each read, so adding to the returned list changes nothing stored;
		// assign the list back through the setter. Empty entries are skipped, so a missing key
		// gives an empty list, but a non-numeric entry makes int.Parse throw.
		get {
			List<int> done = new List<int>();
			foreach (string id in PlayerPrefs.GetString(keyTutorialsDone, "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) {
				done.Add(int.Parse(id));
			}
			return done;
		}
		set {
			// Joins the numbers with commas, e.g. [1, 3] becomes "1,3", and saves at once.
			PlayerPrefs.SetString(keyTutorialsDone, string.Join(",", value.ConvertAll(id => id.ToString()).ToArray()));
			PlayerPrefs.Save();
		}
	}
	
	/// <summary>
	/// A missing key reads as false, and this setter does not call Save.
	/// </summary>
	public static bool VisitedKickstarter {
		get {
			return Convert.ToBoolean(PlayerPrefs.GetInt(keyVisitedKickstarter));
		}
		set {
			PlayerPrefs.SetInt(keyVisitedKickstarter, value ? 1 : 0);
		}
	}
}
