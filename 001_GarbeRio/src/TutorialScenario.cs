/*
 * Pairs a scenario kind with a hero and maps each kind to a fixed board layout string. GetLayout
 * returns a constant string for each of the five named kinds. It throws for any other value.
 */
using GarbeRio.GameEngine;
using System;
using UnityEngine;
using Card = GarbeRio.GameEngine.Card;

public class TutorialScenario
{
    

    /// <summary>
    /// Set once by the constructor, together with hero.
    /// </summary>
    public TutorialScenarioType scenarioType;

    public enum TutorialScenarioType {RULES_1,RULES_2,RULES_3, AI_STARTER, AI_CUSTOM };
    public Hero hero;

    public TutorialScenario(TutorialScenarioType scenarioType,Hero hero)
    {
        this.scenarioType = scenarioType;
        this.hero = hero;
     
    }

    /// <summary>
    /// Each layout is a constant literal, so repeated calls for one kind return equal strings.
    /// </summary>
    public static string GetLayout(TutorialScenarioType scenario)
    {
        switch (scenario)
        {
            case TutorialScenarioType.RULES_1:
                return "E0E0E0E0E0E0E0S2E0E0E0E0N0E0E0E0E0S1E0E0E0E0E0E0E0";

            case TutorialScenarioType.RULES_2:
                return "E0E0S2E0E0E0E0N0E0E0E0D0N0E0E0E0R1N0E0E0E0E0S1E0E0";

            case TutorialScenarioType.RULES_3:
                return "E0E0S2E0E0E0E0N0E0E0E0E0N0E0E0E0E0N0E0E0E0E0S1E0E0";

            case TutorialScenarioType.AI_STARTER:
                return "E0N0S2N0E0E0N0N0N0E0E0N0N0N0E0E0D0R2N0E0E0R1S1R1E0";

            case TutorialScenarioType.AI_CUSTOM:
                return "E0N0S2N0E0N0R1N0R1N0D0N0N0N0D0N0R1N0R1N0E0N0S1N0E0";
            default:
                // Only values cast from integers outside the five members reach this.
                throw new Exception("Invalid level layout requested!");
        }

    }
}
