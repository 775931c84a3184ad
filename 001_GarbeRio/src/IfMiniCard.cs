/*
 * Drives a creature card on the table: it reacts to cards dropped onto it, limits how far it can
 * be dragged, shows floating numbers with a coloured flash overlay for damage, heals and strength
 * changes, and highlights itself when the current UI mode makes it a valid target. A dropped mini
 * card is played to this creature's host node, while a dropped spell either targets this creature
 * or takes it as the spell's sacrifice. The flags flashVisible, redFlash and greenFlash are shared
 * by coroutines and Invoke callbacks, and HideFlash is the only place that clears all three. Start
 * must run before the flash is used, since it captures the card's depth and finds the overlay.
 */
using GarbeRio.GameEngine;
using System.Collections;
using UnityEngine;

public class IfMiniCard : IfMainGameCard
{
    /// <summary>
    /// The one highlight effect shown while the card is a valid target, or null when none is shown,
    /// so setHighlight never adds a second one.
    /// </summary>
    private GameObject highlightInstance;
    /// <summary>
    /// A card dropped onto this one is reset to (0, 0, origZ), so it takes this card's depth.
    /// </summary>
    private float origZ;
    private PackedSprite flash;
    /// <summary>
    /// True from ShowFlash until HideFlash. DelayedChange waits while it is set, and Flash only
    /// shows the overlay when it is clear.
    /// </summary>
    private bool flashVisible;
    /// <summary>
    /// Set while a damage flash is up. DelayedFade and a zero-damage call both leave the overlay
    /// alone while it is set.
    /// </summary>
    private bool redFlash;
    /// <summary>
    /// Set while a heal or strength flash is up. DelayedRedFlash waits for it to clear, and
    /// DelayedChange rewrites the existing number instead of making a new one.
    /// </summary>
    private bool greenFlash;
    /// <summary>
    /// Set when DisplayStrength shows a loss as damage. The next nonzero DisplayHeal clears it and
    /// shows nothing.
    /// </summary>
    private bool strengthShown;
    public GameObject testEffect;
    /// <summary>
    /// Instantiated for every floating number, and used with both its NumberDisplay and its
    /// SpriteText components.
    /// </summary>
    public GameObject NumberDisplayPrefab;

    public IfMiniCard() : base()
    {
        return;
    }

    #region Helpers
    public enum FLASH_COLOR { WHITE, RED, GREEN};
    #endregion

    #region Mono Functions

	public override void Start() 
	{
        base.Start();
        this.origZ = gameObject.transform.localPosition.z; 

        // ShowFlash calls this again if the reference has been lost.
        InitFlash();
	}

    protected override void Init()
    {
        base.Init();
        button.UseDefaultCancelDragAnim = true;
    }

    private void InitFlash()
    {
        // Needs a child named CardFlashPrefab(Clone); without one, FindChild returns null and this
        // line throws.
        flash = transform.FindChild("CardFlashPrefab(Clone)").GetComponentInChildren<PackedSprite>();
        flash.GetComponentInChildren<PackedSprite>().Hide(true);
    }

    // Subscribed in OnEnable and removed in OnDisable, so a re-enabled card subscribes again.
    void OnEnable()
    {
        MainGameUIController.UIModeChanged += UIModeChangedHandler;
    }

    void OnDisable()
    {
        // A newly built delegate still removes the handler, because delegates for the same method
        // on the same instance compare equal.
        MainGameUIController.UIModeChanged -= new MainGameUIController.UIModeChangedHandler(UIModeChangedHandler);
    }
    #endregion


