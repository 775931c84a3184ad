using GarbeRio.Extraordinaries.Server;

namespace GarbeRio.Extraordinaries.Server {


/// <summary>
/// Calculates player rating changes.
/// Based on Glicko-2 systems variables, calculations... (http://en.wikipedia.org/wiki/Glicko_rating_system)
/// </summary>
public static class RatingCalculatorTest {
	
	private const double PLAYER_MAX_RATING_CHANGE = 150;
	private const double PLAYER_MIN_RATING_CHANGE = 1;
	
	private const double PLAYER_MIN_RD = 30;
	private const double PLAYER_MAX_RD = 300;
	
	private const double DECK_MAX_RD = 50;
	private const double DECK_MIN_RD = 0;
	
	private const double AI_RATING = 1300;
	private const double AI_RD = 100;
	
    /// <summary>
    /// The value ln(10)/400, used by the Glicko formulas for the rating scale.
    /// </summary>
    private const double q = 0.0057565;

	/// <summary>
	/// Calculates the new ratings, rating deviation, deck ratings deviation for a player
	/// </summary>
	/// <param name="winnerRating">
	/// Winner player rating
	/// </param>
	/// <param name="winnerRD">
	/// Winner player rating deviation
	/// </param>
	/// <param name="winnerDeckRD">
	/// Winner player deck rating deviation
	/// </param>
	/// <param name="loserRating">
	/// Loser player rating
	/// </param>
	/// <param name="loserRD">
	/// Loser player rating deviation
	/// </param>
	/// <param name="loserDeckRD">
	/// Loser player deck rating deviation
	/// </param>
	/// <returns>
	/// Always returns true. Values in params will be changed into new values.
	/// Floor the rating after doing these calculations
	/// </returns>
	public static bool UpdateRatings(ref double winnerRating, 
									 ref double winnerRD,
									 ref double winnerDeckRD,
									 ref double loserRating, 
									 ref double loserRD,
									 ref double loserDeckRD)
	{
		double newWinnerRating;
		double newWinnerRD;
		double newWinnerDeckRD;
		
		double newLoserRating;
		double newLoserRD;
		double newLoserDeckRD;
		
		CalculateNewRatings(winnerRating, winnerRD,winnerDeckRD, loserRating,loserRD,loserDeckRD, out newWinnerRating,out newWinnerRD,out newWinnerDeckRD, out newLoserRating,out newLoserRD,out newLoserDeckRD);
		
		UnityEngine.Debug.Log("Winner rating was: " + winnerRating + " is now: " + newWinnerRating);
		UnityEngine.Debug.Log("Loser rating was: " + loserRating + " is now: " + newLoserRating);
		
		UnityEngine.Debug.Log("Winner RD was: " + winnerRD + " is now: " + newWinnerRD);		
		UnityEngine.Debug.Log("Loser RD was: " + loserRD + " is now: " + newLoserRD);
		
		UnityEngine.Debug.Log("Winner deck RD was: " + winnerDeckRD + " is now: " + newWinnerDeckRD);		
		UnityEngine.Debug.Log("Loser deck RD was: " + loserDeckRD + " is now: " + newLoserDeckRD);
		
		
		winnerRating = newWinnerRating;
		winnerRD = newWinnerRD;
		winnerDeckRD = newWinnerDeckRD;
		loserRating = newLoserRating;
		loserRD	= newLoserRD;
		loserDeckRD = newLoserDeckRD;
		
	    return true;
	}
		
	/// <summary>
	/// Gets real player rating shown in the leaderboards
	/// </summary>
	/// <param name="rawRating">
	/// Player rating
	/// </param>
	/// <param name="ratingsDeviation">
	/// Player rating deviation
	/// </param>
	/// <returns>
	/// Returns real rating, floored
	/// </returns>
	public static int GetRealRating(double rawRating, double ratingsDeviation)
	{
		// The leaderboard shows a conservative rating: the raw value minus the deviation, floored.
		// For example, 1500 and 80.5 give 1419.
		return (int)System.Math.Floor( rawRating - ratingsDeviation);
	}

