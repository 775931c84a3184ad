/// <summary>
/// Holds single-player progression numbers. XPRequirement(level) is 500·level·(level+1), so 1000 XP
/// ends level 1 and 3000 ends level 2. GetLevelWithXP returns the first level whose requirement
/// exceeds the XP (2500 gives 2), capped at SP_MAX_LEVEL. The ref GotLevelUp applies that to oldXP,
/// then tests newXP against that level's requirement. Beating a level-10 enemy gives
/// ((10−1)·4+100)·7 = 952 XP, or 1190 when advanced AI applies.
/// </summary>
public static class SPConfig {
    public const int SP_MAX_LEVEL = 150;
    public const int SP_MAX_SELECTABLE_ENEMIES = 4;

    public const int SP_SCENARIO_BONUS_EXPERIENCE_GAIN_MULTIPLIER = 15;
    public const int SP_XP_POINTS_FOR_DEFEAT = 50;
    public const int SP_XP_POINTS_FOR_FORFEIT = 0;

    public static int XPRequirement(int level) {
        return (level + 1) * 500 * level;
    }

    public static int GetLevelWithXP(int xp) {
        int level = SP_MAX_LEVEL;
        for (int i = 1; i <= SP_MAX_LEVEL; i++) {
            if (xp < XPRequirement(i)) {
                level = i;
                break;
            }
        }

        return level;
    }

    public static bool GotLevelUp(int oldXP, int newXP, int level) {
        if (newXP >= XPRequirement(level)) {
            return true;
        }

        return false;
    }

    public static bool GotLevelUp(int oldXP, int newXP, ref int level) {
        level = GetLevelWithXP(oldXP);
        return GotLevelUp(oldXP, newXP, level);
    }

    public static int XpFromWinning(int enemyLevel) {
        bool useAdvancedAI = enemyLevel >= 10 && SaveManager.GetUseAdvancedAI();

        return (int)(((enemyLevel - 1) * 4 + 100) * 7 * (useAdvancedAI ? 1.25f : 1));
    }
}
