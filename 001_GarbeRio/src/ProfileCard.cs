using UnityEngine;
using GarbeRio.Extraordinaries.Server;

/// <summary>
/// The panel that shows a player's profile.
/// </summary>
public class ProfileCard : MonoBehaviour
{
	private static ProfileCard _instance;

	public static ProfileCard Instance
	{
		get { return _instance; }
	}

	public static bool Visible { get; private set; }

	private void Awake()
	{
		_instance = this;
	}

	public void Show(ProfileInformation info)
	{
		throw new System.NotImplementedException();
	}

	public void Hide()
	{
		throw new System.NotImplementedException();
	}
}
