/*
 * Drives the on-screen ability button: it slides in or out, relabels itself, and enables or
 * disables itself and its targeting pulse as the main UI's mode changes. Start finds the child
 * targeting and text components, hides the button and subscribes to the game's start event. Only
 * when the game starts does it begin listening to UI mode changes, and OnDisable drops both
 * subscriptions. Each mode change becomes one or more calls to ChangeButtonActive with a label
 * index and flags. In card-inspect mode, that method checks the selected card or the hero card and
 * switches the button off when the ability can't be used, can't be afforded or isn't the local
 * player's.
 */
using GarbeRio.GameEngine;
using UnityEngine;

public class IfAbilityButton : MonoBehaviour
{
    public IfAbilityButton()
    {
    }
    
    /// <summary>
    /// The <c>LocalOrOpponent</c> enum is used to mark an ability button as belonging to the local player or to the opponent.
    /// </summary>
    public enum LocalOrOpponent {
        ///<summary> Set this ability button as belonging to the local player </summary>
        LOCAL,
        ///<summary> Set this ability button as belonging to the local player's opponent </summary>
        OPPONENT
    };
    ///<summary> Set as local or opponent via the inspector </summary>
    public LocalOrOpponent localOrOpponent;	
	
    /// <summary>
    /// Child component whose pulsing animation highlights the button; ChangeButtonActive starts it
    /// only for label index 2.
    /// </summary>
    IfTargeting targeting;
    SpriteText buttonText; // the text which appears below the arrow (e.g "2.ACTIVATE")
    
    MainGameUIController mainGameUIController;
    
    /// <summary>
    /// ShowButton moves between these two positions; the hidden one is 40 units further along x and
    /// sits at a different z.
    /// </summary>
    private Vector3 hiddenPosition = new Vector3(-46.624355f, -10.13728f, 5f);
    private Vector3 visiblePosition = new Vector3(-6.624355f, -10.13728f, 1.656f);
        
    void Start ()
    {
        // Child names must match exactly; if either child is missing, the GetComponent call fails
        // here.
        targeting = gameObject.transform.FindChild("Ability targeting").GetComponent<IfTargeting>();
        buttonText = gameObject.transform.FindChild("Ability-Button Text").GetComponent<SpriteText>();
        
        mainGameUIController = MainGameUIController.Instance;
        
		// Starts hidden until a mode change calls for the button.
		ShowButton(false);
        
        // Mode changes are only listened to once the game starts; see HandleGameStarting.
        Game.Instance.GameStarting += HandleGameStarting;
    }

    void OnDisable()
    {
        // Game.Instance is checked because it can be null here; the UI mode event below is static
        // and needs no check, and removing a handler that was never added does nothing.
        if (Game.Instance != null)
        {
            Game.Instance.GameStarting -= HandleGameStarting;
        }
        
        MainGameUIController.UIModeChanged -= HandleUIModeChanged;
    }
    
    private void HandleGameStarting()
    {
        // The subscription stays until OnDisable removes it.
        MainGameUIController.UIModeChanged += HandleUIModeChanged;
    }
    
