/*
 * Builds and animates the end-of-match panel. InitializeHeroes spawns the two hero info prefabs
 * and stores the opponent's name and prior rating. One of the two BringIn overloads then fills the
 * rating, rank and XP texts, keeps only the rank arrows that match the outcome, and starts the
 * Show coroutine. Show slides the local and opponent panels in from opposite sides, raises the
 * buttons and finally unlocks UI input. Dismiss and the share popup callback hand control to the
 * state machine according to the game type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GarbeRio.GameEngine;

public class ResultScreen : MonoBehaviour
{

    /// <summary>
    /// Each is instantiated once by InitializeHeroes under the LocalHero or OpponentHero child, and
    /// each must contain a ResultScreenHeroInfo component.
    /// </summary>
    public GameObject resultScreenLocalHeroInfoPrefab;
    public GameObject resultScreenOpponentHeroInfoPrefab;


    GameObject bg;
    GameObject resultTitle;
    GameObject localPlayerResult;
    GameObject opponentResult;
    GameObject resultMenu;

    Transform localParent;
    Transform opponentParent;

    GameObject localTopLine;

    GameObject opponentTopLine;
    GameObject opponentBottomLine;

    GameObject opponentHeroDisabled;
    GameObject opponentHeroSkull;

    GameObject showReplay;
    GameObject backToMenu;
	GameObject share;

    SpriteText txtRating;
    SpriteText txtRank;
    /// <summary>
    /// Arrow placers for the local and opponent rank change. The local one receives the win flag
    /// and the opponent one its negation, so the two sides are placed for opposite outcomes.
    /// </summary>
    IndicatorTextPlacement itp;
    IndicatorTextPlacement itp2;

    /// <summary>
    /// won, sp and gainedLevel are set by BringIn and read later by Show, StartBlinking,
    /// UpdateOpponentData and Dismiss.
    /// </summary>
    bool won = false;
    bool sp = false;
    /// <summary>
    /// Snapshot of XPManager experience taken in Start; only UpdateLevelChange(int) reads it.
    /// </summary>
    int currentExperience = 0;

    bool gainedLevel = false;

    /// <summary>
    /// Stored by InitializeHeroes and passed on by the ranked BringIn, so InitializeHeroes has to
    /// run first.
    /// </summary>
    int opponentRatingBefore;


    //Cache transforms for optimization
    void Awake()
    {
        // The hero parents are cached in Awake rather than Start, so they are ready if
        // InitializeHeroes is called right after the screen is created, before Start has run.
        localParent = transform.FindChild("LocalPlayerStats").FindChild("LocalHero");
        opponentParent = transform.FindChild("OpponentStats").FindChild("OpponentHero");
    }

    // Use this for initialization
    void Start()
    {
        localPlayerResult = transform.FindChild("LocalPlayerStats").gameObject;
        opponentResult = transform.FindChild("OpponentStats").gameObject;

        // Both placers sit under Rank/Change. BringIn and UpdateOpponentData use them, so those
        // calls depend on Start having run.
        itp = localPlayerResult.transform.FindChild("Rank").FindChild("Change").GetComponentInChildren<IndicatorTextPlacement>();
        itp2 = opponentResult.transform.FindChild("Rank").FindChild("Change").GetComponentInChildren<IndicatorTextPlacement>();

        resultMenu = transform.FindChild("ResultMenu").gameObject;
        backToMenu = resultMenu.transform.FindChild("BackToMenuButton").gameObject;
        share = resultMenu.transform.FindChild("ShareButton").gameObject;

        // The share button starts hidden, and Show raises it only if it is active by then.
        share.SetActive(false);

        showReplay = resultMenu.transform.FindChild("ShowReplayButton").gameObject;

        // The replay button is disabled when match recording is off or a tutorial game is running.
        // InvisiblePositions applies the inverse test to decide whether two buttons share the row.
        if (!SaveManager.GetRecordMatches() || GarbeRio.GameEngine.TutorialManager.GameStarted)
        {
            showReplay.SetActiveRecursively(false);
        }

        currentExperience = XPManager.Instance.Experience;
    }

    public MenuHandler menuHandler;
    /// <summary>
    /// Must precede BringIn, because UpdateLevelChange and StartBlinking look up the spawned local
    /// panel by its clone name. Null names become empty strings so ToUpper has something to act on.
    /// </summary>
    public void InitializeHeroes(GameObject matchIntroPlayerInfoPrefab, int localHeroId, string localPlayerName, int opponentHeroId, string opponentPlayerName, int opponentPlayerRating)
    {
        if(localPlayerName == null)
        {
            localPlayerName = string.Empty;
        }
        if(opponentPlayerName == null)
        {
            opponentPlayerName = string.Empty;
        }
        GameObject go = GameObject.Instantiate(resultScreenLocalHeroInfoPrefab) as GameObject;
        // Assigning the parent keeps the world position, so the local position is zeroed
        // afterwards to centre the panel on its anchor.
        go.transform.parent = localParent;
        go.transform.localPosition = Vector3.zero;

        ResultScreenHeroInfo heroInfo = go.GetComponentInChildren<ResultScreenHeroInfo>();
        heroInfo.InitializeLocal(localHeroId, localPlayerName.ToUpper());

        GameObject go2 = GameObject.Instantiate(resultScreenOpponentHeroInfoPrefab) as GameObject;
        go2.transform.parent = opponentParent;
        go2.transform.localPosition = Vector3.zero;

        ResultScreenHeroInfo opHeroInfo = go2.GetComponentInChildren<ResultScreenHeroInfo>();
        opHeroInfo.InitializeOpponent(opponentHeroId, opponentPlayerName.ToUpper());

        opponentName = opponentPlayerName;
        opponentRatingBefore = opponentPlayerRating;
    }

    /// <summary>
    /// Overload for games without ranked data. Rating and rank changes show a dash, and XP shows a
    /// dash when offline. In single player the opponent's rank and rating are dashes too, and the
    /// surviving rank arrows are hidden as well.
    /// </summary>
    public void BringIn(int result, int result_reason, bool playerWon, bool sPlayer, bool offline, int xpGain, bool levelup)
    {
        menuHandler.InitializeState(MenuHandler.GAMEMENU_STATES.RESULT);
        menuHandler.MatchResult(result, result_reason);

        sp = sPlayer;

        won = playerWon;

        gainedLevel = levelup;

        Debug.Log("Opening result screen, reason: " + Translations.GetString(result_reason));

        reason = result_reason;

        InvisiblePositions();
        localPlayerResult.transform.FindChild("Rating").FindChild("Change").GetComponentInChildren<SpriteText>().Text = "-";
        localPlayerResult.transform.FindChild("Rank").FindChild("Change").GetComponentInChildren<SpriteText>().Text = "-";


        // UpdateLevelChange reads gainedLevel, so levelup has to be stored above first.
        UpdateLevelChange();
        UpdateLocalXPChange(xpGain, offline);

        itp.UpdatePlacement(won);
        itp2.UpdatePlacement(!won);

        UpdateResultTitle(won, sp);

        if (sp)
        {
            opponentResult.transform.FindChild("Rank").FindChild("Change").GetComponentInChildren<SpriteText>().Text = "-";

            opponentResult.transform.FindChild("Rating").FindChild("Total").GetComponentInChildren<SpriteText>().Text = "-";
        }

        StartCoroutine(Show());
    }

    /// <summary>
    /// Ranked overload. Every change is shown as an absolute value, and the sign comes from the win
    /// flag: the local rating gets plus on a win, the opponent's rating plus on a loss. This
    /// overload also makes the click disabler sprite fully transparent.
    /// </summary>
    public void BringIn(int result, int result_reason, bool playerWon, int ratingChange, int rankChange, int opponentRank, int opponentRatingChange, int opponentRankChange, int xpGain, bool levelup)
    {
        menuHandler.InitializeState(MenuHandler.GAMEMENU_STATES.RESULT);
        menuHandler.MatchResult(result, result_reason);

        won = playerWon;

        gainedLevel = levelup;

        reason = result_reason;

        Debug.Log("Opening result screen, reason: " + Translations.GetString(result_reason));

        transform.FindChild("ClickDisabler").GetComponentInChildren<SimpleSprite>().SetColor(new Color(0, 0, 0, 0));

        InvisiblePositions();

        // For example, a ratingChange of -12 after a loss becomes 12 here, and
        // UpdateLocalRatingChange shows -12.
        UpdateLocalRatingChange(Mathf.Abs(ratingChange));
        UpdateLocalRankChange(Mathf.Abs(rankChange));
        UpdateLevelChange();
        UpdateLocalXPChange(xpGain, false);

        // For example, a win with opponentRatingChange -8 passes 8, and the opponent's Total text
        // becomes -8.
        UpdateOpponentRatingTotal(opponentRatingBefore, Mathf.Abs(opponentRatingChange), won);
        UpdateOpponentRankTotal(opponentRank, Mathf.Abs(opponentRankChange), won);

        itp.UpdatePlacement(won);
        itp2.UpdatePlacement(!won);

        UpdateResultTitle(won, false);

        StartCoroutine(Show(false));
    }

    /// <summary>
    /// These are the off-screen start positions. The local panel starts 40 units right and the
    /// opponent panel 40 left, and Show moves them by -40 and +40 in x so both end at x 0. The
    /// buttons start at y -41.5 and rise by 28. When replay is offered, back and replay sit at x 4
    /// and -4, side by side.
    /// </summary>
    private void InvisiblePositions()
    {
        localPlayerResult.transform.localPosition = new Vector3(40, 0, -1);
        opponentResult.transform.localPosition = new Vector3(-40, -4.7f, -1);
        opponentResult.transform.FindChild("Played against").localPosition = new Vector3(0, 7.25f, 0.1f);
        
        backToMenu.transform.localPosition = new Vector3(0, -41.5f, -1);
        
        if (SaveManager.GetRecordMatches() && !GarbeRio.GameEngine.TutorialManager.GameStarted)
        {
            backToMenu.transform.localPosition = new Vector3(4, -41.5f, -1);
            showReplay.transform.localPosition = new Vector3(-4, -41.5f, -1);
        }
    }

    /// <summary>
    /// Destroys the rank arrow that contradicts the outcome on each side. A win keeps the local up
    /// arrow and the opponent's down arrow; a loss keeps the reverse. In single player the kept
    /// arrows are hidden too, so no arrow shows. When recording, the outcome is stored as score
    /// metadata.
    /// </summary>
    private void UpdateResultTitle(bool won, bool sp)
    {

        if (won)
        {
            Destroy(localPlayerResult.transform.FindChild("Rank").FindChild("Change").FindChild("Indicator down").gameObject);
           
            Destroy(opponentResult.transform.FindChild("Rank").FindChild("Change").FindChild("Indicator up").gameObject);
		
			if (sp)
			{
				localPlayerResult.transform.FindChild("Rank").FindChild("Change").FindChild("Indicator up").GetComponentInChildren<PackedSprite>().Hide(true);

				opponentResult.transform.FindChild("Rank").FindChild("Change").FindChild("Indicator down").GetComponentInChildren<PackedSprite>().Hide(true);
			}

        }
        else
        {
            Destroy(localPlayerResult.transform.FindChild("Rank").FindChild("Change").FindChild("Indicator up").gameObject);

            Destroy(opponentResult.transform.FindChild("Rank").FindChild("Change").FindChild("Indicator down").gameObject);

			if (sp)
			{
				localPlayerResult.transform.FindChild("Rank").FindChild("Change").FindChild("Indicator down").GetComponentInChildren<PackedSprite>().Hide(true);
	
				opponentResult.transform.FindChild("Rank").FindChild("Change").FindChild("Indicator up").GetComponentInChildren<PackedSprite>().Hide(true);
			}
        }

        if (SaveManager.GetRecordMatches())
        {
            //Set the score flag in the Everyplay recording
            Everyplay.SetMetadata("score", (won) ? "Victory" : "Defeat");
        }
    }

    /// <summary>
    /// Adds xp to the Start snapshot. If the level for that total exceeds XPManager's current
    /// level, it writes the new level text and sets gainedLevel.
    /// </summary>
    private void UpdateLevelChange(int xp)
    {
        int totalXp = currentExperience + xp;

        if (XPManager.Instance.currentLevel < SPConfig.GetLevelWithXP(totalXp))
        {
            localPlayerResult.transform.FindChild("LocalHero").FindChild("ResultScreenLocalHeroInfo(Clone)").FindChild("Player level").GetComponentInChildren<SpriteText>().Text = Translations.GetString(1377) + " " + SPConfig.GetLevelWithXP(totalXp);
            gainedLevel = true;
        }
    }

    /// <summary>
    /// Derives the level from XPManager's current experience. The text therefore shows the new
    /// level only if that experience already includes this match's gain.
    /// </summary>
    private void UpdateLevelChange()
    {
        if (gainedLevel)
        {
            localPlayerResult.transform.FindChild("LocalHero").FindChild("ResultScreenLocalHeroInfo(Clone)").FindChild("Player level").GetComponentInChildren<SpriteText>().Text = Translations.GetString(1377) + " " + SPConfig.GetLevelWithXP(XPManager.Instance.Experience);
        }
    }

    /// <summary>
    /// Callers pass absolute values, so the sign comes only from won. For example, a win with 15
    /// shows +15, a loss with 15 shows -15, and 0 shows 0 with no sign.
    /// </summary>
    private void UpdateLocalRatingChange(int ratingChange)
    {
        if (won && ratingChange != 0)
            localPlayerResult.transform.FindChild("Rating").FindChild("Change").GetComponentInChildren<SpriteText>().Text = "+" + ratingChange;
        else if (ratingChange != 0)
            localPlayerResult.transform.FindChild("Rating").FindChild("Change").GetComponentInChildren<SpriteText>().Text = "-" + ratingChange;
        else
            localPlayerResult.transform.FindChild("Rating").FindChild("Change").GetComponentInChildren<SpriteText>().Text = "" + ratingChange;
    }

    /// <summary>
    /// Shows the magnitude only; the arrow kept by UpdateResultTitle indicates the direction.
    /// </summary>
    private void UpdateLocalRankChange(int rankChange)
    {
        localPlayerResult.transform.FindChild("Rank").FindChild("Change").GetComponentInChildren<SpriteText>().Text = rankChange.ToString();
    }
	
    /// <summary>
    /// For example, 30 shows +30 and 0 shows 0. Offline then overwrites either value with a dash.
    /// </summary>
    private void UpdateLocalXPChange(int xp, bool offline)
    {
        if (xp != 0)
            localPlayerResult.transform.FindChild("XP").FindChild("Change").GetComponentInChildren<SpriteText>().Text = "+" + xp;
        else
            localPlayerResult.transform.FindChild("XP").FindChild("Change").GetComponentInChildren<SpriteText>().Text = "" + xp;

        if (offline)
            localPlayerResult.transform.FindChild("XP").FindChild("Change").GetComponentInChildren<SpriteText>().Text = "-";
    }

    /// <summary>
    /// The sign is mirrored from the local view, and the signed change is written into the
    /// Rating/Total text. A loss with 10 shows +10, a win with 10 shows -10, and 0 shows 0.
    /// </summary>
    private void UpdateOpponentRatingTotal(int ratingTotal, int ratingChange, bool won)
    {
		if (!won && ratingChange != 0)
			opponentResult.transform.FindChild("Rating").FindChild("Total").GetComponentInChildren<SpriteText>().Text = "+" + ratingChange;
		else if (ratingChange != 0)
			opponentResult.transform.FindChild("Rating").FindChild("Total").GetComponentInChildren<SpriteText>().Text = "-" + ratingChange;
		else
			opponentResult.transform.FindChild("Rating").FindChild("Total").GetComponentInChildren<SpriteText>().Text = "" + ratingChange;
    }

    private void UpdateOpponentRankTotal(int rankTotal, int rankChange, bool won)
    {
        opponentResult.transform.FindChild("Rank").FindChild("Change").GetComponentInChildren<SpriteText>().Text = rankChange.ToString();
    }

    /// <summary>
    /// Overwrites the opponent's Rating/Total and Rank/Change texts with absolute values. It
    /// re-places the opponent arrow with the stored won flag, so it belongs after BringIn.
    /// </summary>
    public void UpdateOpponentData(int rating, int rank)
    {
        opponentResult.transform.FindChild("Rating").FindChild("Total").GetComponentInChildren<SpriteText>().Text = rating.ToString();
        opponentResult.transform.FindChild("Rank").FindChild("Change").GetComponentInChildren<SpriteText>().Text = rank.ToString();
        itp2.UpdatePlacement(!won);
    }

    /// <summary>
    /// The sequence runs about 3 s after the panel appears, plus 0.8 s for the coda on a win. The
    /// local panel slides over 1 s, the opponent panel follows 0.9 s later, and the buttons rise
    /// 0.9 s after that. Another 1.2 s later, input unlocks.
    /// </summary>
    IEnumerator Show(bool xpOnly = true)
    {

        // Snaps the screen to x and y 0 at z -35 so it is in place before the panels slide in.
        transform.localPosition = new Vector3(0, 0, -35);

        if (won)
        {
            AudioManager._PlaySfx(SFX.WinningCoda);
            yield return new WaitForSeconds(0.8f);
        }

        iTween.MoveBy(localPlayerResult, iTween.Hash("amount", new Vector3(-40, 0, 0), "time", 1f, "easetype", "EaseInOutQuart"));

        yield return new WaitForSeconds(0.4f);
        AudioManager._PlaySfx(SFX.ConquerEmpty);
        

        yield return new WaitForSeconds(0.5f);

        // Blinking runs alongside the opponent slide, and StartBlinking re-checks gainedLevel on
        // each pass.
        if (gainedLevel)
        {
            StartCoroutine(StartBlinking());
        }

        iTween.MoveBy(opponentResult, iTween.Hash("amount", new Vector3(40, 0, 0), "time", 1f, "easetype", "EaseInOutQuart"));

        yield return new WaitForSeconds(0.4f);
        AudioManager._PlaySfx(SFX.ConquerEmpty);

        yield return new WaitForSeconds(0.5f);


		
        if (showReplay != null)
        {
            iTween.MoveBy(showReplay, new Vector3(0, 28, 0), 1f);
        }
		
		// Only an activated share button is raised, since Start deactivates it.
		if (share.activeInHierarchy)
		{
			iTween.MoveBy(share, new Vector3(0, 28, 0), 1f);
		}

        iTween.MoveBy(backToMenu, new Vector3(0, 28, 0), 1f);

        yield return new WaitForSeconds(0.2f);
        AudioManager._PlaySfx(SFX.ConquerEmpty);

        yield return new WaitForSeconds(1f);

        // Recording stops only outside tutorials. Until the unlock below, Dismiss ignores clicks.
        if (!GarbeRio.GameEngine.TutorialManager.GameStarted)
        {
            Everyplay.StopRecording();
        }

        //Unlock input
        UIManager.instance.UnlockInput(false);
    }

    /// <summary>
    /// Alternates 1 s fades of the level text, out then in, for 14 steps. That is about 14 s, and
    /// the text ends visible because the count is even. Clearing gainedLevel ends it early. The
    /// lookup relies on the clone name Instantiate gave the local panel.
    /// </summary>
    IEnumerator StartBlinking()
    {
        GameObject levelText = localPlayerResult.transform.FindChild("LocalHero").FindChild("ResultScreenLocalHeroInfo(Clone)").FindChild("Player level").gameObject;

        bool visible = true;

        for (int blinkCount = 0; gainedLevel && blinkCount < 14; blinkCount++)
        {
            if (visible)
            {
                iTweenHelper.TweenToColor(levelText, new Color(1, 1, 1, 1), new Color(1, 1, 1, 0), 1f, 0f);
            }
            else
            {
                iTweenHelper.TweenToColor(levelText, new Color(1, 1, 1, 0), new Color(1, 1, 1, 1), 1f, 0f);
            }

            yield return new WaitForSeconds(1f);

            visible = !visible;
        }
    }

    /// <summary>
    /// Only a confirmation acts: it locks input and moves to the next state. A refusal leaves the
    /// screen as it is.
    /// </summary>
    private void PostToFacebookDelegate(bool post)
    {
        if (post)
        {
            UIManager.instance.LockInput();
            Debug.Log("Posting to facebook confirmed");
            ContinueToNextState();
        }
    }

    /// <summary>
    /// opponentName comes from InitializeHeroes, or from the AI hero card in Dismiss. reason comes
    /// from BringIn as a translation id, and both feed the share texts.
    /// </summary>
    string opponentName;
    int reason;

    /// <summary>
    /// Shows a two-button popup built from translation ids formatted with the opponent's name. The
    /// answer comes back through PostToFacebookDelegate.
    /// </summary>
    void FacebookShare()
    {
        Debug.Log("Facebook Post: " + Translations.GetString(1797, new object[] { opponentName }) + " " + Translations.GetString(reason));

        DelegatePopup popup = new DelegatePopup(PostToFacebookDelegate);

        SimplePopup.ShowDefaultTwoButtonPopup(popup, Translations.GetString(1799, new object[] { opponentName }), Translations.GetString(1583), Translations.GetString(1584), false);
    }

    /// <summary>
    /// Clicks are ignored while input is blocked, including after a confirmed share has locked it.
    /// Otherwise the method stops all coroutines, including Show and blinking, and moves on.
    /// </summary>
    public void Dismiss()
    {
        if (UIManager.instance.blockInput)
        {
            //Disable on result menu if there is a delegate running.
            return;
        }

        AudioManager._PlaySfx(SFX.ButtonPressed);
        StopAllCoroutines();

        // On a win outside tutorials, an AI opponent's hero card name replaces the stored name,
        // and two reason ids are swapped for their paired ids. Both branches end in
        // ContinueToNextState.
        if (won && Game.Instance.Type != Game.GameType.TUTORIAL)
        {
            if (Game.Instance.Type == Game.GameType.LOCAL_AI)
            {
                opponentName = Game.Instance.OpposingPlayer.HeroCard.Name;
            }

            //Get the proper message according to the reason
            if (reason == 1186)
            {
                reason = 1796;
            }

            if (reason == 1184)
            {
                reason = 1795;
            }

            ContinueToNextState();
        }
        else
        {
            ContinueToNextState();
        }
    }

    /// <summary>
    /// Local AI and tutorial games return to their own flow while their started flag is set. Any
    /// other type, or either of those once its flag is cleared, triggers GameOver.
    /// </summary>
    private void ContinueToNextState()
    {
        switch (Game.Instance.Type)
        {
            case Game.GameType.LOCAL_AI:
                if (SinglePlayerGame.gameStarted)
                    StateMachine.Trigger(SM_EVENTS.OfflineGame);
                else
                    StateMachine.Trigger(SM_EVENTS.GameOver);
                break;
            case Game.GameType.TUTORIAL:
                if (TutorialManager.GameStarted)
                    StateMachine.Trigger(SM_EVENTS.TutorialGame);
                else
                    StateMachine.Trigger(SM_EVENTS.GameOver);
                break;
            default:
                StateMachine.Trigger(SM_EVENTS.GameOver);
                break;
        }
    }

    /// <summary>
    /// Plays back the most recent recording through Everyplay.
    /// </summary>
    private void ShowReplay()
    {
        Everyplay.PlayLastRecording();
    }

}
