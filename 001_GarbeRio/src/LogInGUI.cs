/*
 * Draws an immediate-mode login form. Pressing its button shows a loader and tries to log in with
 * the entered email and password. A failed login falls back to registering that account. A
 * successful registration logs in again, while a failed one shows an error, removes the loader
 * after two seconds and re-enables the form. A successful login waits two seconds, resets the
 * single-player game and fires the state machine's default event.
 */
using UnityEngine;
using System.Collections;

public class LogInGUI : MonoBehaviour
{

    public GameObject loaderPrefab;
    private GameObject loaderGameObject;
    private LoaderIcon loaderScript;

    /// <summary>
    /// Hides the form while a request is in progress, so the button cannot start a second one.
    /// </summary>
    private bool disable = false;

    private string email = "player@example.com", password = "YOUR_PASSWORD", status = "status";

    void OnGUI()
    {
        if (!disable)
        {
            float w = 300, h = 40, y = 50, yPadding = 50;
            int maxLength = 50;

            email = GUI.TextField(new Rect(Screen.width / 2 - w / 2, y, w, h), email, maxLength);
            // '*'[0] is the char mask shown in place of each password character.
            password = GUI.PasswordField(new Rect(Screen.width / 2 - w / 2, y + yPadding, w, h), password, "*"[0], maxLength);
            if (GUI.Button(new Rect(Screen.width / 2 - w / 2, y + yPadding * 2, w, h), "Log in / Register"))
                buttonLoginLogin();
            GUI.TextArea(new Rect(Screen.width / 2 - w / 2, y + yPadding * 3, w, h), status, maxLength);
        }
    }

    private void buttonLoginLogin()
    {
        disable = true;
        loaderGameObject = Instantiate(loaderPrefab, new Vector3(0, 0, -10), Quaternion.identity) as GameObject;
        loaderScript = loaderGameObject.GetComponent<LoaderIcon>();
        loaderScript.SetFeedbackText("Contacting server...", false);
        GlobalUIController.playSoundEffect();
        MessageCreator._LogIn(LogInReply, email, password);
        status = "Send log in message";
        Debug.Log("Send log in message");
    }

    private void LogInReply(string error)
    {
        if (error == null)
        {
            loaderScript.SetFeedbackText("Login successful", false);
            Debug.Log("Change state");
            ProceedToMainMenu();
        }
        else
        {
            Debug.Log("Log in failed: " + error);
            // Any login error is treated as an unknown account, and a registration is tried with
            // the same credentials.
            MessageCreator._Register(RegisterReply, email, password);
        }
    }

    private void RegisterReply(string error, string account)
    {
        if (error == null)
        {
            loaderScript.SetFeedbackText("New account created: " + account, false);
            Debug.Log("New account created");
            MessageCreator._LogIn(LogInReply, email, password);
        }
        else
        {
            loaderScript.SetFeedbackText("Login failed - wrong password", false);
            Debug.Log("Wrong password: " + error);
            LoginFailed();
        }
    }

    private void LoginFailed()
    {
        StartCoroutine(DelayRemoveLoader());
    }

    IEnumerator DelayRemoveLoader()
    {
        yield return new WaitForSeconds(2);
        loaderScript = null;
        // Destroying the loader and re-enabling the form lets the player try again.
        Destroy(loaderGameObject);
        disable = false;
    }

    private void ProceedToMainMenu()
    {
        StartCoroutine(DelayStateChange());
    }

    IEnumerator DelayStateChange()
    {
        yield return new WaitForSeconds(2);
        // As LoginHandler does: the new session decides offline play.
        SinglePlayerGame.ResetState();
        SinglePlayerGame.Init();
        StateMachine.Trigger(SM_EVENTS.Default);
    }
}
