/*
 * Drives the deck-building screen as a Unity singleton. Awake caches scene objects found by tag or
 * child name, and Start asks the server for the player's decks and card pool; the reply fills
 * CardStorage and reloads the deck list. changeSubState moves between deck selection, new-deck
 * creation and editing by placing the main camera at a different height for each state and
 * re-centring the background, borders and header under it. Edit mode reads or creates the deck
 * held in the DeckManagement state object and sets up the deck and card-pool views for its hero's
 * faction. Saving or deleting uploads through CardStorage and shows a loader, and the screen
 * returns to deck selection two seconds after the server answers.
 */
using System;
using UnityEngine;
using GarbeRio.GameEngine;
using GarbeRio.Extraordinaries.Server;
using System.Collections.Generic;

public class DeckEditor : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared by Release. The static ChangeSubState and CardSorter both reach the
    /// editor through it, so both need a live editor.
    /// </summary>
    public static DeckEditor Instance { get; private set; }
    private CardStorage cardStorage;
    private LoaderIcon loader;

    public UIStateToggleBtn toggleFaction;
    public UIStateToggleBtn toggleCardType;
    public EditorDeckEdit deckEdit;
    public EditorCardPoolEdit cardPoolEdit;
    public ZoomedCardView zoomedCardView;
    private NewDeckCreator deckCreator;
    private SpriteText titleText;
    private SpriteText smallTitleText;

    /// <summary>
    /// changeSubState does entry work only for MAIN, CREATE_NEW and EDITING. DELETE, SORT and STATS
    /// are just recorded in SubState.
    /// </summary>
    public enum SUB_STATE
    {
        MAIN,
        CREATE_NEW,
        EDITING,
        DELETE,
        SORT,
        STATS
    }

    /// <summary>
    /// Starts at -1 until SymbolForNewDeckSelected sets it. enterEditMode passes it to
    /// GetOrCreateDeck, and DeleteDeck uploads under it.
    /// </summary>
    private int selectedSymbol = -1;

    /// <summary>
    /// True while the matching confirm menu is shown. ExitMenu reads both flags to decide what the
    /// back button does.
    /// </summary>
    private bool exitMenuActive;
    private bool trashMenuActive;
    GameObject exitMenu;
    /// <summary>
    /// Default positions and depths are captured in Awake so the Hide methods can put menus and
    /// buttons back after the Show methods move them.
    /// </summary>
    Vector3 exitMenuDefaultPosition;
    GameObject trashMenu;
    Vector3 trashMenuDefaultPosition;
    public GameObject loyaltyIconRight;
    public GameObject loyaltyIconLeft;

    GameObject menuBackground;
    GameObject ipadBorders;
    GameObject menuHeader;
    Vector3 headerPos;
    BgButton darkBgButton;
    GameObject popupBg;
    MenuBackgroundAnimation menuBackgroundAnimation;
    Transform buttonBackTransform;
    Transform buttonTrashTransform;
    float buttonBackDefaultZ;
    float buttonTrashDefaultZ;

    GameObject menuBackgroundAnimationGO;
    Vector3 backgroundDefaultPosition;

    public static void Release()
    {
        Instance = null;
    }

    //Mutators and Accessors
    public int SelectedSymbol { get { return selectedSymbol; } set { selectedSymbol = value; } }
    public bool ExitMenuActive { get { return exitMenuActive; } }
    public bool TrashMenuActive { get { return trashMenuActive; } }


    /// <summary>
    /// Every lookup here is dereferenced at once, so each tagged object and named child must exist
    /// in the scene.
    /// </summary>
    void Awake()
    {
        Instance = this;
        cardStorage = CardStorage.Instance;
        titleText = GameObject.FindGameObjectWithTag("LabelTitle").GetComponent<SpriteText>();
        smallTitleText = GameObject.FindGameObjectWithTag("LabelSubtitle").GetComponent<SpriteText>();
        menuBackground = GameObject.FindGameObjectWithTag("MenuBackground");
        backgroundDefaultPosition = menuBackground.transform.position;
        menuBackgroundAnimationGO = GameObject.FindGameObjectWithTag("MenuBackgroundAnimation");
        ipadBorders = GameObject.FindGameObjectWithTag("IpadBorders").gameObject;
        menuHeader = GameObject.FindGameObjectWithTag("MenuHeader");
        headerPos = menuHeader.transform.position;
        menuBackgroundAnimation = menuBackgroundAnimationGO.transform.GetComponentInChildren<MenuBackgroundAnimation>();
        exitMenu = transform.FindChild("MenuExit").gameObject;
        exitMenuDefaultPosition = exitMenu.transform.position;
        trashMenu = transform.FindChild("MenuTrash").gameObject;
        trashMenuDefaultPosition = trashMenu.transform.position;

        // The dark background button and the popup backdrop stay off until a confirm menu opens.
        GameObject obj = transform.FindChild("DarkBackgroundButton").gameObject;
        darkBgButton = obj.GetComponent<BgButton>();
        darkBgButton.Disable();
        popupBg = transform.FindChild("PopupBg").gameObject;
        popupBg.SetActiveRecursively(false);

        // Found by type and initialized here. ReloadDeckList looks the creator up again by tag.
        deckCreator = FindObjectOfType(typeof(NewDeckCreator)) as NewDeckCreator;
        deckCreator.Initialize();

        buttonBackTransform = transform.FindChild("DeckEditorBackButton");
        buttonBackDefaultZ = buttonBackTransform.position.z;
        buttonTrashTransform = transform.FindChild("DeckEditorTrashButton");
        buttonTrashDefaultZ = buttonTrashTransform.position.z;

        // These calls use the button transforms and default positions cached above, so they must
        // run last.
        HideExitMenu();
        HideTrashMenu();
    }

    void Start()
    {
        // SubState is assigned directly rather than through changeSubState, so ExitEditMode does
        // not run at start. The server request is asynchronous, and the lists stay as they are
        // until DecksAndCardPoolReceived runs.
        SubState = SUB_STATE.MAIN;
        enterDeckSelect();
        MessageCreator._GetDecksAndCardPool(DecksAndCardPoolReceived);
    }

    /// <summary>
    /// The server's pool and decks replace the stored ones, and the lists show them.
    /// </summary>
    private void DecksAndCardPoolReceived(string error, List<CardCountData> cardPool, List<DeckData> decks)
    {
        // On error nothing is stored and only a log line is written, so CardStorage and the lists
        // keep their earlier contents.
        if (error != null)
        {
            Debug.Log("GetDecksAndCardPool failed: " + error);
            return;
        }
        cardStorage.InitializeCards(cardPool, decks);
        ReloadDeckList();
    }

    private void enterEditMode()
    {
        // The camera sits at y 50 for editing, 0 for deck selection and -50 for creation.
        // setBgElements reads the camera position, so the camera must move before it is called.
        Camera.mainCamera.transform.position = new Vector3(0, 50, -50);
        setBgElements(Translations.GetString(1057), Translations.GetString(1));
        zoomedCardView.InitPositions();

        CardStorage cardStore = CardStorage.Instance;
        // A deck already being edited is reused. Otherwise one is fetched or created for the
        // selected symbol and stored back, so re-entering edit mode keeps the same deck until
        // ExitEditMode clears it.
        DeckData deck = StateMachine.CurrentStateObject<DeckManagement>().deckBeingEdited;
        if (deck == null)
        {
            deck = cardStore.GetOrCreateDeck(this.selectedSymbol);
            StateMachine.CurrentStateObject<DeckManagement>().deckBeingEdited = deck;
        }

        bool heroLess = false;
        GameConstants.Faction faction = GameConstants.Faction.ALCHEMISTS;
        CardStorage.CardType cardType = CardStorage.CardType.Creature;
        // A negative heroId means the deck has no hero: the pool lists heroes and the faction
        // stays at ALCHEMISTS. Otherwise the faction comes from the hero card and the pool starts
        // on creatures.
        if (deck.heroId < 0) // hero less deck
        {
            heroLess = true;
            cardType = CardStorage.CardType.Hero;
            HideFilterButtons();
        }
        else
        {
            Card heroCard = cardStore.GetCard(deck.heroId);
            faction = heroCard.Faction;
            ShowFilterButtons();
        }

        deckEdit.Initialize(deck);
        cardPoolEdit.Initialize(heroLess, faction, cardType, cardStore.GetCardPool(), deck.cards);
        this.SetFactionIcons(faction);
        
    }

    /// <summary>
    /// Subtracts one from the enum value, and two more when the result is above 5. Example: value 4
    /// gives frame 3; value 8 gives 7, then 5.
    /// </summary>
    int GetFactionAnimationFrame(GameConstants.Faction faction)
    {
        int v = (int)faction - 1;
        if (v > 5)
        {
            v = v - 2;
        }

        return v;
    }

    private void enterDeckSelect()
    {
        Camera.mainCamera.transform.position = new Vector3(0, 0, -50);
        setBgElements(Translations.GetString(1057), Translations.GetString(1077));
    }

    void enterNewDeckCreation()
    {
        Camera.mainCamera.transform.position = new Vector3(0, -50, -50);
        setBgElements(Translations.GetString(1079), Translations.GetString(1080));
        newDeck = true;
    }

    /// <summary>
    /// Background, animation and borders take the camera's x and y and keep their own z. The header
    /// keeps its Awake x and z and is shifted by the camera's y; the editing camera at y 50 puts it
    /// 50 above its start. Readjust and UpdateRotationPoint run after the moves so they see the new
    /// positions.
    /// </summary>
    private void setBgElements(string titleString, string smallTitleString)
    {
        Vector3 backgroundPos = this.menuBackground.transform.position;
        Vector3 backgroundAnimationPos = this.menuBackgroundAnimationGO.transform.position;
        Vector3 cameraPos = Camera.mainCamera.transform.position;
        Vector3 ipadBorders = this.ipadBorders.transform.position;
        this.menuBackground.transform.position = new Vector3(cameraPos.x, cameraPos.y, backgroundPos.z);
        this.menuBackgroundAnimationGO.transform.position = new Vector3(cameraPos.x, cameraPos.y, backgroundAnimationPos.z);
        this.ipadBorders.transform.position = new Vector3(cameraPos.x, cameraPos.y, ipadBorders.z);
        this.menuHeader.transform.position = new Vector3(headerPos.x, headerPos.y + cameraPos.y, headerPos.z);
        this.titleText.Text = titleString;
        this.smallTitleText.Text = smallTitleString;
        Camera.mainCamera.GetComponent<iPadCameraAdjust>().Readjust();

        menuBackgroundAnimation.UpdateRotationPoint();
    }

    public SUB_STATE SubState { get; private set; }

    public static void ChangeSubState(SUB_STATE newSubState)
    {
        DeckEditor.Instance.changeSubState(newSubState);
    }

    /// <summary>
    /// MAIN always runs ExitEditMode first, clearing the views and the DeckManagement editing data,
    /// even when coming from creation or deck selection. SubState is set after the entry work, and
    /// the friends overlay is adjusted for every state.
    /// </summary>
    private void changeSubState(SUB_STATE newSubState)
    {
        switch (newSubState)
        {
            case SUB_STATE.MAIN:
                ExitEditMode();
                enterDeckSelect();
                break;
            case SUB_STATE.CREATE_NEW:
                enterNewDeckCreation();
                break;
            case SUB_STATE.EDITING:
                enterEditMode();
                break;
            case SUB_STATE.DELETE:
                break;
            case SUB_STATE.SORT:
                break;
            case SUB_STATE.STATS:
                break;
        }
        this.SubState = newSubState;

        FriendsOverlay.Instance.AdjustIconPos(false);
    }

    /// <summary>
    /// Setting deckBeingEdited to null makes the next enterEditMode fetch its deck by symbol. Both
    /// view pages are reset to -1.
    /// </summary>
    private void ExitEditMode()
    {
        this.HideExitMenu();
        this.HideTrashMenu();
        this.cardPoolEdit.Clean();
        this.deckEdit.Clean();
        StateMachine.CurrentStateObject<DeckManagement>().deckBeingEdited = null;
        StateMachine.CurrentStateObject<DeckManagement>().cardPoolViewPage = -1;
        StateMachine.CurrentStateObject<DeckManagement>().deckEditViewPage = -1;
    }

    /// <summary>
    /// After clearing, the pool is re-initialized as for a deck without a hero, with an empty card
    /// list, so it offers heroes again.
    /// </summary>
    public void ClearDeck()
    {
        this.deckEdit.ClearDeck();
        this.cardPoolEdit.Initialize(true, GameConstants.Faction.ALCHEMISTS, CardStorage.CardType.Hero, cardStorage.GetCardPool(),new List<CardCountData>());
        HideTrashMenu();
    }

    /// <summary>
    /// Looks both objects up by tag on each call, then refreshes the scroll list and the
    /// availability of symbols for new decks.
    /// </summary>
    public void ReloadDeckList()
    {
        GameObject go = GameObject.FindGameObjectWithTag("DeckScrollList");
        DeckScrollList scrollList = go.GetComponent<DeckScrollList>();
        scrollList.ReloadDeckList();

        GameObject deckCreator = GameObject.FindGameObjectWithTag("NewDeckCreator");
        NewDeckCreator creator = deckCreator.GetComponent<NewDeckCreator>();
        creator.SetAllSymbolsAvailability();
    }

    bool newDeck;


    /// <summary>
    /// If SaveDeck returns false, the editor stays in edit mode with the exit menu closed. If
    /// UploadDeck starts, DelegateDeckUploaded later returns to MAIN after a delay; if it does not
    /// start, the editor returns to MAIN at once.
    /// </summary>
    public void ExitAndSave()
    {
        this.HideExitMenu();
        bool saved = deckEdit.SaveDeck();
        if (saved)
        {
            if (newDeck)
            {
            }

            if (cardStorage.UploadDeck(new DelegateResult(this.DelegateDeckUploaded), deckEdit.Deck.saveSlot))
            {
                this.SetLoader();
                this.loader.SetFeedbackText(Translations.GetString(1050), false);
            }
            else
            {
                this.changeSubState(SUB_STATE.MAIN);
            }
        }
    }

    /// <summary>
    /// Returns to MAIN at once when deletion fails or the upload does not start. It uploads under
    /// selectedSymbol, while ExitAndSave uses the deck's saveSlot.
    /// </summary>
    public void DeleteDeck()
    {
        HideTrashMenu();
        bool deleted = deckEdit.DeleteDeck();
        if (deleted && cardStorage.UploadDeck(new DelegateResult(this.DelegateDeckUploaded), this.selectedSymbol))
        {
            this.SetLoader();
            this.loader.SetFeedbackText(Translations.GetString(1050), false);
        }
        else
        {
            this.changeSubState(SUB_STATE.MAIN);
        }
    }

    /// <summary>
    /// On first use the loader is built from the prefab, 2 units in front of the camera on z and
    /// shifted by the iPad y adjustment. The reuse path keeps the z offset but not the y
    /// adjustment. DelayRemoveLoader destroys it and nulls the field, so the next call builds a new
    /// one.
    /// </summary>
    private void SetLoader()
    {
        if (this.loader == null)
        {
            double iPadCameraOffsetY = Camera.main.GetComponent<iPadCameraAdjust>().PositionAdjustment();
            GameObject instance = (GameObject)Instantiate(Resources.Load("Support/Loader"));
            instance.transform.position = Camera.mainCamera.transform.position + new Vector3(0.0f, (float)iPadCameraOffsetY, 2.0f);
            this.loader = instance.GetComponent<LoaderIcon>();
            this.loader.Enable();
        }
        else
        {
            this.loader.transform.position = Camera.mainCamera.transform.position + new Vector3(0.0f, 0.0f, 2.0f);
            this.loader.Enable();
        }
    }

    /// <summary>
    /// Dereferences loader, so SetLoader must have run first. Both outcomes show feedback, schedule
    /// loader removal and reload the deck list. A failure also resets symbol availability; a
    /// success fires the MODIFY_DECK quest trigger.
    /// </summary>
    private void DelegateDeckUploaded(string error)
    {
        if (error != null)
        {
            Debug.Log("Upload failed: " + error);
            this.loader.SetFeedbackText(Translations.GetString(1302), false);
            this.deckCreator.SetAllSymbolsAvailability();
        }
        else
        {
            this.loader.SetFeedbackText(Translations.GetString(1303), false);
            QuestManager.Instance.Trigger(QuestManager.Triggers.MODIFY_DECK, new object[0]);
        }
        StartCoroutine(DelayRemoveLoader());
        ReloadDeckList();
    }

    private void DeleteDeckFromServer()
    {
        this.SetLoader();
        this.loader.SetFeedbackText(Translations.GetString(1050), false);
    }

    private void DelegateDeleteDeck(string error)
    {
    }

    /// <summary>
    /// Waits two seconds so the feedback text stays visible, then destroys the loader and returns
    /// to MAIN.
    /// </summary>
    System.Collections.IEnumerator DelayRemoveLoader()
    {
        yield return new WaitForSeconds(2.0F);
        UnityEngine.GameObject.Destroy(this.loader.gameObject);
        this.loader = null;

        this.changeSubState(SUB_STATE.MAIN);
    }

    IfZoomedCard zoomedCard;
    /// <summary>
    /// Does nothing while zoomedCard is set. The view calls ZoomOutFinished back through the
    /// DelegatePopup.
    /// </summary>
    public void ZoomInCard(Card card)
    {
        if (zoomedCard != null)
            return;

        zoomedCardView.BringIn(card,new DelegatePopup(this.ZoomOutFinished));
    }

    /// <summary>
    /// Unused assets are unloaded only when the fade completed.
    /// </summary>
    public void ZoomOutFinished(bool fadeComplete)
    {
        if (fadeComplete)
        {
            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// A back press with the exit confirm open leaves to MAIN without saving. With the trash
    /// confirm open it only closes it. Otherwise it leaves at once if the deck is unchanged, and
    /// asks first if it has changed.
    /// </summary>
    public void ExitMenu()
    {
        if (exitMenuActive)
        {
            changeSubState(SUB_STATE.MAIN);
        }
        else if (trashMenuActive)
        {
            HideTrashMenu();
        }
        else
        {
            if (deckEdit.IsDeckChanged())
            {
                ShowExitMenu();
            }
            else
            {
                changeSubState(SUB_STATE.MAIN);
            }
        }
    }
    public void HideConfirmMenus()
    {
        HideExitMenu();
        HideTrashMenu();
    }

    /// <summary>
    /// The back button moves to z -41, nearer the camera at z -50 than the backdrop at -35. The
    /// backdrop follows the camera plus the iPad offset at 0.95 opacity. The menu is centred at x 0
    /// and keeps its default y and z.
    /// </summary>
    public void ShowExitMenu()
    {
        buttonBackTransform.position = new Vector3(buttonBackTransform.position.x, buttonBackTransform.position.y, -41);
        exitMenuActive = true;
        Vector3 cameraPos = Camera.mainCamera.transform.position;
        double iPadCameraOffsetY = Camera.main.GetComponent<iPadCameraAdjust>().PositionAdjustment();
        menuBackground.transform.position = new Vector3(cameraPos.x, cameraPos.y + (float)iPadCameraOffsetY, -35);
        menuBackground.gameObject.GetComponent<MenuBackground>().SetBackgroundOpacity(0.95f);
        darkBgButton.Enable();
        popupBg.SetActiveRecursively(true);
        exitMenu.SetActiveRecursively(true);
        Vector3 tempPos = exitMenuDefaultPosition;
        tempPos.x = 0f;
        exitMenu.transform.position = tempPos;
    }
    /// <summary>
    /// Restores the button's z, the background's z and full opacity from the Awake values. Both
    /// Hide methods reset the shared backdrop and the dark button, even if the other menu is still
    /// shown.
    /// </summary>
    public void HideExitMenu()
    {
        buttonBackTransform.position = new Vector3(buttonBackTransform.position.x, buttonBackTransform.position.y, buttonBackDefaultZ);
        exitMenuActive = false;

        Vector3 cameraPos = Camera.mainCamera.transform.position;
        menuBackground.transform.position = new Vector3(cameraPos.x, cameraPos.y, backgroundDefaultPosition.z);

        menuBackground.gameObject.GetComponent<MenuBackground>().SetBackgroundOpacity(1f);
        darkBgButton.Disable();
        popupBg.SetActiveRecursively(false);
        exitMenu.SetActiveRecursively(false);
        exitMenu.transform.position = exitMenuDefaultPosition;
    }
    public void TrashMenu()
    {
        if (trashMenuActive)
        {
            HideTrashMenu();
        }
        else
        {
            ShowTrashMenu();
        }
    }
    /// <summary>
    /// Uses the same backdrop, depths and centring as ShowExitMenu.
    /// </summary>
    public void ShowTrashMenu()
    {
        buttonBackTransform.position = new Vector3(buttonBackTransform.position.x, buttonBackTransform.position.y, -41);
        trashMenuActive = true;
        Vector3 cameraPos = Camera.mainCamera.transform.position;
        double iPadCameraOffsetY = Camera.main.GetComponent<iPadCameraAdjust>().PositionAdjustment();
        menuBackground.transform.position = new Vector3(cameraPos.x, cameraPos.y + (float)iPadCameraOffsetY, -35);
        menuBackground.gameObject.GetComponent<MenuBackground>().SetBackgroundOpacity(0.95f);
        darkBgButton.Enable();
        popupBg.SetActiveRecursively(true);
        trashMenu.SetActiveRecursively(true);
        Vector3 tempPos = trashMenuDefaultPosition;
        tempPos.x = 0f;
        trashMenu.transform.position = tempPos;
    }
    public void HideTrashMenu()
    {
        buttonTrashTransform.position = new Vector3(buttonTrashTransform.position.x, buttonTrashTransform.position.y, buttonTrashDefaultZ);
        trashMenuActive = false;

        Vector3 cameraPos = Camera.mainCamera.transform.position;
        menuBackground.transform.position = new Vector3(cameraPos.x, cameraPos.y, backgroundDefaultPosition.z);

        menuBackground.gameObject.GetComponent<MenuBackground>().SetBackgroundOpacity(1f);
        darkBgButton.Disable();
        popupBg.SetActiveRecursively(false);
        trashMenu.SetActiveRecursively(false);
        trashMenu.transform.position = trashMenuDefaultPosition;
    }

    public void ShowFilterButtons()
    {
    }

    public void HideFilterButtons()
    {
    }

    /// <summary>
    /// The symbol is stored before the state change because enterEditMode reads it when no deck is
    /// being edited.
    /// </summary>
    public void SymbolForNewDeckSelected(int symbolIndex)
    {
        this.selectedSymbol = symbolIndex;
        ChangeSubState(SUB_STATE.EDITING);
    }

    /// <summary>
    /// The right icon shows FactionPair of the faction, and the left shows FactionPair of that
    /// result. Each plays "enabled" at the frame from GetFactionAnimationFrame and is paused so it
    /// holds that frame.
    /// </summary>
    public void SetFactionIcons(GameConstants.Faction faction)
    {
        GameConstants.Faction faction1 = cardStorage.FactionPair(faction);
        loyaltyIconLeft.gameObject.GetComponent<PackedSprite>().PlayAnim("enabled", GetFactionAnimationFrame(cardStorage.FactionPair(faction1)));
        loyaltyIconLeft.gameObject.GetComponent<PackedSprite>().PauseAnim();
        loyaltyIconRight.gameObject.GetComponent<PackedSprite>().PlayAnim("enabled", GetFactionAnimationFrame(faction1));
        loyaltyIconRight.gameObject.GetComponent<PackedSprite>().PauseAnim();
    }

    /// <summary>
    /// Folds PRIMAL into ALCHEMISTS, DOMINION into MYSTICS and NETHER into OSIRIS and leaves other
    /// factions unchanged, so CardSorter treats each pair as one group.
    /// </summary>
    static GameConstants.Faction CheckFaction(GameConstants.Faction faction)
    {
        if (faction == GameConstants.Faction.PRIMAL)
        {
            faction = GameConstants.Faction.ALCHEMISTS;
        }
        if (faction == GameConstants.Faction.DOMINION)
        {
            faction = GameConstants.Faction.MYSTICS;
        }
        if (faction == GameConstants.Faction.NETHER)
        {
            faction = GameConstants.Faction.OSIRIS;
        }

        return faction;
    }

    /// <summary>
    /// A Comparison for card lists, where a negative result puts first ahead. The faction group
    /// decides first; then heroes come before others, creatures before non-creatures, then lower
    /// resource cost, lower loyalty cost, name, and elite first.
    /// </summary>
    public static int CardSorter(GarbeRio.GameEngine.Card first, GarbeRio.GameEngine.Card second)
    {

        // Two heroes of different factions go to SpecialHeroOrder. Heroes of the same faction fall
        // through to the later keys.
        if (first is Hero && second is Hero)
        {
            if (first.Faction != second.Faction)
            {
                return SpecialHeroOrder(first, second);
            }
        }
        else
        {
            // For deckless heroes, raw enum order applies. With a hero, the hero's group comes
            // first and neutral cards last. Example: hero ALCHEMISTS, a PRIMAL card against a
            // MYSTICS card; PRIMAL folds to ALCHEMISTS, so -1 puts it first.
            if (CheckFaction(first.Faction) != CheckFaction(second.Faction))
            {
                // Reads the deck in the live editor, so sorting needs Instance and a deck being
                // edited.
                int heroId = DeckEditor.Instance.deckEdit.Deck.heroId;
                if (heroId < 0)
                {
                    return (int)first.Faction - (int)second.Faction;
                }

                GameConstants.Faction heroFac = CardManager.GetReferenceCard(heroId).Faction;
                heroFac = CheckFaction(heroFac);
                if (first.Faction == GameConstants.Faction.NEUTRAL && second.Faction != heroFac)
                {
                    return 1;
                }
                else if (second.Faction == GameConstants.Faction.NEUTRAL)
                {
                    return -1;
                }

                if (CheckFaction(first.Faction) == heroFac)
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            }
        }



        // Reached only when the faction groups tie.
        if (first is Hero && !(second is Hero))
        {
            return -1;
        }

        if (!(first is Hero) && second is Hero)
        {
            return 1;
        }


        // Each term is -1 for a creature side. Example: first a creature and second not gives -1 +
        // -1 = -2, so the creature goes first. Two of the same kind sum to 0.
        int local = 0;
        local += (!(first is Creature)) ? 1 : -1;
        local += (!(second is Creature)) ? -1 : 1;
        if (local != 0)
            return local;

        local = first.ResourceCost - second.ResourceCost;
        if (local != 0)
            return local;

        // Elite adds 1, so an elite card of loyalty cost 2 compares as 3.
        int firstLP = (first.IsElite) ? first.LoyaltyCost + 1 : first.LoyaltyCost;
        int secondLP = (second.IsElite) ? second.LoyaltyCost + 1 : second.LoyaltyCost;
        local = firstLP - secondLP;
        if (local != 0)
            return local;

        // string.CompareTo uses the current culture.
        local = first.Name.CompareTo(second.Name);
        if (local != 0)
            return local;

        // For the same name, first elite and second not gives -1 - 0 = -1, so the elite card comes
        // first.
        local = (!first.IsElite) ? 0 : -1;
        local -= (!second.IsElite) ? 0 : -1;
        if (local != 0)
            return local;

        return 0;
    }

    /// <summary>
    /// Pushes the deck's current counts into the pool view so both views agree after a change.
    /// </summary>
    public void CardCountChangedHandler()
    {
        cardPoolEdit.Refresh(deckEdit.CardCounts);
    }

    /// <summary>
    /// Called only with different factions. Traced through the returns, the order comes out as
    /// MALICE, then NOSTALGIA, then ARCANE, then the rest by ascending enum value.
    /// </summary>
    public static int SpecialHeroOrder(GarbeRio.GameEngine.Card first, GarbeRio.GameEngine.Card Second)
    {
        int firstFaction = (int)first.Faction;
        int secondFaction = (int)Second.Faction;

        //Malice always top
        if (firstFaction == (int)GameConstants.Faction.MALICE)
        {
            return -1;
        }

        if (secondFaction == (int)GameConstants.Faction.MALICE)
        {
            return 1;
        }

        //Nostalgia is always bottom
        if (secondFaction == (int)GameConstants.Faction.NOSTALGIA)
        {
            return 1;
        }

        //Arcane is special
        if (firstFaction == (int)GameConstants.Faction.NOSTALGIA && secondFaction == (int)GameConstants.Faction.ARCANE)
        {
            return -1;
        }

        if (firstFaction == (int)GameConstants.Faction.NOSTALGIA && secondFaction != (int)GameConstants.Faction.ARCANE)
        {
            return -1;
        }

        if (firstFaction != (int)GameConstants.Faction.NOSTALGIA && secondFaction == (int)GameConstants.Faction.ARCANE)
        {
            return 1;
        }

        if (firstFaction == (int)GameConstants.Faction.ARCANE && secondFaction != (int)GameConstants.Faction.NOSTALGIA)
        {
            return -1;
        }

        return firstFaction - secondFaction;
    }
}
