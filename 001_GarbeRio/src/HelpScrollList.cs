/*
 * Builds the help menu list of tutorial entries and runs the paged how-to-play popup. Each entry's
 * button carries its index plus one, which doubles as a tutorial progress value. That value marks
 * finished entries with a symbol and, when pressed, starts that tutorial through the state
 * machine. Some entries are greyed and disabled depending on offline play and tutorial or shop
 * progress. The popup pages through howToPlayTopics with one tutorial image active per page;
 * curIndex is the page shown (-1 while closed) and oldIndex decides when the page controls change.
 */
using GarbeRio.GameEngine;
using UnityEngine;

public class HelpScrollList : MonoBehaviour
{
	public GameObject[] tutorialImages;

	public UIScrollList scrollList;
	public GameObject listItemPrefabNormal;
	public GameObject listItemPrefabLight;

	public GameObject popupItems;
	public UIButton prevButton;
	public UIButton nextButton;
	public SpriteText pageNumber;

	/// <summary>
	/// Translation keys for entry subtitles; only the first seven get entries, and the last is the
	/// alternate subtitle of entry 7.
	/// </summary>
	public static readonly int[] tutorialTopics = new int[] {
		1593, 1594, 1595, 1596, 1597, 1598, 1802, 1442
	};

	/// <summary>
	/// Translation keys for the popup page titles, one page per key, so the popup has 15 pages.
	/// </summary>
	public static readonly int[] howToPlayTopics = new int[] {
		955,
		960,
		967,
		974,
		980,
		986,
		991,
		995,
		1001,
		1006,
		1010,
		1016,
		1021,
		1027,
		1037
	};

	SimplePopup popup;

	int curIndex = -1;
	/// <summary>
	/// The page shown at the previous UpdatePopupItems call, used to decide when to show or
	/// re-enable controls.
	/// </summary>
	int oldIndex = -1;

	void Start()
	{
		InitList();
		UpdatePopupItems();
		// Deactivates the parent of the first tutorial image while no popup is open.
		tutorialImages[0].transform.parent.gameObject.SetActiveRecursively(false);
	}

	public void InitList()
	{
		int index = 0;
		bool lightButtonPrefab = false;

		// Runs Length - 1 times, so seven entries are built for indices 0 to 6, alternating normal
		// and light prefabs.
		for (int i = 0; i < tutorialTopics.Length - 1; i++)
		{
			// Start by adding a non-light grey button
			if (!lightButtonPrefab)
			{
				AddItemToList(ref index, lightButtonPrefab);
				lightButtonPrefab = true;
			}
			// followed by a light grey button
			else if (lightButtonPrefab)
			{
				AddItemToList(ref index, lightButtonPrefab);
				lightButtonPrefab = false;
			}
		}
	}