    #region Events
    public void OnEZDragDrop(EZDragDropParams parms)
    {
        // Only Dropped events are handled here; all other events fall through with no effect.
        if (parms.evt == EZDragDropEvent.Dropped)
        {
            bool actionDone = false;

            IfMiniCard card = parms.dragObj.gameObject.GetComponent<IfMiniCard>();
            if(card != null)
            {
                // A card dropped onto itself does nothing, but the return below still skips the
                // spell branch.
                if(card.gameObject != this.gameObject)
                {
                    actionDone = MainGameUIController.Instance.PlayCreatureTo(Creature.HostNode);
                    if(actionDone)
                    {
                        parms.dragObj.DropHandled = true;
                        // The dropped card takes this card's local depth.
                        parms.dragObj.transform.localPosition = new Vector3(0, 0, origZ);
                        MainGameUIController.Instance.DeselectAll();
                    }
                }
                return;
            }

            IfMainGameCard cardFront = parms.dragObj.gameObject.GetComponent<IfMainGameCard>();
            if(cardFront != null)
            {
                Spell spell = cardFront.Card as Spell;
                if(spell != null)
                {
                    bool needsTargeting = spell.Ability.RequiresTargeting();
                    bool reqSacrifice = spell.Ability.requiresSacrifice;

                    // Targeting without sacrifice activates the spell with this creature as its
                    // target. No targeting but a sacrifice tries this creature as the sacrifice.
                    // Targeting with a sacrifice, or neither, leaves actionDone false.
                    if(needsTargeting && !reqSacrifice)
                    {
                        actionDone = PlayController.Instance.ActivateAbilityWithTargetCreature(Game.Instance.LocalPlayerID, spell, Creature);
                    }
                    else
                    {
                        if(!needsTargeting)
                        {
                            if(reqSacrifice)
                            {
                                //this is being done a little differently from others. choosing sacrifice first rather than starting with the current card

                                spell.Ability.chosenSacrifice = Creature;

                                if(Customization.ValidateAbilitySacrifice(Game.Instance, spell))
                                {
                                    actionDone = PlayController.Instance.ActivateAbility(Game.Instance.LocalPlayerID, spell);
                                }
                                else
                                {
                                    // The choice is cleared on failure, so a rejected sacrifice is
                                    // not kept on the ability.
                                    spell.Ability.chosenSacrifice = null;
                                }
                            }
                        }
                    }

                    if(actionDone)
                    {
                        parms.dragObj.DropHandled = true;
                    }
                }
            }
        }
    }

    public override void EZDragDropDelegate(EZDragDropParams parms)
    {
        if (parms.evt == EZDragDropEvent.Start) 
        { 
            // don't do anything.
        } 
        else if (parms.evt == EZDragDropEvent.Update) 
        {
            float y = transform.position.y;
            // Checked on every Update: the drag is cancelled once the card's world y leaves the
            // band between the bottom and top drag limits.
            if(y < GameConstants.TABLE_CARD_DRAG_LIMIT_BOTTOM || transform.position.y > GameConstants.TABLE_CARD_DRAG_LIMIT_TOP) 
            {
                parms.dragObj.CancelDrag();
            }

        } 
        else if (parms.evt == EZDragDropEvent.Cancelled) 
        {
        } 
        else if (parms.evt == EZDragDropEvent.Dropped) 
        {
            iTweenHelper.FadeInGameObject(this.gameObject, fadeTime, 0f);
        }
        
        // The base handler runs after the local handling for every event, including the Start and
        // Cancelled events that do nothing here.
        base.EZDragDropDelegate(parms);
    }
    #endregion

    #region Methods

    public void DisplayDamage(int points)
    {
        DisplayDamage(points, false);
    }

    public void DisplayDamage(int points, bool destroy)
    {
        // Zero damage makes no number. It only clears a flash left by a heal or strength gain,
        // never a red one.
        if (points == 0)
        {
            if (flashVisible && !redFlash)
            {
                HideFlash();
            }
            return;
        }

        // The number shows as a negative: 3 points shows -3. It sits at a fixed offset in front of
        // the card and rises 1 unit over 2 seconds.
        GameObject indicator = Instantiate(NumberDisplayPrefab) as GameObject;
        indicator.gameObject.transform.parent = this.gameObject.transform;
        indicator.gameObject.transform.localPosition = new Vector3(-0.25f, -0.1f, -1.0f);
        indicator.GetComponent<NumberDisplay>().SetNumber(-points);
        iTween.MoveBy(indicator.gameObject, new Vector3(0, 1f, 0f), 2f);

        // Only this path schedules FadeRedFlash, 1.5 s ahead, after the red flash's 0.8 s hold.
        // DelayedFade and the zero-damage branch both leave a red flash in place.
        if (destroy)
        {
            Invoke("FadeRedFlash", 1.5f);
        }
        StartCoroutine(DelayedRedFlash(indicator));
    }

    public void DisplayHeal(int points)
    {
        if (points == 0)
        {
            return;
        }
        // The flag is cleared here, so a single strength loss skips only one heal.
        if (strengthShown)
        {
            strengthShown = false;
            return;
        }
        StartCoroutine(DelayedChange(points, true));
    }

