/*
 * Keeps an on-screen number in step with one player's resources, domination, deck, graveyard or
 * hand count. Start hooks the effect events for resources and domination. On GameStarting,
 * FinishInit picks the player to follow, shows the first value and, for card piles, subscribes to
 * that player's CardCountChanged. Updates go through ChangeCount, which records the target in
 * changeTo and starts StartCountChange. That coroutine steps currentCount by one per tick while a
 * child flash sprite plays, and the tutorial start and stop events turn the flash into a loop
 * through the shared continuousFlashing flag.
 */
using System.Collections;
using System.Collections.Generic;
using GarbeRio.GameEngine;
using UnityEngine;

public class IfStatCounter : MonoBehaviour
{
    public enum STATS
    {
        RESOURCES,
        DOMINATION,
        DECK,
        GRAVEYARD,
        HAND
    };

    public enum SelectionType
    {
        FIXED,
        LOCAL,
        REMOTE
    };

    // Required variables
    private NumberDisplay number;
    private bool changing = false;
    private List<int> changes = new List<int>();
    /// <summary>
    /// The value shown while animating. It and changeTo both start at 0, so a first ChangeCount(0)
    /// starts no animation and leaves the display as it is.
    /// </summary>
    private int currentCount = 0;
    /// <summary>
    /// The target the animation moves towards. It can change while StartCountChange is running, and
    /// that loop reads it again on each tick.
    /// </summary>
    private int changeTo = 0;
    private PackedSprite flash;
    private bool continuousFlashing = false; // If true, the flashing will continue after numbers stop changing.
    private Player countPlayer; // Player whose card counts this counter follows, once subscribed.

    // IFs Variables
    public SelectionType playerType;
    public Player.PLAYER_ID fixedWhoseStat;
    public STATS statType;
    
	private void Start()
	{
        number = gameObject.GetComponent<NumberDisplay>();
	    // Only the resources and domination counters listen to effect events; the card pile
	    // counters subscribe in FinishInit instead.
	    if (statType == STATS.RESOURCES || statType == STATS.DOMINATION)
        {
            RegisterEventHandlers();
        }

        // The tutorial flashing events are hooked only when the tutorial game has already started
        // at the moment Start runs.
        if (TutorialManager.GameStarted)
        {
            TutorialUIController.StartContinuousFlashingEvent += StartContinuousFlashingHandler;
            TutorialUIController.StopContinuousFlashingEvent += StopContinuousFlashingHandler;
        }

        // Setup that depends on the player waits for GameStarting, because the local and opposing
        // players are read from Game.Instance there.
        Game.Instance.GameStarting += FinishInit;
	}

    public void RegisterEventHandlers()
    {
        Customization.PlayerReceivedEffectFromNodeEvent += HandlePlayerEffectFromNode;
        Customization.PlayerReceivedEffectFromCreatureEvent += HandlePlayerEffectFromCreature;
        Customization.PlayerReceivedEffectFromSpellEvent += HandlePlayerEffectFromSpell;
        Customization.PlayerReceivedEffectEvent += HandlePlayerReceivedEffectEvent;
    }

    private void OnEnable()
    {
        // Re-attaches the card count handler after a disable, once SubscribeCardCount has chosen a
        // player; until then countPlayer is null and nothing is hooked.
        if (countPlayer != null) countPlayer.CardCountChanged += HandleCardCountChanged;
    }

    private void SubscribeCardCount()
    {
        // Detaching from the previous player first means a repeated call leaves the handler on one
        // player, attached once.
        if (countPlayer != null) countPlayer.CardCountChanged -= HandleCardCountChanged;
        countPlayer = Game.Instance.PlayerWithID(fixedWhoseStat);
        countPlayer.CardCountChanged += HandleCardCountChanged;
    }

    private void OnDisable()
    {
        if (countPlayer != null) countPlayer.CardCountChanged -= HandleCardCountChanged;
        // The effect handlers are removed for every stat type; in C#, removing a delegate that was
        // never added has no effect.
        Customization.PlayerReceivedEffectFromNodeEvent -= HandlePlayerEffectFromNode;
        Customization.PlayerReceivedEffectFromCreatureEvent -= HandlePlayerEffectFromCreature;
        Customization.PlayerReceivedEffectFromSpellEvent -= HandlePlayerEffectFromSpell;
        Customization.PlayerReceivedEffectEvent -= HandlePlayerReceivedEffectEvent;
        if (TutorialManager.GameStarted)
        {
            TutorialUIController.StartContinuousFlashingEvent -= StartContinuousFlashingHandler;
            TutorialUIController.StopContinuousFlashingEvent -= StopContinuousFlashingHandler;
        }

        if (Game.Instance != null)
        {
            Game.Instance.GameStarting -= FinishInit;
        }
    }

