/*
 * Keeps the first instance alive across scene loads; each later copy deactivates and destroys its
 * own object.
 */
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour
{
	private
	static
	DontDestroyOnLoad instance;
	
	private
	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else if (this != instance)
		{
			gameObject.SetActive(false);
			Destroy(gameObject);
		}
	}
	
}