    public void DisplayStrength(int points)
    {
        if (points == 0)
        {
            return;
        }
        if (points > 0)
        {
            // Unity cannot start a coroutine on an inactive object, so gains on an inactive card
            // show nothing.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(DelayedChange(points, false));
            }
        }
        else
        {
            // A loss is shown as damage with the red fade scheduled. For example, -2 becomes
            // DisplayDamage(2, true).
            DisplayDamage(-points, true);
            strengthShown = true;
        }
    }

    private IEnumerator DelayedRedFlash(GameObject indicator)
    {
        // Polls every 0.1 s until HideFlash clears a green flash, so red never plays over green.
        while (greenFlash)
        {
            yield return new WaitForSeconds(0.1f);
        }

        Flash(FLASH_COLOR.RED);
        redFlash = true;

        yield return new WaitForSeconds(0.8f);

        // The number fades over 0.5 s and is destroyed when the fade ends, while the red overlay
        // stays up.
        iTweenHelper.FadeOutGameObject(indicator, 0.5f, 0f);
        Destroy(indicator, 0.5f);
    }

    private IEnumerator DelayedChange(int points, bool green)
    {
        // A number already floating on this card, if there is one.
        Transform numberDisplay = transform.FindChild("NumberDisplay(Clone)");

        //This is a stop gap solution to display the correct values
        if(greenFlash && numberDisplay != null)
        {
            //Replaces the current string
            numberDisplay.GetComponentInChildren<NumberDisplay>().UpdateString(points);
        }
        else
        {           
            // Polls every 0.1 s until no fight is running and no flash is up, so this number does
            // not overlap a damage flash.
            while (MainGameUIController.Instance.OngoingFight || flashVisible)
            {
                yield return new WaitForSeconds(0.1f);
            }

            // The number's tint: the default, or the green colour when green is true. The number
            // fades in to this tint from transparent over 0.5 s.
            Color aColor = new Color(255, 255, 255, 255);
            if (green)
            {
                aColor = new Color(0, 255, 0, 255);
            }

            // The overlay uses the green animation whatever green is; only the number's tint
            // depends on it.
            Flash(FLASH_COLOR.GREEN);
            greenFlash = true;

            GameObject indicator = Instantiate(NumberDisplayPrefab) as GameObject;
            // The text stays hidden for 0.1 s while it is parented, placed and given its value,
            // and is shown again below.
            indicator.GetComponent<SpriteText>().Hide(true);
            iTweenHelper.TweenToColor(indicator, new Color(0, 0, 0, 0), aColor, 0.5f, 0f);
            indicator.gameObject.transform.parent = this.gameObject.transform;
            indicator.gameObject.transform.localPosition = new Vector3(-0.25f, -0.1f, -1.0f);
            indicator.GetComponent<NumberDisplay>().SetString(points);

            yield return new WaitForSeconds(0.1f);

            indicator.GetComponent<SpriteText>().Hide(false);
            iTween.MoveBy(indicator.gameObject, new Vector3(0, 1f, 0f), 2f);

            yield return new WaitForSeconds(0.8f);

            iTweenHelper.FadeOutGameObject(indicator, 0.5f, 0f);
            // Runs once the number has faded, and fades the overlay over 1 s unless a red flash
            // has taken over in the meantime.
            Invoke("DelayedFade", 0.5f);
            Destroy(indicator, 0.5f);
        }

    }

    public void Flash(FLASH_COLOR color)
    {
        // Maps the colour to the animation index passed to PlayAnim. Any other value returns
        // before anything is shown.
        int animNum = -1;
        switch (color)
        {
            case FLASH_COLOR.WHITE:
                animNum = 0;
                break;
            case FLASH_COLOR.RED:
                animNum = 1;
                break;
            case FLASH_COLOR.GREEN:
                animNum = 2;
                break;
            default:
                return;
        }

        // Only the first flash shows the overlay; later colours reuse the overlay that is already
        // visible.
        if (!flashVisible)
        {
            ShowFlash();
        }

        if (flash != null)
        {
            flash.PlayAnim("flash", animNum);
            // Pausing at once holds the overlay still instead of letting it play on.
            flash.PauseAnim();
        }
    }

    public void FadeFlash(float time, float delay)
    {
        if (!flashVisible || flash == null)
        {
            return;
        }

        iTweenHelper.FadeOutGameObject(flash.gameObject, time, delay);
        // HideFlash runs after time seconds and resets all three flash flags.
        Invoke("HideFlash", time);
    }

    private void DelayedFade()
    {
        if (!redFlash)
        {
            FadeFlash(1f, 0f);
        }
    }

    private void FadeRedFlash()
    {
        FadeFlash(1f, 0f);
    }

    private void ShowFlash()
    {
        if (flash == null)
        {
            InitFlash();
        }

        // A zero-length fade-in sets the overlay's alpha back at once, undoing an earlier
        // fade-out.
        iTweenHelper.FadeInGameObject(flash.gameObject, 0f, 0f);

        // The overlay is unhidden 0.05 s later, but flashVisible is set now, so overlapping calls
        // do not show it again.
        Invoke("DelayedShowFlash", 0.05f);
        flashVisible = true;
    }

    private void HideFlash()
    {
        if (flash != null)
        {
            flash.Hide(true);
        }
        // Clearing these releases the waits in DelayedRedFlash and DelayedChange.
        flashVisible = false;
        redFlash = false;
        greenFlash = false;
    }

    private void DelayedShowFlash()
    {
        if (flash != null)
        {
            flash.Hide(false);
        }
    }
    #endregion

    #region properties
    /// <summary>
    /// Null when the card is not a Creature.
    /// </summary>
    public Creature Creature { get { return this.Card as Creature; } }
    #endregion

    #region highlights
    public bool IsValidAbilityTargetForMode(MainGameUIController.UI_MODE mode)
    {
        Card card = MainGameUIController.Instance.AbilityCard;

        // In the first three tutorials, the tutorial controller decides which targets are valid.
        if(TutorialManager.GameStarted && TutorialManager.Instance.IsOneOfTheFirstThreeTutorials)
        {
            return TutorialUIController.Instance.ValidateTarget(mode, Game.Instance, card, this.Card);
        }
        else
        {
            switch (mode)
            {
                case MainGameUIController.UI_MODE.ENEMY_CREATURE_SELECTION:
                case MainGameUIController.UI_MODE.FRIENDLY_CREATURE_SELECTION:
                case MainGameUIController.UI_MODE.ANY_CREATURE_SELECTION:
                case MainGameUIController.UI_MODE.ADJACENT_ENEMY_SELECTION:
                case MainGameUIController.UI_MODE.ADJACENT_FRIENDLY_SELECTION:
                case MainGameUIController.UI_MODE.ANY_ADJACENT_SELECTION:
                case MainGameUIController.UI_MODE.ANY_FRIENDLY_CREATURE_NOT_ON_LOCATION:
                case MainGameUIController.UI_MODE.ADJACENT_NODE_OR_ENEMY_CREATURE:
                case MainGameUIController.UI_MODE.ADJACENT_NODE_OR_ANY_CREATURE:
                    // Every creature or adjacency selection mode checks the ability's target rule
                    // with the owner of the ability card.
                    return Customization.ValidateAbilityTarget(Game.Instance, card.Owner, card, this.Card);
                case MainGameUIController.UI_MODE.SACRIFICE_SELECTION:
                    return Customization.ValidateSacrificeTarget(Game.Instance, card, this.Card);
                default:
                    return false;
            }
        }

    }

    private void UIModeChangedHandler(MainGameUIController.UI_MODE newMode, MainGameUIController.UI_MODE oldMode)
    {
        if(IsValidAbilityTargetForMode(newMode))
        {
            // This is checked again on every mode change, so the highlight follows the current
            // mode.
            setHighlight(true);
        }
        else
        {
            setHighlight(false);
        }

    }

    private void setHighlight(bool on)
    {
        // Turning the highlight on while one already exists does nothing.
        if (on && highlightInstance == null)
        {
            GameObject highlight = Instantiate(testEffect) as GameObject;
            highlight.transform.parent = gameObject.transform;
            // Vector3.back is (0, 0, -1), which puts the effect one unit along negative local z,
            // the side where the floating numbers sit.
            highlight.transform.localPosition = Vector3.back;
            highlight.name = "Highlight effect";
            highlightInstance = highlight;
        }
        else if (!on)
        {
            if (highlightInstance != null)
            {
                Destroy(highlightInstance);
            }
            highlightInstance = null;
        }
    }

    private bool selection(GameObject card, bool selected)
    {
        if (selected)
        {
            // Both branches return true; only the scale changes, 1.2 when selected and 1.0
            // otherwise.
            gameObject.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
            return true;
        }
        else
        {
            gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            return true;
        }
    }

    #endregion

    #region Tutorial
    public override void ShowTutorialParticlesHandler(TutorialParticles.PARTICLE particle)
    {
        // Unity's overloaded equality makes a destroyed component equal null, so the base handler
        // is skipped once this card has been destroyed.
        if (this != null)
        {
            base.ShowTutorialParticlesHandler(particle);
        }
    }

    public override void HideTutorialParticlesHandler(TutorialParticles.PARTICLE particle)
    {
        if (this != null)
        {
            base.HideTutorialParticlesHandler(particle);
        }
    }
    #endregion
}
