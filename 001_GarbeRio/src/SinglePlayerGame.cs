/*
 * Holds the state of one single-player match as a lazily created singleton: the chosen enemy, the
 * offered scenarios and the win/loss result. Whether the game is offline is fixed when the
 * instance is created, from whether ConnectionManager has no session (-1). SetResult uses that
 * flag to decide whether to award XP through XPManager, and the scenario lookups return nothing
 * until an instance exists and gameStarted is set.
 */
using GarbeRio.GameEngine;
using System;
using UnityEngine;

public class SinglePlayerGame
{
    public static bool gameStarted = false;
    public static bool offlineGame = true;

    //Game result
    public bool? gameWon = null;
    public EnemyScenario chosenEnemy;
    public EnemyScenario[] currentScenarios = new EnemyScenario[4];

    public static void Init()
    {
        // Touching Instance here forces creation, so offlineGame is read from the session state at
        // this moment.
        instance = Instance;
    }

    private SinglePlayerGame()
    {
    }

    private static SinglePlayerGame instance;
    public static SinglePlayerGame Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SinglePlayerGame();
                // Only evaluated on creation; ResetState must run before a new match for a session
                // change to be seen.
                offlineGame = ConnectionManager.SessionId == -1;
            }

            return instance;
        }
    }

    public static void ResetState()
    {
        instance = null;
        gameStarted = false;
    }

    public void SetResult(bool won, bool forfeit)
    {
        gameWon = won;
        if (offlineGame)
        {
            return;
        }

        if (won)
        {
            // A win pays the scenario-based amount, while a loss pays a fixed amount that depends
            // on whether it was a forfeit.
            XPManager._GainedXP(GetXPGainFromScenario());
        }

        else
        {
            if (!forfeit)
            {
                XPManager._GainedXP(SPConfig.SP_XP_POINTS_FOR_DEFEAT);
            }
            else
            {
                XPManager._GainedXP(SPConfig.SP_XP_POINTS_FOR_FORFEIT);
            }

        }

    }

    public void ClearResults()
    {
        gameWon = null;
    }

    /// <summary>
    /// Needs chosenEnemy set. Star ratings above 3 add 25 XP each and those below subtract, so a
    /// 5-star enemy adds 50 and a 1-star enemy takes away 50, on top of the level base and the
    /// scaled scenario bonus.
    /// </summary>
    public int GetXPGainFromScenario()
    {
        int startXP = SPConfig.XpFromWinning(chosenEnemy.level);
        int extraStars = (chosenEnemy.starRating - 3) * 25;
        int scenarioRating = EnemyScenario.GetScenarioBonus((int)chosenEnemy.scenarioType) * SPConfig.SP_SCENARIO_BONUS_EXPERIENCE_GAIN_MULTIPLIER;

        return startXP + extraStars + scenarioRating;
    }

    public void ClearScenarios()
    {
        for (int i = 0; i < currentScenarios.Length; i++)
        {
            currentScenarios[i] = null;
        }
    }

    public static void PlayDeckSelected(int saveSlot)
    {
        EventReporter.ReportEvent("SINGLE_PLAYER_CHOSE_DECK", true, false, "Deck Name", CardManager.GetCopyOfCard(CardStorage.Instance.GetDeck(saveSlot).heroId).Name);
        GridTest.StartOfflineGame(false, saveSlot);
    }

    public static bool IsScenario(EnemyScenario.ScenarioType scenarioType)
    {
        if (instance == null || !gameStarted)
        {
            return false;
        }

        // chosenEnemy must be assigned once gameStarted is true, or this dereference throws.
        if (instance.chosenEnemy.scenarioType == scenarioType)
        {
            return true;
        }

        return false;
    }
    public static string GetLayout()
    {
        if (instance != null && gameStarted)
        {
            EnemyScenario.ScenarioType scenarioType = instance.chosenEnemy.scenarioType;

            return EnemyScenario.GetLayout(scenarioType);
        }
        return null;
    }

    /// <summary>
    /// Level bands widen as levels rise: 1–4, 5–10, 11–18, 19–28, then 29 up to SP_MAX_LEVEL all
    /// give 5 stars. Levels below 1 or above the maximum throw.
    /// </summary>
    public static int GetStarRatingForLevel(int enemyLevel)
    {
        if (enemyLevel >= 1 && enemyLevel <= 4)
        {
            return 1;
        }
        else if (enemyLevel >= 5 && enemyLevel <= 10)
        {
            return 2;
        }
        else if (enemyLevel >= 11 && enemyLevel <= 18)
        {
            return 3;
        }
        else if (enemyLevel >= 19 && enemyLevel <= 28)
        {
            return 4;
        }
        else if (enemyLevel >= 29 && enemyLevel <= 40)
        {
            return 5;
        }
        else if (enemyLevel >= 41 && enemyLevel <= SPConfig.SP_MAX_LEVEL)
        {
            return 5;
        }
        else
        {
            throw new Exception("Invalid enemy level " + enemyLevel);
        }

    }

}
