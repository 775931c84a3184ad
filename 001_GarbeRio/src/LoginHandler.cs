using System.Collections.Generic;
using GarbeRio.Extraordinaries.Server;
using UnityEngine;

/// <summary>
/// Sends the login and registration of the login and register screens to the server.
/// </summary>
public class LoginHandler : MonoBehaviour
{
	string _accountName;
	string _password;
	bool _rememberMe;
	string _email;

	public void Login(string accountName, string password, bool rememberMe)
	{
		_accountName = accountName;
		_password = password;
		_rememberMe = rememberMe;

		MainSupport.facebook_id = null;
		MessageCreator._LogIn(LoginReply, accountName, password);
	}

	void LoginReply(string error)
	{
		if (error != null)
		{
			ShowError(error);
			return;
		}

		if (_rememberMe)
		{
			SaveManager.SetLoginInformation(_accountName, _password);
		}
		else
		{
			SaveManager.CleanLoginInfo();
		}
		LoggedIn();
	}

	/// <summary>
	/// A player already logged in (an account without a password yet) sets its name and password;
	/// anyone else registers a new account and logs in with it.
	/// </summary>
	public void SetUserDetails(string accountName, string password, string email)
	{
		_accountName = accountName;
		_password = password;
		_email = email;

		if (MainSupport.IsLoggedIn())
		{
			MessageCreator._SetPassword(SetUserDetailsReply, accountName, email, password, MainSupport.facebook_id);
		}
		else
		{
			MessageCreator._Register(RegisterReply, email != null ? email : accountName, password);
		}
	}

	void RegisterReply(string error, string account)
	{
		if (error != null)
		{
			ShowError(error);
			return;
		}

		MessageCreator._LogIn(RegisterLoginReply, account, _password);
	}

	void RegisterLoginReply(string error)
	{
		if (error != null)
		{
			ShowError(error);
			return;
		}

		// The account was registered under the e-mail; the name is set afterwards.
		if (_email != null)
		{
			MessageCreator._SetUserName(SetUserDetailsReply, _accountName, _email);
		}
		else
		{
			SetUserDetailsReply(null);
		}
	}

	void SetUserDetailsReply(string error)
	{
		if (error != null)
		{
			ShowError(error);
			return;
		}

		if (_email != null)
		{
			MainSupport.accountName = _email;
		}
		GetComponent<RegisterMenu>().SaveAccountInformation();
		SaveManager.SetPasswordSet(true);
		LoggedIn();
	}

	public void FacebookLogin()
	{
		string userId = FacebookSignIn.SignIn();
		if (userId == null)
		{
			return;
		}

		MainSupport.facebook_id = userId;
		MessageCreator._LogInFacebook(FacebookLoginReply, userId, FacebookSignIn.Email);
	}

	public void FacebookRegistration()
	{
		string userId = FacebookSignIn.SignIn();
		if (userId == null)
		{
			return;
		}

		MainSupport.facebook_id = userId;
		MessageCreator._RegisterFacebook(FacebookRegisterReply, FacebookSignIn.Email, userId);
	}

	void FacebookRegisterReply(string error, string account)
	{
		if (error != null)
		{
			ShowError(error);
			return;
		}

		MessageCreator._LogInFacebook(FacebookLoginReply, MainSupport.facebook_id, FacebookSignIn.Email);
	}

	void FacebookLoginReply(string error)
	{
		if (error != null)
		{
			MainSupport.facebook_id = null;
			ShowError(error);
			return;
		}

		LoggedIn();
	}

	void LoggedIn()
	{
		SaveManager.LoggedOut = false;
		// The main menu reads offlineGame, which is decided from the session when the game is made.
		SinglePlayerGame.ResetState();
		SinglePlayerGame.Init();
		MessageCreator._GetUserInfoAndCards(UserInfoAndCardsReply);
	}

	/// <summary>
	/// The pool and decks go to CardStorage; an account that has not chosen its starter deck yet
	/// chooses it first (DefaultDeckSelection moves on to the main menu).
	/// </summary>
	void UserInfoAndCardsReply(string error, UserInformation userInfo, List<CardCountData> cardPool, List<DeckData> deckList, bool isDefaultDeckChosen, bool isBoosterChosen, int tutorialElite, bool userSkippedTutorial, List<int> tutorialsDone, List<RewardCards> rewardCards, int rankedMatches, int friendMatches, int influenceSpent, bool kickstarterCampaignEnabled, int ongoingDuel)
	{
		if (error != null)
		{
			ShowError(error);
			return;
		}

		CardStorage.Instance.InitializeCards(cardPool, deckList);
		MainSupport.defaultDeckChosen = isDefaultDeckChosen;
		if (!isDefaultDeckChosen)
		{
			Instantiate(Resources.Load("DefaultDeckSelection"));
			return;
		}
		StateMachine.Trigger(SM_EVENTS.Default);
	}

	void ShowError(string error)
	{
		Debug.Log("Login failed: " + error);
		SimplePopup._PopupSmall().Initialize(string.Empty, MainSupport.TranslationFromError(error), true, -40);
	}
}
