/*
 * Sets up the main menu each time this component starts. It lays out the menu buttons, then takes
 * one of two paths: offline mode greys out the online-only items and may show a notice, while
 * online mode picks between the login and register buttons, fetches the player's account details
 * and may show an e-mail or register reminder. The answer to a reminder popup comes back through
 * PopupDelegate or PopupDelegateRegister, which report an event and can switch that reminder off
 * in the save data. Static flags on MainSupport keep each popup from reappearing while they stay
 * set. Whether the play submenu is open is stored on the MainMenu state object, so Start can
 * reopen it and ShowPlayMenu and ShowMainMenu keep that flag in step with the panels.
 */
using System.Text;
using UnityEngine;

public class MainMenuManager : MonoBehaviour
{

    /// <summary>
    /// Panels are brought in by name, so this manager must hold panels named "Play" and "Main".
    /// </summary>
    public UIPanelManager panelManager;

    public GameObject gamesloadDialogPrefab;  

    [SerializeField]
    private UIButton _playButton;

    [SerializeField]
    private UIButton _optionsButton;

    [SerializeField]
    private UIButton _deckManagerButton;

    [SerializeField]
    private UIButton _newsButton;

    [SerializeField]
    private UIButton _shopButton;

	[SerializeField]
	private UIButton _loginButton;

    [SerializeField]
    private UIButton _registerButton;

    [SerializeField]
    private NewsView _newsView;   

    [SerializeField]
    private UIButton _kickstarterButton;

    public NewsView NewsView
    {
        get
        {
            return _newsView;
        }
    }

    void Start()
    {
		// Places news, shop and deck manager in one row at y = -4, 8 units apart (x = -8, 0, 8).
		_newsButton.transform.localPosition = new Vector3(-8, -4, 0);
		_shopButton.transform.localPosition = new Vector3(0, -4, 0);
		_deckManagerButton.transform.localPosition = new Vector3(8, -4, 0);

        if (SinglePlayerGame.offlineGame)
        {
            ExtensionMethods.FindByName(transform, "RegisterButton").gameObject.SetActive(false);

            Debug.Log("Offline");

            // The flag is static, so the offline notice appears only once and not on every return
            // to the menu.
            if(!MainSupport.offlinePopupShown)
            {
                MainSupport.offlinePopupShown = true;

                string message = Translations.GetString(1790);

                // On a fresh install a second translated paragraph is added below the first,
                // separated by a newline.
                if(SaveManager.IsFreshInstall())
                {
                    message += "\n" + Translations.GetString(1791);
                }

                SimplePopup._PopupSmall().Initialize(Translations.GetString(1164),message,true,-40);
            }

            // Offline, only Play and Options stay usable; the other three are greyed and disabled.
            SetMenuItemState(_playButton, true);
            SetMenuItemState(_optionsButton, true);
            SetMenuItemState(_deckManagerButton, false);
            SetMenuItemState(_shopButton, false);
            SetMenuItemState(_newsButton, false);

            // The label is changed only when the login button is actually visible in the
            // hierarchy.
            if(_loginButton.gameObject.activeInHierarchy)
            {
                _loginButton.gameObject.GetComponentInChildren<SpriteText>().Text = Translations.GetString(1631);
            }
        }
        else
        {
            // Exactly one of register and login is shown, depending on whether a password has been
            // saved.
            if (!SaveManager.GetPasswordSet())
            {
                _registerButton.gameObject.SetActive(true);
                _loginButton.gameObject.SetActive(false);
            }
            else
            {
                _registerButton.gameObject.SetActive(false);
                _loginButton.gameObject.SetActive(true);
            }            

            SetMenuItemState(_shopButton, true);

            // The friends overlay starts once the player's own id and name (an account with no name goes by
            // its e-mail) are known; with a session the experience is the server's, unless a match's gain
            // is still being added to it.
            MessageCreator._GetUserInformation((error, userId, email, username, rating, deviation, wins, losses, influence, experience, referralCode, rewardCards) =>
            {
                if (!XPManager.Instance.waitingForRewardResults)
                    XPManager.Instance.SetExperienceFromSave(experience);
                MainSupport.userId = userId;
                MainSupport.playerNick = username ?? email;
                MainSupport.referralCode = referralCode;
                FriendsOverlay.Instance.Init(Resources.Load("FriendsOverlay") as GameObject);
            });

            // The e-mail reminder needs all four conditions: a saved password, an account name
            // that fails the e-mail format check (a null name is checked as empty), no earlier
            // showing, and the reminder still enabled. Otherwise, a player with no password gets
            // the register reminder under similar conditions.
            if(SaveManager.GetPasswordSet() && !Validation._EmailFormat(MainSupport.AccountName ?? string.Empty) && !MainSupport.emailPopupShown && SaveManager.GetEmailReminder())
            {
                SimplePopup popup = SimplePopup._PopupSmall();

                string message = Translations.GetString(1697); 

                popup.Initialize(new DelegatePopup(PopupDelegate),string.Empty,
                    message,true,-49,true,"OK",true,Translations.GetString(1785),true,true);
                
                // These overrides come after Initialize: the Yes label is replaced, the No button
                // moves to x = -5, and the message moves to y = 4.3, with their other coordinates
                // kept.
                popup.ButtonYesText.Text = Translations.GetString(1430);
                Vector3 noPosition = popup.ButtonNo.transform.localPosition;
                Vector3 msgPosition = popup.Message.transform.localPosition;
                popup.ButtonNo.transform.localPosition = new Vector3(-5f,noPosition.y,noPosition.z); 
                popup.Message.transform.localPosition = new Vector3(msgPosition.x,4.3f,msgPosition.z); 

                MainSupport.emailPopupShown = true;
            }
            else if(!SaveManager.GetPasswordSet() && SaveManager.GetRegisterReminder() && !MainSupport.registerPopupShown)
            {
                SimplePopup popup = SimplePopup._PopupSmall();

                string message = Translations.GetString(1786); 

                popup.Initialize(new DelegatePopup(PopupDelegateRegister),string.Empty,
                    message,true,-49,true,"OK",true,Translations.GetString(1785),true,true);

                popup.ButtonYesText.Text = Translations.GetString(1430);
                Vector3 noPosition = popup.ButtonNo.transform.localPosition;
                Vector3 msgPosition = popup.Message.transform.localPosition;
                popup.ButtonNo.transform.localPosition = new Vector3(-5f,noPosition.y,noPosition.z); 
                popup.Message.transform.localPosition = new Vector3(msgPosition.x,4.3f,msgPosition.z); 

                MainSupport.registerPopupShown = true;
            }
        }
        
        // Runs in both modes, so the login button is always left enabled.
        SetMenuItemState(_loginButton, true);

        AwardRetention();

        // Reopens the play submenu when the state object says it was open, so returning to this
        // scene restores it.
        if (StateMachine.CurrentStateObject<MainMenu>().showingPlayMenu)
        {
            ShowPlayMenu();
        }        
        
        // The exit button is found by its path under this transform and destroyed on every start.
        GameObject obj = transform.FindChild("Main/ExitGameButton").gameObject;
        Destroy(obj);
    }

