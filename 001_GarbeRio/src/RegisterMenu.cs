/*
 * Runs an account registration form. Each edit to the four text fields revalidates the whole form,
 * enables or disables the register and Facebook buttons, and tints any failing labels. Start
 * prefills the name and email from MainSupport, and SaveAccountInformation stores the entered name
 * and password. Update adds keyboard shortcuts: Enter presses the register button and Tab moves
 * focus through the fields.
 */
using System;
using UnityEngine;
using GarbeRio.Extraordinaries.Server;

public class RegisterMenu : MonoBehaviour 
{
	[SerializeField]
	UITextField _textFieldAccountName;
	[SerializeField]
	UITextField _textFieldPassword;
	[SerializeField]
	UITextField _textFieldPasswordVerify;
	[SerializeField]
	UITextField _textFieldEmail;

	[SerializeField]
	SpriteText _labelUsername;
	[SerializeField]
	SpriteText _labelEmail;
	[SerializeField]
	SpriteText _labelPassword;
	[SerializeField]
	SpriteText _labelPasswordVerify;

	[SerializeField]
	UIButton _registerButton;
	[SerializeField]
	UIButton _facebookLoginButton;
	[SerializeField]
	UIButton _cancelButton;

	/// <summary>
	/// Tint for any failing label: mismatched passwords, an empty name and a malformed email all
	/// use it.
	/// </summary>
	[SerializeField]
	Color _passwordMismatchLabelColor = new Color(0.7647f, 0.0745f, 0.0745f);

	/// <summary>
	/// Holds the player nick captured in Start, even when it is empty. AccountName falls back to it
	/// when the name field is cleared.
	/// </summary>
	string originalAccountName = String.Empty;
	
	private void SetPasswordLabelColors(Color color) {
		_labelPassword.SetColor(color);
		_labelPasswordVerify.SetColor(color);
	}

	/// <summary>
	/// Register is enabled only when all of these hold: the name is non-empty, the password is
	/// non-empty and equals its confirmation, and the email is empty or well-formed. Example: name
	/// "a", password "x", verify "x", email "" enables register and disables Facebook. With verify
	/// "y", register is disabled, Facebook is enabled and both password labels are tinted.
	/// </summary>
	void VerifyNameAndPassword(IUIObject uiObject) {
		bool notEmptyName = !String.IsNullOrEmpty(_textFieldAccountName.Text);
		bool passwordsMatch = _textFieldPasswordVerify.Text == _textFieldPassword.Text;
		bool passwordsNotEmpty = !String.IsNullOrEmpty(_textFieldPassword.Text) && passwordsMatch;
		bool emailValid = String.IsNullOrEmpty(_textFieldEmail.Text) || Validation._EmailFormat(_textFieldEmail.Text);

		if (!passwordsNotEmpty) {
			MainMenuManager.SetMenuItemState(_facebookLoginButton, true);
			SetPasswordLabelColors(Color.white);
		}
		else {
			MainMenuManager.SetMenuItemState(_facebookLoginButton, false);
		}
		
		MainMenuManager.SetMenuItemState(_registerButton, (!(passwordsNotEmpty && passwordsMatch) || !emailValid) ? false : notEmptyName);
		SetPasswordLabelColors(!passwordsMatch ? _passwordMismatchLabelColor : Color.white);

		_labelUsername.SetColor(!notEmptyName ? _passwordMismatchLabelColor : Color.white);
		_labelEmail.SetColor(!emailValid ? _passwordMismatchLabelColor : Color.white);
	}
	
	void Awake() {
		_textFieldAccountName.AddValueChangedDelegate(VerifyNameAndPassword);
		_textFieldEmail.AddValueChangedDelegate(VerifyNameAndPassword);
		_textFieldPassword.AddValueChangedDelegate(VerifyNameAndPassword);
		_textFieldPasswordVerify.AddValueChangedDelegate(VerifyNameAndPassword);
	}
	
	// Use this for initialization
	void Start () {
		string playerNick = MainSupport.PlayerNick;
		originalAccountName = playerNick;
		
		if(!string.IsNullOrEmpty(playerNick)) {
			_textFieldAccountName.Text = playerNick;
		}

		string accountName = MainSupport.AccountName;

		if(!string.IsNullOrEmpty(accountName)) {
			_textFieldEmail.Text = accountName;
		}
		
		// Register is disabled at start whatever was prefilled, and is re-evaluated on the next
		// field change.
		MainMenuManager.SetMenuItemState(_registerButton, false);
	}

	/// <summary>
	/// The name comes from AccountName, so a cleared name field saves the original nick both to
	/// MainSupport and to the stored login.
	/// </summary>
	public void SaveAccountInformation() {
		MainSupport.playerNick = AccountName();
		
		SaveManager.SetLoginInformation(AccountName(), Password());
	}

	public string AccountName() {
		string nickname = _textFieldAccountName.Text;
		
		if(string.IsNullOrEmpty(nickname)) {
			return originalAccountName;
		}

		return nickname;
	}

	public string Email() {
		string email = _textFieldEmail.Text;

		if(string.IsNullOrEmpty(email)) {
			return null;
		}

		return email;
	}

	public string Password() {
		return _textFieldPassword.Text;
	}
	
	
	void Update() {
        // Enter acts only while register is enabled and no LoaderIcon or DefaultDeckSelection is
        // in the scene. The method then returns, so Tab is not also handled in that frame.
        if(Input.GetKeyUp(KeyCode.KeypadEnter) || Input.GetKeyUp(KeyCode.Return))
		{
			if(_registerButton.controlIsEnabled)
			{
				LoaderIcon loader = UnityEngine.Object.FindObjectOfType<LoaderIcon>();
				DefaultDeckSelection defaultDeckSelection = UnityEngine.Object.FindObjectOfType<DefaultDeckSelection>();
				if(loader != null || defaultDeckSelection != null)
					return;
				// Calls the method the button is configured to call, through Unity's Invoke with
				// zero delay.
				_registerButton.scriptWithMethodToInvoke.Invoke(_registerButton.methodToInvoke, 0);
				return;
			}
		}

		// Tab cycles name, email, password, confirmation and back to name. With nothing focused,
		// it starts at the name field.
		if (Input.GetKeyUp(KeyCode.Tab)) {
			if (UIManager.instance.FocusObject == null) {
				UIManager.instance.FocusObject = _textFieldAccountName;
			} 
			else if ((UITextField)UIManager.instance.FocusObject == _textFieldAccountName) {
				UIManager.instance.FocusObject = _textFieldEmail;
			}
			else if ((UITextField)UIManager.instance.FocusObject == _textFieldEmail) {
				UIManager.instance.FocusObject = _textFieldPassword;
			}
			else if ((UITextField)UIManager.instance.FocusObject == _textFieldPassword) {
				UIManager.instance.FocusObject = _textFieldPasswordVerify;
			}
			else if ((UITextField)UIManager.instance.FocusObject == _textFieldPasswordVerify) {
				// switch UITextField focus to nickname text field
				UIManager.instance.FocusObject = _textFieldAccountName;
			}
		}
	}
}
