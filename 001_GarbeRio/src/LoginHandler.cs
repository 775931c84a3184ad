using UnityEngine;

/// <summary>
/// Sends the login and registration of the login and register screens to the server.
/// </summary>
public class LoginHandler : MonoBehaviour
{
	public void Login(string accountName, string password, bool rememberMe)
	{
		throw new System.NotImplementedException();
	}

	public void SetUserDetails(string accountName, string password, string email)
	{
		throw new System.NotImplementedException();
	}

	public void FacebookLogin()
	{
		throw new System.NotImplementedException();
	}

	public void FacebookRegistration()
	{
		throw new System.NotImplementedException();
	}
}
