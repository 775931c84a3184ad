using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using GarbeRio.Extraordinaries.Server;
using GarbeRio.GameEngine;
using GenericServer;
using UnityEngine;
using Xunit;
using static TestSupport;

public class DeckTests : IDisposable {

	const string Email = "deck@example.org";
	GameServer server = GameServer.Start(0);
	string dataFolder = Path.Combine(Path.GetTempPath(), "GarbeRioDeckTests-" + Guid.NewGuid().ToString("N"));

	// The session ends with the test: the tests after it start logged out.
	public void Dispose() {
		ConnectionManager.ResetSession();
		server.Stop();
		if (Directory.Exists(dataFolder)) Directory.Delete(dataFolder, true);
	}

	// ---- the program started and logged in, then on to the deck manager ----

	void Boot() {
		SetStatic(typeof(FriendsOverlay), "_instance", null);
		MessageCreator.autoReloginCount = 0;
		DeckEditor.Release();
		TestSupport.Boot(server.URL, dataFolder);
	}

	void LogIn() {
		server.Reply(MessageSerializer.serialize(new RegisterMessage { email = Email, password = MessageCreator.HashString("pw") }));
		server.CollectionOf(Email).DefaultDeckChosen = true;
		StateMachine.ChangeState(STATES.LoginScreen);
		Host.RunFrames(2);
		Player.Type("AccountName", Email);
		Player.Type("Password", "pw");
		Assert.True(Player.Press("LoginButton"));
		// The main menu starts the friends overlay once the player's information is in.
		Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<FriendsListHelper>() != null));
	}

	// The account's server deck in that slot, made as the server makes decks (its starter deck).
	void ServerDeck(int heroId) {
		server.CollectionOf(Email).DefaultDeckChosen = false;
		var login = (LoginReply)server.Reply(MessageSerializer.serialize(new LoginMessage { email = Email, password = MessageCreator.HashString("pw") }));
		var reply = (ChooseDefaultDeckReply)server.Reply(MessageSerializer.serialize(new ChooseDefaultDeckMessage(login.newSessionId) { heroId = heroId }));
		Assert.Null(reply.error);
	}

	// Main menu -> deck manager, the server's pool and decks loaded.
	void OpenDeckManager() {
		Assert.True(Player.Press("buttonMainMenuDeckManager"));
		Assert.True(RunUntil(() => Application.loadedLevelName == "DeckManagement" && CardStorage.Instance.GetCardPool().Count > 0));
		// The login filled the pool already: the deck manager's own request is answered too.
		Host.RunFrames(2);
		Assert.True(RunUntil(() => ConnectionManager.isEmptyBuffer()));
	}

	// ---- what the screen shows ----

	static List<GameObject> Items(EditorScrollList list) {
		return (List<GameObject>)typeof(EditorScrollList).GetField("_cardItems", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(list);
	}

	static GameObject PoolItem(int cardClass) {
		return Items(DeckEditor.Instance.cardPoolEdit).First(i => CardManager.NormalVersionOf(i.GetComponent<IfCard>().Card.CardClass) == cardClass);
	}

	static string RingCount(GameObject poolItem) {
		return poolItem.transform.FindChild("DeckEditorCardRing(Clone)").GetChild(0).GetComponent<DeckEditorCardCount>().countText.Text;
	}

	static Dictionary<int, int> DeckCounts() {
		return DeckEditor.Instance.deckEdit.CardCounts.ToDictionary(c => c.cardClass, c => c.count);
	}

	// The screen point over a world point, for the main camera.
	static Vector3 Screen(Vector3 world) {
		Camera cam = Camera.main;
		float aspect = (float)cam.pixelWidth / cam.pixelHeight;
		Vector3 c = cam.transform.position;
		return new Vector3(((world.x - c.x) / (cam.orthographicSize * aspect) + 1f) / 2f * cam.pixelWidth,
			((world.y - c.y) / cam.orthographicSize + 1f) / 2f * cam.pixelHeight, 0f);
	}

	// A finger drags the card item to the point over that world height.
	static bool DragTo(GameObject item, float worldY) {
		Vector3 from = item.transform.position;
		Vector3 to = new Vector3(from.x, worldY, from.z);
		return item.GetComponent<UIButton>().Drag(Screen(from), Screen(Vector3.Lerp(from, to, 0.5f)), Screen(to));
	}

	// Pages the pool right until the card's item shows.
	static GameObject ShowPoolItem(int cardClass) {
		for (int i = 0; i < 20 && !PoolItem(cardClass).activeInHierarchy; i++)
			Assert.True(Player.Press("buttonDeckManagerCardpoolScrollRight"));
		return PoolItem(cardClass);
	}

	static void Tap(GameObject item) {
		Assert.True(item.GetComponent<UIButton>().Tap());
	}

	DeckData ServerDeckIn(int slot) {
		DeckData deck;
		server.CollectionOf(Email).Decks.TryGetValue(slot, out deck);
		return deck;
	}

	static int Count(DeckData deck, int cardClass) {
		return deck.cards.Where(c => c.cardClass == cardClass).Sum(c => c.count);
	}

	// ---- jobs ----

	[Fact]
	public void CreateANewDeckFromThePoolByTapAndDragAndSaveIt() {
		Boot();
		LogIn();
		OpenDeckManager();
		Assert.Empty(Host.Exceptions);

		Assert.True(Player.Press("buttonDeckManagerCreateDeck"));
		Assert.Equal(DeckEditor.SUB_STATE.CREATE_NEW, DeckEditor.Instance.SubState);
		Tap(GameObject.Find("Symbol2"));
		Assert.Equal(DeckEditor.SUB_STATE.EDITING, DeckEditor.Instance.SubState);

		// A new deck first takes a hero: the pool offers only heroes.
		Assert.All(Items(DeckEditor.Instance.cardPoolEdit), i => Assert.True(i.GetComponent<IfCard>().Card is Hero));
		Tap(PoolItem(62));
		Assert.Equal(62, DeckEditor.Instance.deckEdit.Deck.heroId);
		Assert.DoesNotContain(Items(DeckEditor.Instance.cardPoolEdit), i => i.GetComponent<IfCard>().Card is Hero);

		// Card 11: four in the pool (two starter decks hold two each).
		Assert.Equal("4", RingCount(PoolItem(11)));
		Tap(ShowPoolItem(11));
		Assert.True(DragTo(PoolItem(11), 58));
		Assert.Equal(2, DeckCounts()[11]);
		Assert.Equal("2", RingCount(PoolItem(11)));
		Assert.StartsWith("3/30+", DeckEditor.Instance.deckEdit.labelDeckCardCount.Text);

		// Leaving asks first; the answer saves.
		Assert.True(Player.Press("buttonDeckManagerExitMenu"));
		Assert.True(DeckEditor.Instance.ExitMenuActive);
		Assert.True(Player.Press("buttonDeckManagerExitAndSave"));
		Assert.True(RunUntil(() => ServerDeckIn(2) != null));
		Assert.True(RunUntil(() => DeckEditor.Instance.SubState == DeckEditor.SUB_STATE.MAIN));
		DeckData saved = ServerDeckIn(2);
		Assert.Equal(62, saved.heroId);
		Assert.Equal(2, Count(saved, 11));
		Assert.True(saved.deckId > 0);
		Assert.Equal(1, UnityEngine.Object.FindObjectOfType<DeckScrollList>().scrollList.Count);
		// The slot is taken now.
		Assert.False(GameObject.Find("Symbol2").GetComponent<UIButton>().controlIsEnabled);
		Assert.Empty(Host.Exceptions);
	}

	// The deck list's row of that slot opens the deck in the editor.
	static void EditDeckInList(int slot) {
		UIButton row = UnityEngine.Object.FindObjectsOfType<DeckListItem>().Select(i => i.GetComponentInChildren<UIButton>()).First(b => (int)b.data == slot);
		Tap(row.gameObject);
		Assert.Equal(DeckEditor.SUB_STATE.EDITING, DeckEditor.Instance.SubState);
	}

	static List<Card> Shown(EditorScrollList list) {
		return Items(list).Where(i => i.activeInHierarchy).Select(i => i.GetComponent<IfCard>().Card).ToList();
	}

	[Fact]
	public void EditADeckRemoveAndMoveCardsPageFilterAndSave() {
		Boot();
		LogIn();
		ServerDeck(62);
		OpenDeckManager();
		EditDeckInList(0);
		EditorDeckEdit deck = DeckEditor.Instance.deckEdit;
		EditorCardPoolEdit pool = DeckEditor.Instance.cardPoolEdit;

		// Hero and 30 cards, sorted (hero first), eight a page.
		List<Card> all = Items(deck).Select(i => i.GetComponent<IfCard>().Card).ToList();
		Assert.Equal(31, all.Count);
		Assert.Equal(62, all[0].CardClass);
		List<Card> sorted = new List<Card>(all);
		sorted.Sort(DeckEditor.CardSorter);
		Assert.Equal(sorted, all);
		Assert.Equal(8, Shown(deck).Count);

		Assert.True(Player.Press("buttonDeckManagerDeckScrollRight"));
		Assert.Equal(1, deck.GetCurrentPage());
		Assert.Equal(all.Skip(8).Take(8), Shown(deck));

		// Remove by tap (the first tap selects, the second moves the card to the pool).
		GameObject item = Items(deck)[9];
		int removed = item.GetComponent<IfCard>().Card.CardClass;
		int inDeck = DeckCounts()[removed];
		Tap(item);
		Tap(item);
		Assert.Equal(inDeck - 1, DeckCounts().ContainsKey(removed) ? DeckCounts()[removed] : 0);
		Assert.Equal(30, Items(deck).Count);
		Host.RunFrames(1);

		// Move by drag down onto the pool.
		item = Items(deck).First(i => i.activeInHierarchy);
		int moved = item.GetComponent<IfCard>().Card.CardClass;
		int poolCount = pool.GetCardCount(moved);
		Assert.True(DragTo(item, 42));
		Assert.Equal(29, Items(deck).Count);
		Assert.Equal(poolCount + 1, pool.GetCardCount(moved));

		// The pool showed the page the card went back to; it pages too.
		int page = pool.GetCurrentPage();
		Assert.True(page > 0);
		Assert.True(Player.Press("buttonDeckManagerCardpoolScrollLeft"));
		Assert.Equal(page - 1, pool.GetCurrentPage());

		// Filters: the hero's faction and its pair, then the next faction (with its pair and the
		// neutrals), then spells only.
		var factions = new[] { GameConstants.Faction.ALCHEMISTS, GameConstants.Faction.UBERMEN, GameConstants.Faction.NEUTRAL };
		Assert.All(Items(pool), i => Assert.Contains(i.GetComponent<IfCard>().Card.Faction, factions));
		Assert.True(Player.Press("buttonDeckManagerChangeFactionFilter"));
		factions = new[] { GameConstants.Faction.UBERMEN, GameConstants.Faction.MYSTICS, GameConstants.Faction.NEUTRAL };
		Assert.NotEmpty(Items(pool));
		Assert.All(Items(pool), i => Assert.Contains(i.GetComponent<IfCard>().Card.Faction, factions));
		Assert.True(Player.Press("buttonDeckManagerChangeCardTypeFilter"));
		Assert.NotEmpty(Items(pool));
		Assert.All(Items(pool), i => Assert.True(i.GetComponent<IfCard>().Card is Spell));

		// Leaving asks first; saving sends the deck.
		Assert.True(Player.Press("buttonDeckManagerExitMenu"));
		Assert.True(DeckEditor.Instance.ExitMenuActive);
		Assert.Equal(DeckEditor.SUB_STATE.EDITING, DeckEditor.Instance.SubState);
		Assert.True(Player.Press("buttonDeckManagerExitAndSave"));
		Assert.True(RunUntil(() => DeckEditor.Instance.SubState == DeckEditor.SUB_STATE.MAIN));
		DeckData saved = ServerDeckIn(0);
		Assert.Equal(28, saved.cards.Sum(c => c.count));
		Assert.Equal(inDeck - 1 - (moved == removed ? 1 : 0), Count(saved, removed));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void DeleteADeck() {
		Boot();
		LogIn();
		ServerDeck(13);
		OpenDeckManager();
		Assert.Single(UnityEngine.Object.FindObjectsOfType<DeckListItem>());
		EditDeckInList(0);

		Assert.True(Player.Press("buttonDeckManagerDelete"));
		Assert.Equal(DeckEditor.SUB_STATE.DELETE, DeckEditor.Instance.SubState);
		Assert.True(Player.Press("buttonDeckManagerTrashMenu"));
		Assert.True(DeckEditor.Instance.TrashMenuActive);
		Assert.True(Player.Press("buttonDeckManagerDeleteDeck"));
		Assert.True(RunUntil(() => DeckEditor.Instance.SubState == DeckEditor.SUB_STATE.MAIN));

		Assert.Null(ServerDeckIn(0));
		Assert.Null(CardStorage.Instance.GetDeck(0));
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<DeckListItem>());
		Assert.True(GameObject.Find("Symbol0").GetComponent<UIButton>().controlIsEnabled);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ThePoolGivesNoCardItHoldsNoCopyOfAndNoFourthCopy() {
		Boot();
		LogIn();
		OpenDeckManager();
		Assert.True(Player.Press("buttonDeckManagerCreateDeck"));
		Tap(GameObject.Find("Symbol1"));
		Tap(PoolItem(62));

		// Card 33: two copies in the pool. Once both are in the deck, neither a tap nor a drag adds it.
		Tap(ShowPoolItem(33));
		Tap(PoolItem(33));
		Assert.Equal("0", RingCount(PoolItem(33)));
		Tap(PoolItem(33));
		Assert.True(DragTo(PoolItem(33), 58));
		Assert.Equal(2, DeckCounts()[33]);

		// Card 11: four copies, but a deck holds three at most.
		for (int i = 0; i < 4; i++)
			Tap(ShowPoolItem(11));
		Assert.True(DragTo(PoolItem(11), 58));
		Assert.Equal(3, DeckCounts()[11]);
		Assert.Equal("1", RingCount(PoolItem(11)));
		Assert.Empty(Host.Exceptions);
	}

	// A match handler whose match start only records that it began.
	class MatchHandler : DeckSelectHandler {
		public Action Started;
		public MatchHandler(Action<string> error, Action<string> status) : base(() => { }, status, () => { }, error) { }
		protected override void Start() { Started(); }
	}

	[Fact]
	public void ADeckChangedOfflineIsUploadedBeforeTheMatch() {
		Boot();
		LogIn();
		ServerDeck(62);
		OpenDeckManager();

		// Five cards more, saved on this device only (the server's copy is older), then the
		// program starts again.
		DeckData deck = CardStorage.Instance.GetOrCreateDeck(0);
		deck.cards.Add(new CardCountData(7, 2));
		deck.cards.Add(new CardCountData(9, 1));
		deck.cards.Add(new CardCountData(12, 2));
		CardStorage.Instance.SaveDeckLocally(deck);
		server.CollectionOf(Email).Decks[0].lastEdited = DateTime.Now.AddHours(-1);
		Boot();
		LogIn();
		OpenDeckManager();
		Assert.Equal(30, ServerDeckIn(0).cards.Sum(c => c.count));
		Assert.True(CardStorage.Instance.IsDeckModified(0));

		string error = null;
		int serverCardsAtStart = -1;
		var handler = new MatchHandler(e => error = e, s => { });
		handler.Started = () => serverCardsAtStart = ServerDeckIn(0).cards.Sum(c => c.count);
		handler.SelectDeck(0);
		Assert.True(RunUntil(() => serverCardsAtStart != -1 || error != null));
		Assert.Null(error);
		Assert.Equal(35, serverCardsAtStart);
		Assert.False(CardStorage.Instance.IsDeckModified(0));
		Assert.Empty(Host.Exceptions);
	}
}