    private void FinishInit()
    {
        if (playerType == SelectionType.LOCAL)
        {
            fixedWhoseStat = Game.Instance.LocalPlayerID;
            SFX soundToPlay = SFX.None;

            // set the delegate to play sfx when this number is incremented
            switch (statType)
            {
                case STATS.RESOURCES:
                    soundToPlay = SFX.GainResources;
                    break;
                case STATS.DOMINATION:
                    soundToPlay = SFX.GainDominance;
                    break;
            }

            if (soundToPlay != SFX.None)
            {
                // The sound plays only when the delegate is called with a value above zero. Deck,
                // graveyard and hand counters get no delegate, because soundToPlay stays None for
                // them.
                number.SetChangeNotifyDelegate(x => { if (x > 0) AudioManager.Instance.PlaySfx(soundToPlay); });
            }
        }

        else if (playerType == SelectionType.REMOTE)
            fixedWhoseStat = Game.Instance.OpposingPlayer.PlayerID;

        // A null resources or domination value is shown as 0.
        PlayerStats stats = Game.Instance.PlayerWithID(fixedWhoseStat).GetPlayerStats() as PlayerStats;
        switch (statType)
        {
            case STATS.DOMINATION:
                ChangeCount(stats.domination ?? 0);
                break;
            case STATS.RESOURCES:
                ChangeCount(stats.resources ?? 0);
                break;
            case STATS.DECK:
                ChangeCount(Game.Instance.PlayerWithID(fixedWhoseStat).DeckSize);
                SubscribeCardCount();
                break;
            case STATS.GRAVEYARD:
                ChangeCount(Game.Instance.PlayerWithID(fixedWhoseStat).GraveyardSize);
                SubscribeCardCount();
                break;
            case STATS.HAND:
                number.SetNumber(Game.Instance.PlayerWithID(fixedWhoseStat).HandSize);    // No animation for the hand.
                SubscribeCardCount();
                break;
        }
    }

    /// <summary>
    /// Called on CardCountChanged. It reads the player again by fixedWhoseStat and updates only the
    /// pile this counter shows, so resource and domination counters ignore it.
    /// </summary>
    private void HandleCardCountChanged()
    {
        Player player = Game.Instance.PlayerWithID(fixedWhoseStat);
        switch (statType)
        {
            case STATS.DECK:
                ChangeCount(player.DeckSize); 
                break;
            case STATS.GRAVEYARD:
                ChangeCount(player.GraveyardSize);
                break;
            case STATS.HAND:   
                number.ChangeTo(player.HandSize);     
                break;
        }
    }

    private void HandlePlayerEffectCommon(Player player, PlayerEffect pe)
    {
        int amount = 0;
        if (statType == STATS.RESOURCES)
        {
            amount = ((player.GetPlayerStats() as PlayerStats).resources ?? 0);

            // if it's our local player's stats that have changed, trigger resources gained quest
            if (fixedWhoseStat == Game.Instance.LocalPlayerID)
            {
                // The quest gets the difference from the latest target count, not the shown count,
                // so this is the change since the last value received.
                QuestManager.Instance.Trigger(QuestManager.Triggers.RESOURCES_GAINED, amount - changeTo);
            }

            // ChangeCount must come after the quest trigger, because it overwrites the changeTo
            // that the trigger subtracts. For example, a target of 5 and a new total of 8 send 3,
            // and a drop to 2 would send -3.
            ChangeCount(amount);
        }
        else if (statType == STATS.DOMINATION)
        {
            amount = ((player.GetPlayerStats() as PlayerStats).domination ?? 0);
            ChangeCount(amount);
        }
    }

    private void HandlePlayerEffectFromCreature(Player player, PlayerEffect pe, Creature critter)
    {
        // Effects on the other player are ignored. The spell and plain effect handlers reach this
        // same filter through HandlePlayerEffectFromNode.
        if (player.PlayerID != fixedWhoseStat) return;
        HandlePlayerEffectCommon(player, pe);
    }

