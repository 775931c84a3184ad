/*
 * Models one selectable single-player opponent: a scenario type, the enemy hero, its level, star
 * rating and index, plus static helpers keyed by ScenarioType. The shared scenarioXPBonuses table
 * is indexed by enum ordinal, so the enum order and the table's 17 entries must stay aligned.
 * GetRandomScenario reads that table as level thresholds, and GetScenarioBonus returns its raw
 * entry. _GetScenarioName maps each type to a translation key, and GetLayout maps each type to a
 * fixed layout string.
 */
using UnityEngine;

using GarbeRio.GameEngine;

public class EnemyScenario {
    /// <summary>
    /// Each member's numeric value is an index into scenarioXPBonuses and a bound in
    /// GetRandomScenario, so reordering or inserting members changes which scenarios unlock at
    /// which level.
    /// </summary>
    public enum ScenarioType {
        Bridge,
        Hill,
        Forest,
        Plantation,
        Territory,

        Treasure_Hunt,
        Crossroads,
        Caverns,
        Scarce_Land,

        Two_Paths,
        Mountain_Pass,
        Advantageous,
        Crater,
        Suicide_Mission,
        A_Long_Route,
        Enemy_Camp,
        Overkill,
    }

    public ScenarioType scenarioType;
    public Hero hero;
    public int level;

    /// <summary>
    /// EnemyTab.Init fills this from SinglePlayerGame.GetStarRatingForLevel; the constructor stores
    /// whatever it is given.
    /// </summary>
    public int starRating;

    public int heroIndex;

    /// <summary>
    /// Stores the arguments unchanged with no checks, although EnemyTab.Init later reads
    /// hero.NameKey.
    /// </summary>
    public EnemyScenario(ScenarioType scenarioType, Hero hero, int level, int starRating, int heroIndex) {
        this.scenarioType = scenarioType;
        this.hero = hero;
        this.level = level;

        this.starRating = starRating;

        this.heroIndex = heroIndex;
    }

    /// <summary>
    /// Holds one entry per ScenarioType, in enum order. From Caverns onward, each entry is the
    /// lowest level at which GetRandomScenario can draw that scenario. The first seven entries are
    /// not read there and matter only through GetScenarioBonus.
    /// </summary>
    private static int[] scenarioXPBonuses = new int[] {
        0,
        0,
        0,
        4,
        5,
        6,
        7,
        8,
        11,
        12,
        13,
        16,
        19,
        22,
        23,
        26,
        35
    };

    public string GetScenarioName() {
        return _GetScenarioName(scenarioType);
    }

    /// <summary>
    /// This is static so EnemyTab.Init can name a type without an instance. Any value outside the
    /// enum falls through to key 1.
    /// </summary>
    public static string _GetScenarioName(ScenarioType type) {
        switch (type) {
            case ScenarioType.Bridge:
                return Translations.GetString(1691);
            case ScenarioType.Hill:
                return Translations.GetString(1692);
            case ScenarioType.Forest:
                return Translations.GetString(1693);

            case ScenarioType.Mountain_Pass:
                return Translations.GetString(1234);
            case ScenarioType.Plantation:
                return Translations.GetString(1235);
            case ScenarioType.Treasure_Hunt:
                return Translations.GetString(1236);
            case ScenarioType.A_Long_Route:
                return Translations.GetString(1237);
            case ScenarioType.Crossroads:
                return Translations.GetString(1238);
            case ScenarioType.Territory:
                return Translations.GetString(1239);
            case ScenarioType.Scarce_Land:
                return Translations.GetString(1240);
            case ScenarioType.Caverns:
                return Translations.GetString(1241);
            case ScenarioType.Advantageous:
                return Translations.GetString(1242);
            case ScenarioType.Crater:
                return Translations.GetString(1243);
            case ScenarioType.Two_Paths:
                return Translations.GetString(1244);
            case ScenarioType.Enemy_Camp:
                return Translations.GetString(1245);
            case ScenarioType.Suicide_Mission:
                return Translations.GetString(1246);
            case ScenarioType.Overkill:
                return Translations.GetString(1247);
            default:
                return Translations.GetString(1);
        }
    }

