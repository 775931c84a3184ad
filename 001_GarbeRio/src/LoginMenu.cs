using UnityEngine;

/// <summary>
/// The login form: account name (nick or e-mail), password and remember-me. A remembered login is
/// filled in on start and logged in with.
/// </summary>
public class LoginMenu : MonoBehaviour
{
	[SerializeField]
	UITextField _textFieldAccountName;
	[SerializeField]
	UITextField _textFieldPassword;
	[SerializeField]
	bool _rememberMe = true;

	void Start()
	{
		if (SaveManager.GetLoginRememberMe())
		{
			string accountName = SaveManager.GetLoginAccountName();
			if (!string.IsNullOrEmpty(accountName))
			{
				_textFieldAccountName.Text = accountName;
				_textFieldPassword.Text = SaveManager.GetLoginPassword();

				// A remembered login goes in by itself, unless the player has just logged out.
				if (!SaveManager.LoggedOut)
				{
					GetComponent<LoginHandler>().Login(AccountName(), Password(), RememberMe());
				}
			}
		}
	}

	public string AccountName()
	{
		return _textFieldAccountName.Text;
	}

	public string Password()
	{
		return _textFieldPassword.Text;
	}

	public bool RememberMe()
	{
		return _rememberMe;
	}

	/// <summary>
	/// Plays without a session: no request reaches the server until the next login.
	/// </summary>
	public static void StartOfflineMode()
	{
		ConnectionManager.ResetSession();
		ConnectionManager.Instance.disableConnections = true;
		SinglePlayerGame.ResetState();
		SinglePlayerGame.Init();
		StateMachine.ChangeState(STATES.MainMenu);
	}
}