    private void HandleUIModeChanged(MainGameUIController.UI_MODE newMode, MainGameUIController.UI_MODE oldMode)
    {
        // Runs before the same-mode check, so even a repeated mode stops the pulse;
        // ChangeButtonActive may restart it.
        targeting.StopAnimation(); //stop the pulsing for now (may be re-enabled by button text switch)
        
        if (newMode == oldMode)
            return;
        
        // Each listed selection mode shows and enables the button with targeting allowed, and the
        // first argument picks the label. For example, ENEMY_CREATURE_SELECTION passes 1, and
        // CARD_INSPECT passes 2 with isModeInspect set, so that label and state are then decided
        // from the inspected card. Modes not listed leave the button unchanged in this pass.
        switch (newMode)
        {
        case MainGameUIController.UI_MODE.ABILITY_ACTIVATION:
            ChangeButtonActive(2,true,true,false,true);
            break;
        case MainGameUIController.UI_MODE.SACRIFICE_SELECTION:
            ChangeButtonActive(1,true,true,false,true);
            break;
        case MainGameUIController.UI_MODE.HERO_SELECTION:
            ChangeButtonActive(2,true,true,false,true);
            break;
        case MainGameUIController.UI_MODE.ANY_CREATURE_SELECTION:
            ChangeButtonActive(1,true,true,false,true);
            break;
        case MainGameUIController.UI_MODE.FRIENDLY_CREATURE_SELECTION:
            ChangeButtonActive(1,true,true,false,true);
            break;
        case MainGameUIController.UI_MODE.ENEMY_CREATURE_SELECTION:
            ChangeButtonActive(1,true,true,false,true);
            break;
        case MainGameUIController.UI_MODE.ENEMY_HERO_SELECTION:
            ChangeButtonActive(2,true,true,false,true);
            break;
        case MainGameUIController.UI_MODE.ANY_NODE_SELECTION:
            ChangeButtonActive(1,true,true,false,true);
            break;
        case MainGameUIController.UI_MODE.NEUTRAL_NODE_SELECTION:
            ChangeButtonActive(1,true,true,false,true);
            break;
        case MainGameUIController.UI_MODE.SACRIFICE_ADJ_EMPTY_NODE_SELECTION:
            ChangeButtonActive(1,true,true,false,true);
            break;
        case MainGameUIController.UI_MODE.ADJACENT_ENEMY_SELECTION:
            ChangeButtonActive(1,true,true,false,true);
            break;
        case MainGameUIController.UI_MODE.ADJACENT_FRIENDLY_SELECTION:
            ChangeButtonActive(1,true,true,false,true);
            break;
        case MainGameUIController.UI_MODE.ANY_ADJACENT_SELECTION:
            ChangeButtonActive(1,true,true,false,true);
            break;
        case MainGameUIController.UI_MODE.CARD_INSPECT:
            ChangeButtonActive(2,true,true,true,true);
            break;
        }
        
        //do stuff for previous mode
        switch (newMode)
        {
        // New modes listed here keep whatever the first switch set. HERO_SELECTION and
        // ENEMY_HERO_SELECTION are not among them, so they fall to the default below even though
        // the first switch just showed the button.
        case MainGameUIController.UI_MODE.ABILITY_ACTIVATION:
        case MainGameUIController.UI_MODE.SACRIFICE_SELECTION:
        case MainGameUIController.UI_MODE.ENEMY_CREATURE_SELECTION:
        case MainGameUIController.UI_MODE.ANY_CREATURE_SELECTION:
        case MainGameUIController.UI_MODE.FRIENDLY_CREATURE_SELECTION:
        case MainGameUIController.UI_MODE.ANY_ADJACENT_SELECTION:
        case MainGameUIController.UI_MODE.ADJACENT_ENEMY_SELECTION:
        case MainGameUIController.UI_MODE.ADJACENT_FRIENDLY_SELECTION:
        case MainGameUIController.UI_MODE.SACRIFICE_ADJ_EMPTY_NODE_SELECTION:
        case MainGameUIController.UI_MODE.ANY_NODE_SELECTION:
        case MainGameUIController.UI_MODE.NEUTRAL_NODE_SELECTION:
        case MainGameUIController.UI_MODE.CARD_INSPECT:
        case MainGameUIController.UI_MODE.ZOOMED_CARD_VIEW:
            break;
        default:
            // Reached when the new mode is HERO_SELECTION, ENEMY_HERO_SELECTION or any unlisted
            // mode such as STANDARD. The button is then hidden and disabled, with the label chosen
            // by the mode being left.
            switch(oldMode)
            {
            case MainGameUIController.UI_MODE.ABILITY_ACTIVATION:
                // Of these two cases, only ENEMY_HERO_SELECTION can reach this point, because
                // CARD_INSPECT is already caught by the outer switch.
                switch (newMode)
                {
                case MainGameUIController.UI_MODE.CARD_INSPECT:
                case MainGameUIController.UI_MODE.ENEMY_HERO_SELECTION:
                    break;
                default:
                    ChangeButtonActive(2,false,false,false,false);
                    break;
                }
                break;
            case MainGameUIController.UI_MODE.SACRIFICE_SELECTION:
                ChangeButtonActive(1,false,false,false,false);
                break;
            case MainGameUIController.UI_MODE.HERO_SELECTION:
                ChangeButtonActive(2,false,false,false,false);
                break;
            case MainGameUIController.UI_MODE.ANY_CREATURE_SELECTION:
                ChangeButtonActive(1,false,false,false,false);
                break;
            case MainGameUIController.UI_MODE.FRIENDLY_CREATURE_SELECTION:
                ChangeButtonActive(1,false,false,false,false);
                break;
            case MainGameUIController.UI_MODE.ENEMY_CREATURE_SELECTION:
                ChangeButtonActive(1,false,false,false,false);
                break;
            case MainGameUIController.UI_MODE.ENEMY_HERO_SELECTION:
                ChangeButtonActive(2,false,false,false,false);
                break;
            case MainGameUIController.UI_MODE.ANY_NODE_SELECTION:
                ChangeButtonActive(1,false,false,false,false);
                break;
            case MainGameUIController.UI_MODE.NEUTRAL_NODE_SELECTION:
                ChangeButtonActive(1,false,false,false,false);
                break;
            case MainGameUIController.UI_MODE.SACRIFICE_ADJ_EMPTY_NODE_SELECTION:
                ChangeButtonActive(1,false,false,false,false);
                break;
            case MainGameUIController.UI_MODE.ADJACENT_ENEMY_SELECTION:
                ChangeButtonActive(1,false,false,false,false);
                break;
            case MainGameUIController.UI_MODE.ADJACENT_FRIENDLY_SELECTION:
                ChangeButtonActive(1,false,false,false,false);
                break;
            case MainGameUIController.UI_MODE.ANY_ADJACENT_SELECTION:
                ChangeButtonActive(1,false,false,false,false);
                break;
            case MainGameUIController.UI_MODE.CARD_INSPECT:
                // Index 4 gives the hidden button the same label used when an inspected card has
                // no ability.
                ChangeButtonActive(4,false,false,false,false);
                break;
            }
            break;
        }
    }
    
    
    /// <summary>
    /// Shows or hides the button by moving it into or out of the screen.
    ///
    /// Note that this component knows when it's a good time to show the button based on UIModes, the game's turn state, etc. This function can show or hide the button explicitly.
    /// </summary>
    /// <param name="show">If this is true, the button will move into view; if it's false, it will move outside the screen.</param>
    private void ShowButton(bool show)
    {
        // Passes a duration of 0, so the move is not spread over time.
        if (!show)
        {
            iTween.MoveTo(gameObject, hiddenPosition, 0f);
        } 
        else
        {
            iTween.MoveTo(gameObject, visiblePosition, 0f);
        }
    }
    
