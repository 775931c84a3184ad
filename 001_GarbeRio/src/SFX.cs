/// <summary>
/// Names the game's sound effects, with None as the default zero value.
/// </summary>
public enum SFX
{
	None,
	SelectUnit,
	ButtonPressed,
	BattleBegin,
	TurnStart,
	Timer,
	WinningCoda,
	ConquerEmpty,
	GainResources,
	GainDominance,
	ZoomOnCard
}
