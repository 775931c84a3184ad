/*
 * Plays out an opened booster one card at a time, using two reusable card objects that trade
 * places between a visible and a hidden slot. InitializeCards takes the card list and the
 * dismissal callback, fills both card objects with the first two entries and locks input. One
 * second later it starts the slide-in through DelayedShow and Show. Each HidingComplete call
 * refills the card that reported with the next entry and swaps visibility; once the list is used
 * up, the other card is marked as the last one. Hide destroys the card objects, fires the
 * dismissal callback and unlocks input, and lastShownCard is the cursor into the list that all
 * these steps share.
 */
using UnityEngine;
using GarbeRio.GameEngine;
using System.Collections.Generic;


public class ShopBoosterView : MonoBehaviour
{

  	#region private

  /// <summary>
  /// Cards of the current booster, read in order through GetNextCard.
  /// </summary>
  private List<GarbeRio.GameEngine.Card> cards;
  /// <summary>
  /// The two card objects alternate: while one is shown, the other is hidden and holds the next
  /// card.
  /// </summary>
  private IfZoomedCardBooster cardOne;
  private IfZoomedCardBooster cardTwo;
  private GameObject pileImage;
  private GameObject bottomBlocker;
  private GameObject boosterPack;

  private Vector3 visiblePos;
  private Vector3 hiddenPos;
  private System.Action delDismissed;
  private UIButton listButton;
  
  /// <summary>
  /// Index of the card handed out most recently; -1 means none yet, so the next GetNextCard returns
  /// index 0.
  /// </summary>
  private int lastShownCard = -1;

  	#endregion

	#region public props
    public bool showBackButton = true;

  	#endregion
    #region unity function

  /// <summary>
  /// Both slots share x and y and differ only in z, so the cards sit on the same spot at different
  /// depths. The lookups by name throw here if the prefab lacks any of these children.
  /// </summary>
  private void Awake ()
  {
    visiblePos = new Vector3(0, -42.15f, -18);
    hiddenPos = new Vector3(0, -42.15f, -15);
    pileImage = transform.FindChild ("BoosterPile").gameObject;
    bottomBlocker = transform.FindChild("BottomBlocker").gameObject;
    boosterPack = transform.FindChild("BoosterPack").gameObject;
    listButton = transform.FindChild("BoosterViewListButton").GetComponentInChildren<UIButton>();

    cards = new List<GarbeRio.GameEngine.Card>();
  }

  /// <summary>
  /// boosterCards needs at least two entries, since both card objects are filled at once and
  /// GetNextCard has no bounds check; after this call lastShownCard is 1. The card objects are
  /// created anew on each call, and Hide destroys them.
  /// </summary>
  public void InitializeCards (List<GarbeRio.GameEngine.Card> boosterCards, System.Action dismissed)
  {
    lastShownCard = -1;
    cards = boosterCards;
    delDismissed = dismissed;
    
    cardOne = InstantiateCard (visiblePos);
    cardTwo = InstantiateCard(hiddenPos);
    cardOne.sbv = this;
    cardTwo.sbv = this;
    
    boosterPack.transform.position = new Vector3 (0, -18.75f, -40);

    UIManager.instance.LockInput ();

    InitCard(ref cardOne, GetNextCard());
    InitCard(ref cardTwo, GetNextCard());
    
    EnableListViewButton ();
    
    ShowBackButton( showBackButton );
    
    ShowItems (true);
    
    // Invoke finds DelayedShow by name, so renaming that method silently stops the reveal.
    Invoke ("DelayedShow", 1);
  }

  private void ShowBackButton( bool show )
  {
    if( show )
      Shop.Instance.ShowBackButton();
    else
     Shop.Instance.HideBackButton();
  }
  
  private void DelayedShow ()
  {
    iTween.MoveBy (boosterPack, iTween.Hash ("amount", new Vector3 (0, -3, 0), "time", 1.5f));
    Show ();
    listButton.Hide (false);
  }
    #endregion
    #region public functions
    /// <summary>
    /// Shows the cards.
    /// </summary>
    public void Show ()
  {
    // Card one tweens for 1.7 s, longer than the 1.5 s of card two and the pile, so its oncomplete
    // message, named BoosterHidingComplete by string, is sent after the other tweens have ended.
    iTween.MoveBy (cardOne.gameObject, iTween.Hash ("amount", new Vector3 (0, 40, 0), "time", 1.7f, "oncomplete", "BoosterHidingComplete"));
    iTween.MoveBy (cardTwo.gameObject, iTween.Hash ("amount", new Vector3 (0, 40, 0), "time", 1.5f));
    iTween.MoveBy (pileImage, iTween.Hash ("amount", new Vector3 (0, 40, 0), "time", 1.5f));
    
    ShowBackButton( showBackButton );
  }

  /// <summary>
  /// Hides the cards
   /// </summary>
  public void Hide (bool disableListViewButton, bool fromButton, bool fireDelegate = true)
  {
    pileImage.transform.position = new Vector3(-5, -42.15f, -10);
    
    ShowItems (false);

    if (cardOne != null)
      Destroy (cardOne.gameObject);
    
    if (cardOne != null)
      Destroy (cardTwo.gameObject);
    
    if( disableListViewButton )
      DisableListViewButton();
    else
      EnableListViewButton();
    
    if( !fromButton )
      StateMachine.Trigger( SM_EVENTS.Back );

    if( fireDelegate && delDismissed != null ) {
      delDismissed();
      delDismissed = null;
    }
      
    ShowBackButton(true);
   // The loop keeps calling UnlockInput until blockInput reads false, so input is left unblocked
   // on exit.
   while(  UIManager.instance.blockInput )
     UIManager.instance.UnlockInput( false );
  }