    /// <summary>
    /// Applies a label index and the enabled, targeting and visible flags. When isModeInspect is
    /// set, the inspected card may override them, and the later cost and ownership checks can only
    /// switch things off, never on. Label indexes 1 to 4 map to translation strings, and any other
    /// value leaves the text as it was.
    /// </summary>
    private void ChangeButtonActive(int textIndex, bool buttonEnabled, bool allowTargeting, bool isModeInspect, bool show)
    {
        // Stays null unless this is an inspect call, so the cost and ownership checks below run
        // only for card-inspect mode.
        Card cardActivated = null;
        if (isModeInspect)
        {
            if (mainGameUIController != null)
            {
                // Falls back to the hero card when nothing is selected.
                if (mainGameUIController.SelectedCard() != null)
                    cardActivated = mainGameUIController.SelectedCard();
                else
                    cardActivated = mainGameUIController.HeroCard;
            }
            
            if (cardActivated!=null && cardActivated.Ability!= null)
            {
                // Heroes are judged only by Customization; the once-per-game check applies to
                // non-hero cards.
                if (cardActivated is Hero)
                {
                    if (!Customization.HeroCanActivateAbility(cardActivated as Hero))
                    {
                        buttonEnabled = false;
                        allowTargeting = false;
                        textIndex = 3;
                    }
                }
                else if (cardActivated.Ability.oncePerGame && cardActivated.Ability.usedThisGame == true)
                {
                    buttonEnabled = false;
                    allowTargeting = false;
                    textIndex = 3;
                }
                else if (!Customization.CreatureCanActivateAbility(cardActivated as Creature))
                {
                    buttonEnabled = false;
                    allowTargeting = false;
                    textIndex = 2;
                }
            }
            else
            {
                // No card, or a card with no ability: disabled, with label 4.
                buttonEnabled = false;
                allowTargeting = false;
                textIndex = 4;
            }
        }
        
        
        if (cardActivated!=null && cardActivated.Ability!=null)
        {
            // Builds an additive effect of the negated resource and domination costs, so costs of
            // 3 and 1 give stats of -3 and -1. The boolean result of ApplyPlayerEffect, called
            // with true as its third argument, is treated as whether the local player can afford
            // them.
            PlayerEffect cost = new PlayerEffect();
            cost.type = PlayerEffect.TYPE.ADDITIVE;
            cost.pEffect = new PlayerStats(-cardActivated.Ability.resourceCost,-cardActivated.Ability.dominationCost);
            
            bool canAfford = Game.Instance.LocalPlayer.ApplyPlayerEffect(cost, null, true);
            if (!canAfford)
            {
                buttonEnabled = false;
                allowTargeting = false;
            }
        }

        if (cardActivated!=null)
        {
            // An opponent's card can be inspected but its button is never enabled.
            if (cardActivated.Owner != Game.Instance.LocalPlayerID) {
                allowTargeting = false;
                buttonEnabled = false;
            }
        }
            
        //update text
        if (textIndex==1)
        {
            // Each label comes from Translations by a fixed id and is shown upper-cased.
            buttonText.Text = Translations.GetString(1397).ToUpper();
        }
        else if (textIndex==2)
        {
            buttonText.Text = Translations.GetString(1199).ToUpper();
        }
        else if (textIndex==3)
        {
            buttonText.Text = Translations.GetString(1200).ToUpper();
        }
        else if (textIndex==4)
        {
            buttonText.Text = Translations.GetString(1).ToUpper();
        }
        
        // The pulse runs only for label 2 with targeting allowed. Because && binds tighter than
        // ||, the condition holds when TutorialManager.GameStarted is false, or when it is true
        // and abilityButtonAnimate is set. A card that is inspectable but can't activate gets
        // label 2 with targeting off, so it does not pulse.
        if (allowTargeting && textIndex == 2 &&
            (!TutorialManager.GameStarted || TutorialManager.GameStarted && TutorialUIController.Instance.abilityButtonAnimate))
            targeting.StartAnimation();
        else
            targeting.StopAnimation();
        
        //set active depending on text index
        gameObject.GetComponent<UIButton>().controlIsEnabled = buttonEnabled;
        // Visibility follows the show flag even when the control is disabled, so an unaffordable
        // or foreign ability still shows the button, just not enabled.
        ShowButton(show);
    }
}
