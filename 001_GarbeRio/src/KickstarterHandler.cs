using UnityEngine;

public static class KickstarterHandler
{
	public static string kickstarterURL = "http://www.game-site.example/kickstarter/";

	/// <summary>
	/// Opens the campaign page. The first visit asks the server for the visitor's reward.
	/// </summary>
	public static void KickstarterLinkPressed()
	{
		MainSupport.OpenURL(kickstarterURL);

		if (!SaveManager.VisitedKickstarter)
		{
			SaveManager.VisitedKickstarter = true;
			MessageCreator._GiveKickstarterReward(KickstarterRewardGiven);
		}
	}

	private static void KickstarterRewardGiven(string error)
	{
		if (error != null)
		{
			Debug.LogError("Kickstarter reward: " + error);
		}
	}
}