	/// <summary>
	/// index is passed by ref and advanced by one at the end, so consecutive calls fill consecutive
	/// topics.
	/// </summary>
	public void AddItemToList(ref int index, bool lightButtonPrefab)
	{
		GameObject obj = null;
		if (!lightButtonPrefab)
		{
			obj = (GameObject)Instantiate(listItemPrefabNormal, new Vector3(0, 0, -0.1f), Quaternion.identity);
		}
		else
		{
			obj = (GameObject)Instantiate(listItemPrefabLight, new Vector3(0, 0, -0.1f), Quaternion.identity);
		}

		// Get the label sprite text from the instantiated button and set its text to the current value in the topics array.
		HelpListItem item = obj.GetComponent<HelpListItem>();

		// Set the item title to the appropiate text				
		int i = index + 1;
		// Entries are numbered from 1; index 0 gets the title text followed by " 1".
		item.SetItemTitle(Translations.GetString(1586) + " " + i);
		item.SetItemSubTitle(Translations.GetString(tutorialTopics[index]));

		UIButton currentButton = obj.GetComponentInChildren<UIButton>();
		// Stored as index + 1 to match the tutorial progress value used below and in
		// ListButtonPressed.
		currentButton.data = index + 1;
		currentButton.AddValueChangedDelegate(ListButtonPressed);

		// Check if player did beat single player matches
		if (SinglePlayerGame.offlineGame && index > 2 && index < 6)
		{
			// In an offline game, entries 4 to 6 (indices 3 to 5) are greyed and their press
			// handler is removed, so pressing them does nothing.
			obj.gameObject.BroadcastMessage("SetColor", new Color(0.3f, 0.3f, 0.3f, 1f));
			currentButton.RemoveValueChangedDelegate(ListButtonPressed);
		}

		// Check if player skipped Shop tutorials
		if (index == 3)
		{
			// Entry 4 is also disabled once a default deck was chosen or the shop starter tutorial
			// is done.
			if (MainSupport.defaultDeckChosen || TutorialManager.Instance.IsTutorialDone(TutorialManager.TutorialProgress.SHOP_STARTER))
			{
				obj.gameObject.BroadcastMessage("SetColor", new Color(0.3f, 0.3f, 0.3f, 1f));
				currentButton.RemoveValueChangedDelegate(ListButtonPressed);
			}
		}

		if (index == 5)
		{
			// Entry 6 is likewise disabled once a booster was chosen or the shop booster tutorial
			// is done.
			if (MainSupport.boosterChosen || TutorialManager.Instance.IsTutorialDone(TutorialManager.TutorialProgress.SHOP_BOOSTER))
			{
				obj.gameObject.BroadcastMessage("SetColor", new Color(0.3f, 0.3f, 0.3f, 1f));
				currentButton.RemoveValueChangedDelegate(ListButtonPressed);
			}
		}

		// Check if player did beat multiplayer tutorial and collection tutorial
		if (index == 6)
		{
			// Entry 7 is always disabled; finishing the collection tutorial only changes its
			// subtitle to the eighth topic.
			obj.gameObject.BroadcastMessage("SetColor", new Color(0.3f, 0.3f, 0.3f, 1f));
			currentButton.RemoveValueChangedDelegate(ListButtonPressed);

			if (TutorialManager.Instance.IsTutorialDone(TutorialManager.TutorialProgress.MY_COLLECTION))
			{
				item.SetItemSubTitle(Translations.GetString(tutorialTopics[index + 1]));
			}
		}

		// The same index + 1 value, cast to a progress value, decides whether the completed symbol
		// shows.
		if (TutorialManager.Instance.IsTutorialDone((TutorialManager.TutorialProgress)i))
		{
			item.SetSymbol(true);
		}
		else
		{
			item.SetSymbol(false);
		}

		scrollList.AddItem(obj);
		index = index + 1;
	}

	private void ListButtonPressed(IUIObject uiObject)
	{
		// Pending popup discard additional inputs
		if (popup != null)
		{
			// Only one popup at a time; popupResponse clears this field when the popup closes.
			return;
		}

		UIButton uiButton = uiObject as UIButton;

		AudioManager.Instance.PlaySfx(SFX.ButtonPressed);

		// How to play
		if (uiButton.transform.parent.FindChild("LabelTitle").GetComponentInChildren<SpriteText>().Text == Translations.GetString(1600))
		{
			// Starting at page 0 makes UpdatePopupItems show the controls and disable the previous
			// button.
			curIndex = 0;
			OpenHelpPopup(Translations.GetString(howToPlayTopics[0]), string.Empty);
			UpdatePopupItems();
		}
		else
		{
			// Tutorial
			TutorialManager.startedFromMenu = true;
			// The button data, index + 1, selects the tutorial to run.
			TutorialManager.Instance.CurrentTutorial = (TutorialManager.TutorialProgress)uiButton.data;
			StateMachine.Trigger(SM_EVENTS.TutorialScreen);
		}
	}

	private void OpenHelpPopup(string title, string text)
	{
		tutorialImages[0].SetActiveRecursively(true);
		popup = SimplePopup._PopupLarge();
		popup.Message.maxWidth = 22f;
		popup.Initialize(popupResponse, title, text, true, new Vector3(0, 0, -5f), false, false, true, true);
		popup.Message.SetLineSpacing(0.8f);
	}

