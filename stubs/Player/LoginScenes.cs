// Stands in for the LoginScreen and RegisterScreen scene files: the login form (LoginMenu with its
// LoginHandler) and the register form (RegisterMenu with its LoginHandler), their fields, labels and
// buttons, each button calling the GlobalUIController handler of that form.
using UnityEngine;

public static partial class Scene
{
	static void LoginScreenScene()
	{
		GameObject go = new GameObject("LoginMenu");
		go.SetActive(false);
		LoginMenu menu = go.AddComponent<LoginMenu>();
		go.AddComponent<LoginHandler>();
		Set(menu, "_textFieldAccountName", Child<UITextField>(go, "AccountName"));
		Set(menu, "_textFieldPassword", Child<UITextField>(go, "Password"));
		Button(go, "LoginButton", "buttonLoginLogin");
		Button(go, "FacebookButton", "buttonLoginFacebook");
		Button(go, "PlayOfflineButton", "buttonLoginPlayOffline");
		Button(go, "PrivacyButton", "buttonLoginPrivacy");
		// The way to the register form, whose use-existing button leads back here.
		Button(go, "RegisterButton", "buttonMainMenuRegister");
		go.SetActive(true);
	}

	static void RegisterScreenScene()
	{
		GameObject go = new GameObject("RegisterMenu");
		go.SetActive(false);
		RegisterMenu menu = go.AddComponent<RegisterMenu>();
		go.AddComponent<LoginHandler>();
		foreach (string field in new[] { "AccountName", "Password", "PasswordVerify", "Email" })
			Set(menu, "_textField" + field, Child<UITextField>(go, field));
		foreach (string label in new[] { "Username", "Email", "Password", "PasswordVerify" })
			Set(menu, "_label" + label, Child<SpriteText>(go, label + "Label"));
		Set(menu, "_registerButton", Button(go, "RegisterButton", "buttonRegisterRegister"));
		Set(menu, "_facebookLoginButton", Button(go, "FacebookButton", "buttonRegisterFacebook"));
		Set(menu, "_cancelButton", Button(go, "CancelButton", "buttonRegisterCancel"));
		Button(go, "UseExistingButton", "buttonRegisterUseExisting");
		go.SetActive(true);
	}
}
