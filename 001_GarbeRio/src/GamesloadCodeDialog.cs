/*
 * Lets the player enter a voucher code, redeem it through MessageCreator and see the result in a
 * small popup. Edits keep the code upper-case and enable OK only while text is present, and Enter
 * in the focused field acts as OK.
 */
using UnityEngine;
using System;

public class GamesloadCodeDialog : MonoBehaviour
{
    public UITextField codeField;
    public UIButton okButton;
    /// <summary>
    /// Guards TextFieldEdited against re-entry, because that method assigns the field's text, which
    /// may fire the value-changed delegate again.
    /// </summary>
    bool editedInProgress;

	// ------------------------- UNITY CALLBACKS ------------------

    void Awake()
    { codeField.AddValueChangedDelegate(TextFieldEdited); }


    //------------------------ BUTTON CALLBACKS ------------------

    string Code { get { return codeField.text; } }


    public void OkPressed()
    {
        if (Code.Length < 1) return;

        MessageCreator._RedeemVoucher(RedeemVoucherReply, true, Code);
	}

    public void StopAsking()
    {
        // Clears the ask flag and closes the dialog without redeeming anything, then confirms with
        // a translated popup.
        SaveManager.SetAskGamesloadCode(false);

        CloseDialog();

        SimplePopup simplePopup = SimplePopup._PopupSmall();
        simplePopup.Initialize(string.Empty, Translations.GetString(1720), true, -35);
    }
	
    public void CloseDialog()
	{
        Destroy(gameObject);
	}
    
    /// <summary>
    /// A null error means success: the dialog is destroyed and the ask flag is cleared so the
    /// dialog is not offered again. On failure the dialog stays open for another attempt and the
    /// error text is shown instead.
    /// </summary>
    public void RedeemVoucherReply (string error, string description)
	{
		Debug.Log (description);
		
		SimplePopup simplePopup = SimplePopup._PopupSmall();
		
		if (error == null)
		{
            CloseDialog();
            SaveManager.SetAskGamesloadCode(false);
            simplePopup.Initialize(string.Empty, description, true, -35);
		}
		else
		{
			Debug.Log (error);
			simplePopup.Initialize(string.Empty, error, true, -35);
        }
    }

    void TextFieldEdited(IUIObject obj)
    {
        if (editedInProgress) return;
        editedInProgress = true;
        
        UITextField thisField = obj as UITextField;

        if (thisField.Text.Length == 0)
        {
            okButton.controlIsEnabled = false;
            okButton.spriteText.SetColor(Color.gray);
        }
        else
        {
            okButton.controlIsEnabled = true;
            okButton.spriteText.SetColor(Color.white);
        }

        thisField.Text = thisField.Text.ToUpper();
        editedInProgress = false;
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter))
        {
            if (UIManager.instance.FocusObject == codeField)
                OkPressed();
        }
    }
}