  /// <summary>
  /// Hidings the complete.
  /// </summary>
  /// <param name='zoomedCardBooster'>
  /// The card that finished hiding
  /// </param>
  public void HidingComplete (IfZoomedCardBooster zoomedCardBooster)
  {
    if (ThereAreCardsToBeShown) {
      RepositionItems (zoomedCardBooster);
      // The refilled card stays hidden behind the one RepositionItems has just made visible.
      InitCard(ref zoomedCardBooster, GetNextCard(), false);
    } else {
      ShowItems (false);

      if (zoomedCardBooster == cardOne) {
        cardTwo.LastCard = true;
        cardTwo.Hidden = false;
      }
      else if( zoomedCardBooster == cardTwo ) {
        cardOne.LastCard = true;
        cardOne.Hidden = false;
      }
      else
      {
        Debug.LogError("Unknown item!");
      }

      ShowBackButton( true );
    }

    //guarantee unlock
    while( UIManager.instance.blockInput )
      UIManager.instance.UnlockInput( false );
  }
  
  /// <summary>
  /// Reveals card one over card two, hides the blocker and pack while keeping the pile, and moves
  /// the pile aside. The unlock is delayed 0.5 s to match the pile's tween.
  /// </summary>
  public void BoosterHidingComplete()
  {
    cardOne.Hidden = false;
    cardTwo.Hidden = true;
    ShowItems(false, false, true);
    iTween.MoveTo (pileImage, new Vector3 (-11.3f, -2.15f, -10), 0.5f);
    
    Invoke("DelayedUnlockInput", 0.5f);
  }
  
  private void DelayedUnlockInput() {
    //guarantee unlock
    while( UIManager.instance.blockInput )
      UIManager.instance.UnlockInput( false );
  }
  
  /// <summary>
  /// Each call nudges the pile 0.12 units right; three calls move it 0.36.
  /// </summary>
  public void MovePileImage()
  {
    Vector3 v = pileImage.transform.position;
    v.x += 0.12f;
    pileImage.transform.position = v;
  }

    #endregion
  
  #region private functions

  /// <summary>
  /// This overload leaves the Hidden flag as it was, while the other one sets it from visible.
  /// </summary>
  private void InitCard ( ref IfZoomedCardBooster cardBase, GarbeRio.GameEngine.Card card )
  {
    cardBase.Card = card;
    
    cardBase.FadeIn(0.05f);
  }
    
  private void InitCard ( ref IfZoomedCardBooster cardBase, GarbeRio.GameEngine.Card card, bool visible)
  {
    cardBase.Card = card;
    cardBase.Hidden = !visible;
    
    cardBase.FadeIn(0.05f);
  }
  
  private IfZoomedCardBooster InstantiateCard (Vector3 localPosition)
  {
    GameObject obj = (GameObject)Instantiate (Resources.Load ("CardStuff/ZoomedCardBoosterPrefab"));
    obj.transform.parent = transform;
    obj.transform.localPosition = localPosition;
    IfZoomedCardBooster zoomedCardBooster = obj.GetComponent < IfZoomedCardBooster > ();
    
    return zoomedCardBooster;
  }
  
  /// <summary>
  /// Advances the cursor before reading, so a call past the end throws ArgumentOutOfRangeException;
  /// ThereAreCardsToBeShown guards this in HidingComplete.
  /// </summary>
  private GarbeRio.GameEngine.Card GetNextCard()
  {
    lastShownCard++;
    return cards[lastShownCard];
  }
  
  /// <summary>
  /// True while an unread card remains; with 5 cards it holds for lastShownCard up to 3.
  /// </summary>
  private bool ThereAreCardsToBeShown
  {
    get 
    {
      if (lastShownCard < cards.Count - 1)
        return true;
      return false;
    }
  }
  
  /// <summary>
  /// Makes the card that reported hidden and the other one visible; any other object only logs an
  /// error.
  /// </summary>
  private void RepositionItems (IfZoomedCardBooster zoomedCardBooster)
  {
    if (zoomedCardBooster == cardOne) {
      cardOne.Hidden = true;
      cardTwo.Hidden = false;
    } else if (zoomedCardBooster == cardTwo) {
      cardOne.Hidden = false;
      cardTwo.Hidden = true;
    } else 
      Debug.LogError("Unknown item!");
  }
  
  private void ShowItems (bool show)
  {
    ShowItems (show, show, show);
  }
  
  /// <summary>
  /// Each flag activates or deactivates its object together with all its children.
  /// </summary>
  private void ShowItems (bool _bottomBlocker, bool _boosterPack, bool _pileImage)
  {
    bottomBlocker.SetActiveRecursively (_bottomBlocker);
    boosterPack.SetActiveRecursively (_boosterPack);
    pileImage.SetActiveRecursively (_pileImage);
  }

  /// <summary>
  /// Unhides and activates the list button, and DisableListViewButton does the reverse.
  /// </summary>
  private void EnableListViewButton()
  {
    listButton.Hide(false);
    listButton.gameObject.SetActiveRecursively(true);
    listButton.gameObject.active = true;
  }

  private void DisableListViewButton()
  {
    listButton.Hide(true);
    listButton.gameObject.SetActiveRecursively(false);
    listButton.gameObject.active = false;
  }
  
  private void DelayedShowBackButton()
  {
    ShowBackButton(true);
  }
  
  #endregion  
}