    /// <summary>
    /// Draws from a band of scenario indices that widens with level. Below level 5 the top is
    /// Forest; from level 5 the top is Caverns. The loop then raises the top to each later scenario
    /// whose threshold the level reaches, stopping at the first one it misses. Above level 7 the
    /// bottom rises to Territory. Example: level 11 gives a minimum of 4; the loop accepts index 7
    /// (threshold 8) and index 8 (threshold 11), then stops at index 9 (threshold 12), so the call
    /// is Range(4, 9).
    /// </summary>
    public static ScenarioType GetRandomScenario(int level) {
        int scenario = 0;
        int maxScenarioLevel = level >= 5 ? (int)ScenarioType.Caverns : (int)ScenarioType.Forest;
        int minScenarioLevel = level > 7 ? (int)ScenarioType.Territory : 0;

        for (int i = (int)ScenarioType.Caverns; i < scenarioXPBonuses.Length; i++) {
            if (level >= scenarioXPBonuses[i]) {
                maxScenarioLevel = i;
            } else {
                break;
            }
        }

        scenario = JalririaRandom.Range(minScenarioLevel, maxScenarioLevel + 1);

        return (ScenarioType)scenario;
    }

    /// <summary>
    /// There is no bounds check: this expects a ScenarioType ordinal, and an index outside 0–16
    /// throws IndexOutOfRangeException.
    /// </summary>
    public static int GetScenarioBonus(int scenarioIndex) {
        return scenarioXPBonuses[scenarioIndex];
    }

    private static bool isDoneScenario(int index) {
        return true;
    }

    /* LAYOUTS */
    public static string GetLayout(ScenarioType scenario) {
        // Every named ScenarioType has a case, so the exception below is reached only for integers
        // cast to ScenarioType that lie outside the enum.
        switch (scenario) {
            case ScenarioType.Bridge:
                return "E0N0S2N0E0E0R1N0N0E0E0D0N0D0E0E0N0R2N0E0E0R1S1R1E0";
            case ScenarioType.Hill:
                return "E0N0S2N0E0N0R1N0R1N0N0N0D0N0N0N0R2R1R2N0E0N0S1N0E0";
            case ScenarioType.Forest:
                return "E0N0S2N0E0R1R1N0D0E0N0N0N0N0N0E0D0R1N0R1E0N0S1R2E0";

            case ScenarioType.Mountain_Pass:
            return "E0R2S2R2E0E0R1N0R1E0E0D0N0D0E0E0N0R1N0E0R1R1S1R1R1";
            case ScenarioType.Plantation:
                return "N0N0S2N0N0N0R1R1R1N0N0R1R1R1N0N0R1R1R1N0N0N0S1N0N0";
            case ScenarioType.Treasure_Hunt:
                return "S2N0D0N0E0N0R1N0N0N0N0N0N0N0R2N0R1N0N0N0S1N0D0N0E0";
            case ScenarioType.Advantageous:
                return "E0N0S2N0E0E0R2N0R2E0R1N0N0N0R1E0R1N0R1E0E0N0S1N0E0";
            case ScenarioType.Scarce_Land:
                return "E0R1S2R1E0N0N0N0N0N0N0N0N0N0N0N0N0N0N0N0R1N0S1N0R1";
            case ScenarioType.Enemy_Camp:
                return "E0R2S2R2E0N0D0D0D0N0N0N0N0N0N0N0R1N0R1N0E0N0S1N0E0";
            case ScenarioType.Crater:
                return "E0N0R2E0E0E0S2D0N0E0R2N0R1N0R1E0D0N0S1E0E0E0R1N0E0";
            case ScenarioType.A_Long_Route:
                return "E0E0S2R2N0E0R2N0R2N0R1D0R1D0R1N0R1N0R1E0N0R1S1E0E0";
            case ScenarioType.Two_Paths:
                return "E0N0S2R2E0N0R1N0N0N0D0N0N0N0D0N0N0N0R2N0E0R1S1N0E0";
            case ScenarioType.Crossroads:
                return "E0N0S2N0E0N0N0R1N0N0R1R1D0R1R1N0N0R1N0N0E0N0S1N0E0";
            case ScenarioType.Territory:
                return "E0N0N0S2E0R1D0N0N0R1R1N0N0N0R1R1N0N0D0R1E0S1N0N0E0";
            case ScenarioType.Suicide_Mission:
                return "E0N0S2N0E0R2R1R1R1R2D0N0N0N0D0R1N0N0N0R1E0R1S1R1E0";
            case ScenarioType.Overkill:
                return "E0R2S2R2E0R1D0N0D0R1N0N0N0N0N0N0N0N0N0N0E0N0S1N0E0";
            case ScenarioType.Caverns:
                return "E0N0S2R2E0R1N0N0N0R1E0N0N0N0E0R1N0N0N0R1E0R1S1N0E0";
        }

        throw new System.Exception("Invalid level layout requested!");
    }
}
