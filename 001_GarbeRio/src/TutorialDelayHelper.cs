/*
 * Keeps a single reachable instance and drives the opponent side of the tutorial match from
 * Update. Every frame it checks the state machine and the game, then either starts the shop
 * tutorial, starts the match, or lets the opponent whose turn it is act. The Delayed methods start
 * a coroutine on this component. Each waits and then calls TutorialUIController or a given
 * callback. These coroutines belong to this component, so they stop if it is destroyed or its
 * GameObject is deactivated.
 */
using System.Collections;

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GarbeRio.GameEngine;

public class TutorialDelayHelper : MonoBehaviour {

    #region private members

    /// <summary>
    /// Set by the most recent Awake. Instance is null until an instance has woken.
    /// </summary>
    private static TutorialDelayHelper _instance;

    #endregion

    #region Public Accesor

    public static TutorialDelayHelper Instance
    {
        get
        {
            return _instance;
        }
    }

    #endregion

    #region Monobehaviour methods

    private void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// One flag serves both the shop path and the match start. Nothing in this class clears it, so
    /// once set it stays set.
    /// </summary>
    private bool started;
    // The turn whose moves the opponent has begun, so BeginTurn runs once per opponent turn.
    private int opponentTurn;

    /// <summary>
    /// Plays the tutorial match made before the scene loaded. It starts on the second frame, when
    /// the scene's scripts have started, with the tutorial's first step. The opponent's turns are
    /// played here: TutorialOpponent's scripted moves one by one (a move it shows text for moves the
    /// tutorial on; the tutorial's steps end its turn), the AI's as GridTest plays them.
    /// </summary>
    private void Update()
    {
        // The shop tutorials start when the shop is entered from the tutorial.
        if (StateMachine.currentState == STATES.ShopScreen)
        {
            // The shop tutorial UI is set up only if the shop exists, the shop was reached
            // straight from the tutorial state, and the flag is still clear.
            if (!started && Shop.Instance != null && StateMachine.PreviousState == STATES.Tutorial)
            {
                started = true;
                TutorialUIController.Instance.SetTutorialUI();
            }
            return;
        }
        Game game = Game.Instance;
        // Before the tutorial game has started, with no game, or once the game is over, the
        // opponent logic does nothing.
        if (!TutorialManager.GameStarted || game == null || game.IsGameOver())
        {
            return;
        }
        if (game.TurnNumber == 0)
        {
            // On the first frame at turn 0, only the flag is set. The game is set up on a later
            // frame.
            if (started)
            {
                game.InitGame();
                TutorialUIController.Instance.SetTutorialUI();
            }
            started = true;
            return;
        }

        // Both casts test the same player. If both succeed, the tutorial branch below takes
        // priority.
        TutorialOpponent tutorialOpponent = game.PlayerWithTurn() as TutorialOpponent;
        AIOpponent ai = game.PlayerWithTurn() as AIOpponent;
        if (tutorialOpponent == null && ai == null)
        {
            return;
        }
        // The else-if chain lets at most one step happen per frame. A new turn's first frame only
        // begins the turn, and moves come on later frames.
        if (opponentTurn != game.TurnNumber)
        {
            opponentTurn = game.TurnNumber;
            if (tutorialOpponent != null)
            {
                tutorialOpponent.BeginTurn();
            }
            else
            {
                ai.BeginTurn();
            }
        }
        else if (tutorialOpponent != null && tutorialOpponent.IsMoveReady())
        {
            tutorialOpponent.MakeMove();
            if (tutorialOpponent.showTutorialText)
            {
                // The text flag is cleared first, so the tutorial advances only once for that
                // move.
                tutorialOpponent.showTutorialText = false;
                TutorialUIController.Instance.SetTutorialUI();
            }
        }
        else if (ai != null && ai.IsAIMoveReady() && ai.MakeMove())
        {
            game.PlayController.EndTurn(ai.PlayerID);
        }
    }

    #endregion

    #region Misc Functions for Delay