	private void popupResponse(bool response)
	{
		// Resetting curIndex to -1 before UpdatePopupItems hides the page controls.
		tutorialImages[curIndex].SetActiveRecursively(false);
		curIndex = -1;
		popup = null;
		UpdatePopupItems();
		// Frees assets left unused after the popup's images are hidden.
		Resources.UnloadUnusedAssets();
	}

	private void nextTutorialPressed()
	{
		// Requires tutorialImages to have an entry for every page index reached.
		tutorialImages[curIndex].SetActiveRecursively(false);
		curIndex++;
		UpdateTutorialPopup();
	}

	private void prevTutorialPressed()
	{
		tutorialImages[curIndex].SetActiveRecursively(false);
		curIndex--;
		UpdateTutorialPopup();
	}

	private void UpdateTutorialPopup()
	{
		// Each page shows only its title and its image, so the message text is cleared.
		popup.Message.Text = string.Empty;
		popup.Title.Text = Translations.GetString(howToPlayTopics[curIndex]);
		tutorialImages[curIndex].SetActiveRecursively(true);
		UpdatePopupItems();
	}

	private void UpdatePopupItems()
	{
		// Controls are hidden on close and shown only when opening from closed, not on every page
		// change.
		if (curIndex == -1)
		{
			popupItems.SetActiveRecursively(false);
		}
		else if (oldIndex == -1)
		{
			popupItems.SetActiveRecursively(true);
		}

		if (curIndex == 0)
		{
			// At either end one button is disabled. Stepping off an end (oldIndex 0 or 14)
			// re-enables both, so going from page 0 to 1 re-enables previous.
			prevButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
		else if (curIndex == howToPlayTopics.Length - 1)
		{
			nextButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
		else if (oldIndex == 0 || oldIndex == howToPlayTopics.Length - 1)
		{
			prevButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			nextButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}

		// Shows "4/15" for curIndex 3, and "0/15" while closed.
		pageNumber.Text = (curIndex + 1) + "/" + howToPlayTopics.Length;

		oldIndex = curIndex;
	}

	/// <summary>
	/// Returns the built-in text of a how-to-play popup.
	/// </summary>
	/// <param name="index">Index of popup</param>
	/// <returns>Text of popup</returns>
	public static string GetTutorialText(int index)
	{
		// Built-in English text for indexes 0 to 10; any other index returns null.
		switch (index)
		{
			case 0:
				return "Conquer your opponent's stronghold\n"
				+ "or\n"
				+ "gain 60 domination points";
			case 1:
				return "Decks consist of at least 30 cards and no more than 3 copies of any single card.\n\n"
				+ "Each deck is built around a hero, which decides the cabals that you can use.";
			case 2:
				return "All heroes have a special ability that can be activated once per game.\n\n"
				+ "Heroes also reduce the cost of cards from their own cabal.";
			case 3:
				return "To play a card, you have to pay resources equal to its base cost plus loyalty cost.\n\n"
				+ "Loyalty costs are reduced for each unit you already control of the same cabal.";
			case 4:
				return "Tiles are conquered with units. In addition to generating domination points, special locations either generate resources or allow the deployment of units.";
			case 5:
				return "Each turn you get resources, domination points and a card.\n\n"
				+ "You can play cards, move units and use abilities in any order.";
			case 6:
				return "Moving, attacking and some special abilities exhaust the unit, making it unavailable until your next turn. Units are played on your stronghold or on a conquered deployment location.";
			case 7:
				return "Units have a power rating that indicates both how much damage they deal and can survive. A red number indicates damage and a green number indicates Stamina, which is additional damage resistance.";
			case 8:
				return "Units in combat attack each other simultaneously, unless Fast Attack or Slow Attack abilities are involved. Toughness ability blocks off one point of damage each time the unit is hit.";
			case 9:
				return "Activating hero and unit abilities usually has a resource cost to play. They may also exhaust the unit.";
			case 10:
				return "Action cards are played once and then discarded. They may have effects on units, players or the game board.";
			default: return null;
		}
	}
}
