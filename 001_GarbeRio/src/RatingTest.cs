/*
 * Runs a manual test screen for the server's rating calculator: both players start at a rating of
 * 1500, RD 300 and deck RD 50, and every GUI pass shows these six fields for editing. The buttons
 * run one or ten rating updates for the chosen winner, restore the defaults, or log how much P1's
 * shown rating would change after a win or a loss. Every update writes back into the same fields
 * through ref arguments, so each result is the input to the next calculation.
 */
using UnityEngine;
using GarbeRio.Extraordinaries.Server;

public class RatingTest : MonoBehaviour {
	double p1Rating;
	double p1RD;
	double p1DeckRD;
	double p2Rating;
	double p2RD;
	double p2DeckRD;
	/// <summary>
	/// 0 picks Left (P1) as the winner and 1 picks Right (P2); these are the index values from the
	/// two-button SelectionGrid.
	/// </summary>
	int selectedWinner;

	// Use this for initialization
	void Start () {
		Reset();
	}
	
	void OnGUI()
	{
		GUILayout.BeginHorizontal();

		GUILayout.BeginVertical();

		GUILayout.Label("P1 Rating");
		// Text that cannot be read as a number leaves the previous value in place.
		p1Rating = ParseField(GUILayout.TextField(p1Rating.ToString()), p1Rating);

		GUILayout.Label("P1 RD");
		p1RD = ParseField(GUILayout.TextField(p1RD.ToString()), p1RD);

		GUILayout.Label("P1 Deck RD");
		p1DeckRD = ParseField(GUILayout.TextField(p1DeckRD.ToString()), p1DeckRD);

		GUILayout.EndVertical();


		GUILayout.BeginVertical();

		GUILayout.Label("P2 Rating");
		p2Rating = ParseField(GUILayout.TextField(p2Rating.ToString()), p2Rating);

		GUILayout.Label("P2 RD");
		p2RD = ParseField(GUILayout.TextField(p2RD.ToString()), p2RD);

		GUILayout.Label("P2 Deck RD");
		p2DeckRD = ParseField(GUILayout.TextField(p2DeckRD.ToString()), p2DeckRD);

		GUILayout.EndVertical();

		GUILayout.EndHorizontal();

		GUILayout.BeginVertical();
		GUILayout.Label("Winner in next match");
		selectedWinner = GUILayout.SelectionGrid(selectedWinner, new string[] {"Left", "Right"}, 2);
		GUILayout.EndVertical();

		GUILayout.BeginHorizontal();
		if(GUILayout.Button("Calculate"))
		{
			CalculateRatings();
		}
		if(GUILayout.Button("10X"))
		{
			RepeatCalculation(10);
		}
		GUILayout.EndHorizontal();
		
		if(GUILayout.Button("Reset"))
		{
			Reset();
		}

		if(GUILayout.Button("How much will p1 rating change?"))
		{
			RatingCalculatorTest.RatingsResult p1RatingsWin, p1RatingsLoss;
			RatingCalculatorTest.GetPotentialRatings(p1Rating, p1RD, p1DeckRD, p2Rating, p2RD, p2DeckRD, out p1RatingsWin, out p1RatingsLoss);

			// Win-case rating minus RD; for the defaults this is 1500 - 300 = 1200 before any
			// change.
			int oldOffscreenRating = (int)(p1RatingsWin.p1Rating - p1RatingsWin.p1RD);

			//Make sure this works for the algorithm.
			p1RatingsWin.p1Rating = RatingCalculatorTest.GetRealRating(p1RatingsWin.p1Rating, p1RatingsWin.p1RD);
			p1RatingsLoss.p1Rating = RatingCalculatorTest.GetRealRating(p1RatingsLoss.p1Rating, p1RatingsLoss.p1RD);

			//Make this work for the user.
			p1RatingsWin.p1Rating = (p1RatingsWin.p1Rating - (p1Rating - p1RD));
			p1RatingsLoss.p1Rating = (p1RatingsLoss.p1Rating - (p1Rating - p1RD));

			// Floors before the int cast, so a negative change such as -12.4 logs as -13 and not
			// -12.
			Debug.Log("P1 Rank will change by: " + (int)(System.Math.Floor(p1RatingsWin.p1Rating)));
			Debug.Log("P1 Rank will change by: " + (int)(System.Math.Floor(p1RatingsLoss.p1Rating)));
			Debug.Log("Real rating is: " + oldOffscreenRating);
		}
	}
	
	/// <summary>
	/// double.TryParse with no culture argument reads the text with the current culture's number
	/// format.
	/// </summary>
	private double ParseField(string text, double current)
	{
		double value;
		return double.TryParse(text, out value) ? value : current;
	}

	/// <summary>
	/// Each pass starts from the values the previous pass wrote back, so ten clicks' worth of
	/// updates build on one another.
	/// </summary>
	void RepeatCalculation(int times)
	{
		for(int i = 0; i < times; i++)
		{
			CalculateRatings();
		}
	}

	void CalculateRatings()
	{
		// The winner's three values always go in the first three ref slots; picking Right just
		// swaps the argument order, so one call covers both outcomes.
		if(selectedWinner == 0)
		{
			RatingCalculatorTest.UpdateRatings(ref p1Rating, ref p1RD, ref p1DeckRD, ref p2Rating, ref p2RD, ref p2DeckRD);
		}
		else
		{
			RatingCalculatorTest.UpdateRatings(ref p2Rating, ref p2RD, ref p2DeckRD, ref p1Rating, ref p1RD, ref p1DeckRD);
		}
	}

	void Reset()
	{
		p1Rating = 1500d;
		p1RD = 300d;
		p1DeckRD = 50d;
		p2Rating = 1500d;
		p2RD = 300d;
		p2DeckRD = 50d;
	}
}