    private void HandlePlayerEffectFromNode(Player player, PlayerEffect pe, Node node)
    {
        if (player.PlayerID != fixedWhoseStat) return;
        HandlePlayerEffectCommon(player, pe);
    }

    private void HandlePlayerEffectFromSpell(Player player, PlayerEffect pe, Spell spell)
    {
        HandlePlayerEffectFromNode(player, pe, null);
    }

    private void HandlePlayerReceivedEffectEvent(Player player)
    {
        // A null effect is passed here; HandlePlayerEffectCommon reads the new totals from the
        // player's stats and never uses the effect.
        HandlePlayerEffectFromNode(player, null, null);
    }

    private void ChangeCount(int amount)
    {
        if (changeTo == amount) return; // If we're already changing towards that amount, don't change
        changeTo = amount; // If count is already changing, then it will detect this and change directly to this number.
        // A running StartCountChange picks up the new changeTo on its next tick, so no second
        // coroutine is started while changing is true.
        if (changing) return;
        StartCoroutine(StartCountChange());
    }

    private IEnumerator StartCountChange()
    {
        while (MainGameUIController.Instance.OngoingFight) yield return new WaitForSeconds(.1f);


        // changing is set only after any ongoing fight ends, so the number stays frozen during a
        // fight.
        changing = true;
        // The flash sprite is looked up by child name each time, not taken from the flash field.
        PackedSprite flash = transform.FindChild("CountChangeFlash").GetComponentInChildren<PackedSprite>();
        flash.PlayAnim("flash");
        flash.Hide(false);

        // The count moves one unit per 0.1 s tick. Going from 3 to 7 shows 4, 5, 6, 7 and stops at
        // the fifth check, about 0.4 s later; larger jumps take longer in proportion.
        while (changing)
        {
            // If the count reaches its desired destination, stop changing
            if (changeTo == currentCount) { changing = false; break; }

            // Otherwise move towards the destination. Check if it's positive or negative to increase/decrease
            currentCount += Mathf.Clamp(changeTo - currentCount, -1, 1);
            number.SetNumber(currentCount);
            // Restarts the flash whenever its animation has ended, so it keeps playing for as long
            // as the number moves.
            if (!flash.IsAnimating()) flash.PlayAnim("flash");
            yield return new WaitForSeconds(.1f);
        }

        // If waiting until flashing is over
        while (flash.IsAnimating()) { if (continuousFlashing) break; yield return new WaitForSeconds(.1f); }

        // When continuous flashing was requested, the flash is restarted and left visible instead
        // of hidden, and DelayedStartContinuousFlashing keeps it looping.
        if (!continuousFlashing)
        {
            flash.Hide(true);
        }
        else
        {
            flash.PlayAnim("flash");
            flash.Hide(false);
        }

    }

    public void StartContinuousFlashingHandler(STATS stat)
    {
        if (this == null) return;        // This could be called after the object has been destroyed (on the same frame)

        if (statType == stat)
        {
            // Runs as a coroutine so that it can first wait for a flash that is already playing.
            StartCoroutine(DelayedStartContinuousFlashing());
        }
    }

    public void StopContinuousFlashingHandler(STATS stat)
    {
        if (this == null) return;        // This could be called after the object has been destroyed (on the same frame)

        if (statType == stat)
        {
            PackedSprite flash = transform.FindChild("CountChangeFlash").GetComponentInChildren<PackedSprite>();
            flash.StopAnim();
            flash.Hide(true);
            // Clearing the flag ends the DelayedStartContinuousFlashing loop at its next check,
            // and lets StartCountChange hide the flash again when it finishes.
            continuousFlashing = false;
        }
    }

    private IEnumerator DelayedStartContinuousFlashing()
    {
        PackedSprite flash = transform.FindChild("CountChangeFlash").GetComponentInChildren<PackedSprite>();
        // Set before waiting, so a StartCountChange that finishes in the meantime leaves the flash
        // visible instead of hiding it.
        continuousFlashing = true;
        while (flash.IsAnimating())
        {
            yield return new WaitForSeconds(.1f);
        }

        yield return new WaitForSeconds(.5f);

        // Replays the flash back to back until StopContinuousFlashingHandler clears the flag; the
        // 0.5 s pause above happens once.
        while (continuousFlashing)
        {
            flash.PlayAnim("flash");
            flash.Hide(false);
            while (flash.IsAnimating()) yield return new WaitForSeconds(.1f);
        }
    }
}