	/// <summary>
	/// Gets potential ratings beforehand
	/// </summary>
	/// <param name="p1Rating">
	/// Player 1 rating
	/// </param>
	/// <param name="p1RD">
	/// Player 1 rating deviation
	/// </param>
	/// <param name="p1DeckRD">
	/// Player 1 deck rating deviation
	/// </param>
	/// <param name="p2Rating">
	/// Player 2 rating
	/// </param>
	/// <param name="p2RD">
	/// Player 2 rating deviation
	/// </param>
	/// <param name="p2DeckRD">
	/// Player 2 deck rating deviation
	/// </param>
	/// <param name="p1Won">
	/// RatingsResult object containing new ratings and deviations when player 1 wins
	/// </param>
	/// <param name="p2Won">
	/// RatingsResult object containing new ratings and deviations when player 2 wins
	/// </param>
	/// <remarks>
	/// Use <c>GetRealRating</c> to get the real ratings shown in the leaderboard.
	/// </remarks>
	public static void GetPotentialRatings(double p1Rating, double p1RD, double p1DeckRD, double p2Rating, double p2RD, double p2DeckRD, out RatingsResult p1Won, out RatingsResult p2Won)
	{
		// Runs the calculation for each possible winner. The deck deviations (a and b) are thrown
		// away; only player values are returned.
		p1Won = new RatingsResult();
		p2Won = new RatingsResult();
		double a;
		double b;
		CalculateNewRatings(p1Rating,p1RD,p1DeckRD,p2Rating,p2RD,p2DeckRD,
							out p1Won.p1Rating,out p1Won.p1RD,out a,
							out p1Won.p2Rating,out p1Won.p2RD,out b);
		CalculateNewRatings(p2Rating,p2RD,p2DeckRD,p1Rating,p1RD,p1DeckRD,
							out p2Won.p2Rating,out p2Won.p2RD,out a,
							out p2Won.p1Rating,out p2Won.p1RD,out b);
	}

	/// <summary>
	/// Calculates the new ratings, rating deviation, deck ratings deviation for a player
	/// </summary>
	/// <param name="winnerRating">
	/// Winner player rating
	/// </param>
	/// <param name="winnerRD">
	/// Winner player rating deviation
	/// </param>
	/// <param name="winnerDeckRD">
	/// Winner player deck rating deviation
	/// </param>
	/// <param name="loserRating">
	/// Loser player rating
	/// </param>
	/// <param name="loserRD">
	/// Loser player rating deviation
	/// </param>
	/// <param name="loserDeckRD">
	/// Loser player deck rating deviation
	/// </param>
	/// <param name="newWinnerRating">
	/// Winner player NEW rating
	/// </param>
	/// <param name="newWinnerRD">
	/// Winner player NEW rating deviation
	/// </param>
	/// <param name="newWinnerDeckRD">
	/// Winner player NEW deck rating deviation
	/// </param>
	/// <param name="newLoserRating">
	/// Loser player NEW rating
	/// </param>
	/// <param name="newLoserRD">
	/// Loser player NEW rating deviation
	/// </param>
	/// <param name="newLoserDeckRD">
	/// Loser player NEW deck rating deviation
	/// </param>
	/// <remarks>
	/// Remember to floor the ratings if they are supposed to be visible to everyone.
	/// </remarks>
    private static void CalculateNewRatings(double winnerRating, double winnerRD, double winnerDeckRD, double loserRating, double loserRD, double loserDeckRD, out double newWinnerRating, out double newWinnerRD, out double newWinnerDeckRD, out double newLoserRating, out double newLoserRD, out double newLoserDeckRD)
    {		
		
		// The deck deviation is added to the player deviation, so deck uncertainty widens the
		// spread used for both ratings and player RD.
		winnerRD += winnerDeckRD;
		loserRD += loserDeckRD;
		
		
		newWinnerRating = newRating(winnerRating,winnerRD, loserRating,loserRD, 1);
		newLoserRating = newRating(loserRating,loserRD, winnerRating,winnerRD, 0);
	
		double newWinnerRDOnlyPlayer;
		newWinnerRDOnlyPlayer = newRD(winnerRating, winnerRD, loserRating, loserRD);
		
		
		double newLoserRDOnlyPlayer;
		newLoserRDOnlyPlayer = newRD(loserRating, loserRD, winnerRating, winnerRD);
		
		
		
		
		// The deck share is taken back out, so the stored player RD excludes deck uncertainty.
		newWinnerRD = newWinnerRDOnlyPlayer - winnerDeckRD;
		newLoserRD = newLoserRDOnlyPlayer - loserDeckRD;
		
		// Deck deviations are updated on their own, using only deck RDs against the player
		// ratings.
		newWinnerDeckRD = newRD(winnerRating, winnerDeckRD, loserRating, loserDeckRD);

		newLoserDeckRD = newRD(loserRating, loserDeckRD, winnerRating, winnerDeckRD);
		
		
		// min & max values
		Clamp(ref newWinnerRD, PLAYER_MAX_RD, PLAYER_MIN_RD);
		Clamp(ref newLoserRD, PLAYER_MAX_RD, PLAYER_MIN_RD);
		Clamp(ref newWinnerDeckRD, DECK_MAX_RD, DECK_MIN_RD);
		Clamp(ref newLoserDeckRD, DECK_MAX_RD, DECK_MIN_RD);
	
		
		// Cap max rating change to something reasonable
		// Also get min rating change from calculations
		
		double winnerChange = newWinnerRating-winnerRating;
		double loserChange = newLoserRating-loserRating;
		
		// sign for the max change
		int signWinner = (winnerChange < 0) ? (-1) : (1);
		int signLoser = (loserChange < 0) ? (-1) : (1);
		
		
		// positive change only
		winnerChange = System.Math.Abs(winnerChange);
		loserChange = System.Math.Abs(loserChange);
		
		// calculate ranges
		Clamp(ref winnerChange, PLAYER_MAX_RATING_CHANGE, PLAYER_MIN_RATING_CHANGE);
		Clamp(ref loserChange, PLAYER_MAX_RATING_CHANGE, PLAYER_MIN_RATING_CHANGE);
		
		// Add sign for possible max change
		winnerChange *= signWinner;
		loserChange *= signLoser;
		
		newWinnerRating = winnerRating + winnerChange;
		newLoserRating = loserRating + loserChange;
    }
	
	
 