    public void DestroyParticles()
    {
        StartCoroutine(DestroyParticlesStart());
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so the 0.05s wait lets each removal complete
    /// before Find runs again. Three clones take about 0.15s to clear.
    /// </summary>
    IEnumerator DestroyParticlesStart()
    {
        while (GameObject.Find("TutorialParticles(Clone)") != null)
        {
            Destroy(GameObject.Find("TutorialParticles(Clone)"));
            yield return new WaitForSeconds(.05f);
        }
    }

    public void DelayedSetTutorialUI(float delay)
    {
        StartCoroutine(DelayedSetTutorialUIStart(delay));
    }

    IEnumerator DelayedSetTutorialUIStart(float delay)
    {
        yield return new WaitForSeconds(delay);
        TutorialUIController.Instance.SetTutorialUI();
    }

    public void DelayedShowVictoryBird(string tweet, bool victory, float delay)
    {
        StartCoroutine(DelayedShowVictoryBirdStart(tweet, victory, delay));
    }

    IEnumerator DelayedShowVictoryBirdStart(string tweet, bool victory, float delay)
    {
        yield return new WaitForSeconds(delay);
        TutorialUIController.Instance.ShowVictoryBird(tweet, victory);
    }

    /// <summary>
    /// Same as the overload above, but it also passes a gray tweet to ShowVictoryBird.
    /// </summary>
    public void DelayedShowVictoryBird(string tweet, string grayTweet, bool victory, float delay)
    {
        StartCoroutine(DelayedShowVictoryBirdStart(tweet, grayTweet, victory, delay));
    }

    IEnumerator DelayedShowVictoryBirdStart(string tweet, string grayTweet, bool victory, float delay)
    {
        yield return new WaitForSeconds(delay);
        TutorialUIController.Instance.ShowVictoryBird(tweet, grayTweet, victory);
    }

    public void DelayedEvent(TutorialCallbackNoData callback, float delay)
    {
        StartCoroutine(DelayedEventStart(callback, delay));
    }

    IEnumerator DelayedEventStart(TutorialCallbackNoData callback, float delay)
    {
        yield return new WaitForSeconds(delay);
        callback.Invoke();
    }

    /// <summary>
    /// Data defaults to null, so a callback can be scheduled without a payload.
    /// </summary>
    public void DelayedEvent(TutorialCallback callback, float delay, object data = null)
    {
        StartCoroutine(DelayedEventStart(callback, delay, data));
    }

    IEnumerator DelayedEventStart(TutorialCallback callback, float delay, object data)
    {
        yield return new WaitForSeconds(delay);
        callback(data);
    }

    /// <summary>
    /// The particle enum is passed to the callback as its data argument.
    /// </summary>
    public void DelayedEvent(TutorialParticles.PARTICLE particle, TutorialCallback callback, float delay)
    {
        StartCoroutine(DelayedParticleEventStart(particle, callback, delay));
    }

    IEnumerator DelayedParticleEventStart(TutorialParticles.PARTICLE particle, TutorialCallback callback, float delay)
    {
        yield return new WaitForSeconds(delay);
        callback(particle);
    }

    public void DelayedShowDominationPart2()
    {
        StartCoroutine(DominationPart2());
    }

    IEnumerator DominationPart2()
    {
        // The wait is fixed at 10 seconds and does not take a delay parameter.
        yield return new WaitForSeconds(10f);
        TutorialUIController.Instance.DominationPart2();
    }

    public void DelayedShowEndTurn(float delay)
    {
        StartCoroutine(DelayedShowEndTurnStart(delay));
    }

    IEnumerator DelayedShowEndTurnStart(float delay)
    {
        yield return new WaitForSeconds(delay);
        TutorialUIController.Instance.ShowEndTurn();
    }

    /// <summary>
    /// The text and the blinking flag are stored in the coroutine and passed along unchanged after
    /// the delay.
    /// </summary>
    public void DelayedSetupBlinkingText(float delay, string text, bool blinking)
    {
        StartCoroutine(DelayedSetupBlinkingTextStart(delay, text, blinking));
    }

    IEnumerator DelayedSetupBlinkingTextStart(float delay, string text, bool blinking)
    {
        yield return new WaitForSeconds(delay);
        TutorialUIController.Instance.SetupBlinkingText(text, blinking);
    }

    #endregion

}
