using UnityEngine;

public class DisableOnDesktop : MonoBehaviour
{
	/// <summary>
	/// Deactivates its object as soon as it wakes, so none of that object's scripts keep running.
	/// </summary>
	void Awake ()
	{
		gameObject.SetActive (false);
	}
}