    //
    // Calculate the new rating
    // r - Player rating
    // RD - Ratings deviation
    // oR - Opponent rating
    // oRD - Opponents rating deviation
    // result - Is a winning or losing match?
    //
    private static double newRating(double r, double RD, double oR, double oRD, double result)
    {
        double D2 = D_squared(r, RD, oR,oRD);
        double g = G(oRD);
        double e = E(r, oR, oRD);
        double AE = q / (
			( 1/(RD*RD) )  
			+
			( 1/D2 ));
        // Glicko update: the rating moves by q / (1/RD² + 1/d²) · g · (result - expected). A win
        // is 1, a loss 0.
        return r + (AE * g)* (result - e);
    }



    //
    // Calculate the new RD
    //
    private static double newRD(double r, double RD, double oR, double oRD)
    {
        double D2 = D_squared(r, RD, oR, oRD);
		
		// New deviation = sqrt(1 / (1/RD² + 1/d²)). It always shrinks below RD; the clamps then
		// keep it within bounds.
		double ERD = (1 / (RD * RD) ) + (1 / D2);
        ERD = 1 / ERD;
        ERD = System.Math.Sqrt(ERD);
        return ERD;
    }



    private static double G(double RD)
    {
        // With RD 0 this gives g = 1. Larger opponent RDs lower g and weaken the result's effect.
        double g = (3*q*q*RD*RD)/ (System.Math.PI*System.Math.PI );
        g = System.Math.Sqrt(1 + g);
        return 1 / g;
    }



    private static double E(double r, double oR, double oRD)
    {
        // Expected score. Equal ratings give 0.5; 400 points ahead with g = 1 gives about 0.91.
        double e = -(G(oRD) * (r - oR) / 400);
        e = 1 + System.Math.Pow(10, e);
        return 1 / e;
    }



    private static double D_squared(double r, double RD, double oR , double oRD)
    {
        double g = G(oRD);
        double e = E(r, oR, oRD);
        double d = q * q * g * g * e * (1 - e);
        return 1 / d;
    }
	
	
    //
    // Don't allow out of bounds values for any variables
    //
    private static void Clamp(ref double clampee, double MAX, double MIN)
    {
        if (clampee > MAX)
            clampee = MAX;
        if (clampee < MIN)
            clampee = MIN;
    }
	
	/// <summary>
	/// Player ratings result data
	/// </summary>
	/// <remarks>
	/// Metadata, REMEMBER THIS IS NOT AN OBJECT RECOGNISED
	/// AND STORED IN THE DATABASE.
	/// </remarks>
	public struct RatingsResult
	{
		/// <summary>
		/// Players ratings
		/// </summary>
		public double p1Rating, p2Rating;
		
		/// <summary>
		/// Players ratings deviations
		/// </summary>
		public double p1RD, p2RD;
	};
}
}