    private void PopupDelegate(bool result)
    {
        // A false result turns the e-mail reminder off in the save data, so the check in Start
        // suppresses it from then on.
        if(!result)
        {
            EventReporter.ReportEvent("EMAIL_REMINDER_SCREEN_DONT_REMIND");
            SaveManager.SetEmailReminder(false);
        }
        else
        {
            EventReporter.ReportEvent("EMAIL_REMINDER_SCREEN_OK");   
        }
    }

    private void PopupDelegateRegister(bool result)
    {
        // A false result turns the register reminder off in the save data.
        if(!result)
        {
            EventReporter.ReportEvent("REGISTER_REMINDER_SCREEN_DONT_REMIND");
            SaveManager.SetRegisterReminder(false);
        }
        else
        {
            EventReporter.ReportEvent("EMAIL_REMINDER_SCREEN_OK");   
        }
    }
    
    private void AwardRetention()
    {
        // The server's reply is handled by AwardRetentionReply.
        MessageCreator._GetAccountCreatedMessage(AwardRetentionReply);
    }
    
    private void AwardRetentionReply(string error, int creationDate)
    {
        // A null error means success; creationDate is logged as a count of days.
        if (error == null)
        {
            Debug.Log("Account created " + creationDate + " days ago.");
        }
        else
        {
            Debug.LogWarning("Could not received account creation date: " + error);
        }
    }
       
    /// <summary>
    /// Besides setting the button's control state, it tints the first SpriteText and PackedSprite
    /// found under the button grey when disabled and white when enabled; a missing text or icon is
    /// skipped.
    /// </summary>
    public static void SetMenuItemState(UIButton item, bool enabled)
    {                
        item.SetControlState(!enabled ? UIButton.CONTROL_STATE.DISABLED : UIButton.CONTROL_STATE.NORMAL);

        SpriteText text = item.gameObject.GetComponentInChildren<SpriteText>();
        if (text != null)
        {
            text.SetColor(!enabled ? Color.gray : Color.white);
        }

        PackedSprite icon = item.gameObject.GetComponentInChildren<PackedSprite>();
        if (icon != null)
        {
            icon.SetColor(!enabled ? Color.gray : Color.white);
        }
    }

	public void ShowPlayMenu()
	{
		// Shows the Play panel at once, with no transition, and records the choice so Start can
		// restore it.
		panelManager.BringInImmediate("Play");
		StateMachine.CurrentStateObject<MainMenu>().showingPlayMenu = true;
	}
	
	public void ShowMainMenu()
	{
        // Dismisses the current panel forwards before bringing in Main, then clears the flag that
        // Start reads.
        panelManager.Dismiss(UIPanelManager.MENU_DIRECTION.Forwards);
		panelManager.BringIn("Main");
		StateMachine.CurrentStateObject<MainMenu>().showingPlayMenu = false;
	}

    public bool IsShowingSubMenu
    {
        get
        {
            // Reads the stored flag from the state object rather than asking the panel manager.
            return StateMachine.CurrentStateObject<MainMenu>().showingPlayMenu;
        }
    }
}
