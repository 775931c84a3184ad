/*
 * Lets a new account pick one of four faction starter decks. Start builds one mini-card button per
 * faction at the child anchors FactionButtonPos1 to 4. Selecting a faction updates the name and
 * description text and moves a spinning highlight behind that card. Choosing sends the selected
 * hero id to the server while a loader is shown. On success the returned deck is saved, card
 * storage is initialized with it and the card pool, and the state machine moves on two seconds
 * later.
 */
using System.Collections.Generic;
using GarbeRio.Extraordinaries.Server;
using GarbeRio.GameEngine;
using UnityEngine;
using Card = GarbeRio.GameEngine.Card;

public class DefaultDeckSelection : MonoBehaviour
{
	public SpriteText factionName;
	public SpriteText factionDescription;

	public PackedSprite buttonEffectPrefab;

	private List<FactionData> factions = new List<FactionData>();

	public LoaderIcon loaderPrefab;
	private LoaderIcon loader;

	private Transform buttonEffect;

	private int selectedDeckIndex;

	private UIButton chooseDeckButton;

	private void Start()
	{
		Transform chooseDeckButtonTransform = transform.FindChild("ChooseDeckButton");
		chooseDeckButton = chooseDeckButtonTransform.GetComponent<UIButton>();
		chooseDeckButton.SetValueChangedDelegate(ChooseDeckButtonPressed);

		// List order matches the anchor numbering, so the faction at index 0 goes to
		// FactionButtonPos1.
		factions.Add(new FactionData(13, Translations.GetString(1223), Translations.GetString(1508), GameConstants.Faction.MYSTICS));
		factions.Add(new FactionData(62, Translations.GetString(1224), Translations.GetString(1509), GameConstants.Faction.COVENANT));
		factions.Add(new FactionData(47, Translations.GetString(1225), Translations.GetString(1511), GameConstants.Faction.ALCHEMISTS));
		factions.Add(new FactionData(65, Translations.GetString(1226), Translations.GetString(1510), GameConstants.Faction.UBERMEN));

		for (int i = 0, end = factions.Count; i < end; i++)
		{
			FactionData factiondData = factions[i];

			Card card = CardManager.GetCopyOfCard(factiondData.HeroId);
			GameObject miniCard = CardToPrefab.GetMiniCardInstanceForMenus(card, true, true);
			miniCard.transform.parent = transform;

			Vector3 miniCardPosition = transform.FindChild("FactionButtonPos" + (i+1)).position;
			miniCard.transform.position = miniCardPosition;

			// The highlight sits one unit further along z than the card.
			factiondData.Position = new Vector3(miniCardPosition.x, miniCardPosition.y, miniCardPosition.z + 1);

			UIButton button = miniCard.GetComponent<UIButton>();
			// The index is read back in ButtonPressed.
			button.data = i;
			button.SetValueChangedDelegate(ButtonPressed);
		}

		// This also creates the highlight, which Update rotates every frame and so must exist
		// before the first Update.
		SelectFaction(0);
	}

	private void Update()
	{
		// Turns at 200 degrees per second; after 0.5 seconds the effect has turned 100 degrees.
		buttonEffect.Rotate(Vector3.back * (Time.deltaTime * 200.0f));
	}

	public void SelectFaction(int index)
	{
		selectedDeckIndex = index;
		FactionData currentFaction = factions[index];

		factionName.Text = currentFaction.Name;
		factionDescription.Text = currentFaction.Description;

		ActivateButtonEffect(index);
	}

	public void ActivateButtonEffect(int index)
	{
		// Created once, then only moved.
		if (buttonEffect == null)
		{
			PackedSprite buttonEffectInstance = (PackedSprite)GameObject.Instantiate(buttonEffectPrefab);
			buttonEffect = buttonEffectInstance.transform;
		}

		buttonEffect.position = factions[index].Position;
	}

	private void ButtonPressed(IUIObject iuiObject)
	{
		UIButton button = (UIButton)iuiObject;
		int index = (int)button.data;

		SelectFaction(index);
	}

	private void ChooseDeckButtonPressed(IUIObject iuiObject)
	{
		int heroId = factions[selectedDeckIndex].HeroId;

		MessageCreator._ChooseDefaultDeck(DefaultDeckDelegate, heroId);

		// Placed at z -10 and kept in a field so the reply callback can update and remove it.
		loader = (LoaderIcon)Instantiate(loaderPrefab, new Vector3(0.0f, 0.0f, -10.0f), Quaternion.identity);
		loader.SetFeedbackText(Translations.GetString(1050));
	}

	public void DefaultDeckDelegate(string error, DeckData deck, List<CardCountData> cardPool)
	{
		if (error != null)
		{
			Debug.Log(error);
			// On failure the loader shows a message and is destroyed 2 seconds later.
			loader.SetFeedbackText(Translations.GetString(1305));
			RemoveLoader();
			return;
		}

		EventReporter.ReportEvent("NEW_ACCOUNT_CHOSE_DECK", false, false, "Deck Name", CardManager.GetCopyOfCard(deck.heroId).Name);

		SaveManager.SaveDeck(deck);

		List<DeckData> decks = new List<DeckData>();
		decks.Add(deck);

		// The chosen deck becomes the only deck in storage.
		CardStorage.Instance.InitializeCards(cardPool, decks);

		ProceedToMainMenu();
	}

	private void RemoveLoader()
	{
		StartCoroutine(DelayRemoveLoader());
	}

	private System.Collections.IEnumerator DelayRemoveLoader()
	{
		// Captures the loader so a newer one created during the wait isn't cleared.
		LoaderIcon oldLoader = loader;
		yield return new WaitForSeconds(2.0f);
		Destroy(oldLoader.gameObject);
		if (loader == oldLoader)
		{
			loader = null;
		}
	}

	private void ProceedToMainMenu()
	{
		StartCoroutine(DelayStateChange());
	}

	private System.Collections.IEnumerator DelayStateChange()
	{
		yield return new WaitForSeconds(2.0f);
		StateMachine.Trigger(SM_EVENTS.Default);
	}
}

/// <summary>
/// Holds one faction's hero id, texts, highlight position and faction value;
/// DefaultDeckSelection.Start fills in Position.
/// </summary>
public class FactionData
{
	private int heroId;
	private string name;
	private string description;
	private Vector3 position;
	private GameConstants.Faction faction;

	public FactionData()
	{

	}

	public FactionData(int heroId, string name, string description, GameConstants.Faction faction)
	{
		this.heroId = heroId;
		this.name = name;
		this.description = description;
		this.faction = faction;
	}

	public int HeroId { get { return heroId; } set { heroId = value; } }
	public string Name { get { return name; } set { name = value; } }
	public string Description { get { return description; } set { description = value; } }
	public Vector3 Position { get { return position; } set { position = value; } }
	public GameConstants.Faction Faction { get { return faction; } set { faction = value; } }
}
