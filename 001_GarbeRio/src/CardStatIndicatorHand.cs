/*
 * Reuses the shared card stat indicator behaviour unchanged, adding no members.
 */
using GarbeRio.GameEngine;
using UnityEngine;

public class CardStatIndicatorHand : CardStatIndicatorCommon 
{
	
}
