using UnityEngine;

/// <summary>
/// Stand-in for the ad service: it logs when an ad would be due and shows none.
/// </summary>
public class Ads
{
	private static Ads _instance;

	private bool adsEnabled;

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
			Debug.Log("Ads: ads are off, no ad is shown");
			return;
		}
		Debug.Log("Ads: an ad would be shown here");
	}
}
