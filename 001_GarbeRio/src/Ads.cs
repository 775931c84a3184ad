using UnityEngine;

/// <summary>
/// Stand-in for the ad service: it counts when an ad would be due and shows none.
/// </summary>
public class Ads
{
	private static Ads _instance;

	public bool adsEnabled;
	public int adsShown;

	public static Ads Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new Ads();
			}
			return _instance;
		}
	}

	public void Start(bool enableAds)
	{
		adsEnabled = enableAds;
	}

	public void ShowAdIfNeeded()
	{
		if (!adsEnabled)
		{
			return;
		}
		adsShown++;
		Debug.Log("Ads: an ad would be shown here");
	}
}
