using UnityEngine;

public class DisableOnDesktop : MonoBehaviour
{
	/// <summary>
	/// When not on a mobile platform, deactivates its object as soon as it wakes, so none of that object's scripts keep running.
	/// </summary>
	void Awake ()
	{
		if (!Application.isMobilePlatform)
			gameObject.SetActive (false);
	}
}
