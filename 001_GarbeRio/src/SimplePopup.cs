/*
 * A yes/no popup, made from a large or small Resources prefab, placed in front of the main camera
 * and reporting the choice to a DelegatePopup callback. Every Initialize overload funnels into the
 * last one. The others fill in a camera-based position from a z value and default button labels
 * from Translations. A coroutine keeps input ignored for 0.8 seconds after setup. Button presses,
 * background taps and dismissal can then answer through the delegate, and they destroy the object
 * when destroySelf is set.
 */
using UnityEngine;
using System.Collections;

public class SimplePopup : MonoBehaviour, IDismissable
{
	public UIButton ButtonYes;
	public SpriteText ButtonYesText;
	public UIButton ButtonNo;
	public SpriteText ButtonNoText;
	public BgButton ButtonBG;
	public SpriteText Title;
	public SpriteText Message;	
	

	/// <summary>
	/// Stored in each button's data field, so one ButtonPressed handler can tell the buttons apart.
	/// </summary>
	private enum Popup_Button
	{
		BUTTON_YES = 1,
		BUTTON_NO = 2,
		BUTTON_BG = 3,
	}
	
	private DelegatePopup del = null;
	/// <summary>
	/// Stays false until BlockInput finishes, so every handler ignores taps in the first 0.8
	/// seconds after Initialize.
	/// </summary>
	private bool inputEnabled = false;
	private bool bgEnabled = false;
	private bool destroySelf = false;
	
	/// <summary>
	/// Instantiates the prefab at the origin; Initialize later moves it in front of the camera.
	/// </summary>
	public static SimplePopup _PopupLarge()
	{
		GameObject prefab = Instantiate(Resources.Load("Support/SimplePopupLarge"), Vector3.zero, Quaternion.identity) as GameObject;
		SimplePopup popup = prefab.GetComponent<SimplePopup>();
		
		return popup;	
	}
	
	public static SimplePopup _PopupSmall()
	{
		GameObject prefab = Instantiate(Resources.Load("Support/SimplePopupSmall"), Vector3.zero, Quaternion.identity) as GameObject;
		SimplePopup popup = prefab.GetComponent<SimplePopup>();
		
		return popup;	
	}
	
	/// <summary>
	/// Small popup with an empty title, both buttons and custom labels at z -40. It then moves the
	/// no button to local x -5 and the message to local y 4.3.
	/// </summary>
	public static void ShowDefaultTwoButtonPopup(DelegatePopup del, string message, string yesButton, string noButton, bool bgButton=true)
	{

		SimplePopup popup = SimplePopup._PopupSmall();
		
		popup.Initialize (del, string.Empty, message, true, -40, true, yesButton, true, noButton, bgButton, true);
		
		Vector3 _localPos = popup.ButtonNo.transform.localPosition;
		Vector3 _localPos2 = popup.Message.transform.localPosition;

		popup.ButtonNo.transform.localPosition = new Vector3(-5, _localPos .y, _localPos .z);
		popup.Message.transform.localPosition = new Vector3(_localPos2 .x, 4.3f, _localPos2 .z);
	}
	
	
	/// <summary>
	/// Message-only popup with no delegate and no buttons. After the input delay, a background tap
	/// closes it and destroys its object.
	/// </summary>
	public void Initialize(	string			title, 
							string			message,
							bool 			centerMessage,
							float			zPosition)
	{				
		Initialize (null, title, message, centerMessage, zPosition, false, false, true, true);
	}
	
	public void Initialize( DelegatePopup	del, 
							string			title, 
							string			message, 
							bool 			centerMessage,
							float			zPosition,
							bool			yesButton = false,
							bool			noButton = false,
							bool			bgButton = true,
							bool			destroySelf = true)
	{
		Vector3 pos = GetPositionFromCamera(zPosition);
		
		Initialize(del, title, message, centerMessage, pos, yesButton, noButton, bgButton, destroySelf);
	}
	
	public void Initialize( DelegatePopup	del, 
							string			title, 
							string			message, 
							bool 			centerMessage,
							Vector3			position,
							bool			yesButton,
							bool			noButton,
							bool			bgButton,
							bool			destroySelf)
	{				
		// Default labels are translation ids 1583 and 1584.
		Initialize (del, title, message, centerMessage, position, yesButton, Translations.GetString(1583), noButton, Translations.GetString(1584), bgButton, destroySelf);
	}
	
	public void Initialize( DelegatePopup	del, 
							string			title, 
							string			message, 
							bool 			centerMessage,
							float			zPosition,
							bool			yesButton,
							string			yesButtonText,
							bool			noButton,
							string			noButtonText,
							bool			bgButton,
							bool			destroySelf)
	{
		Vector3 pos = GetPositionFromCamera(zPosition);
		
		Initialize(del, title, message, centerMessage, pos, yesButton, yesButtonText,noButton, noButtonText, bgButton, destroySelf);
	}
	
	
	
	public void Initialize( DelegatePopup	del, 
							string			title, 
							string			message, 
							bool 			centerMessage,
							Vector3			position,
							bool			yesButton,
							string			yesButtonText,
							bool			noButton,
							string			noButtonText,
							bool			bgButton,
							bool			destroySelf)
	{	
		// Throws when yes, no and background are all off, since no button or background tap could
		// then close the popup.
		if (yesButton == false && noButton == false && bgButton == false)
		{
			throw new System.Exception("SimplePopup - All input is disabled!");
		}
			
		this.del = del;
		this.transform.position = position;
		this.Title.Text = title;
		this.Message.Text = message;
		if (centerMessage)
		{
			// Centering zeroes the local x and anchors the text at its upper centre, so the
			// message centres on the popup.
			Vector3 pos = Message.transform.localPosition;
			pos.x = 0;
			Message.transform.localPosition = pos;

			Message.Anchor = SpriteText.Anchor_Pos.Upper_Center;
			Message.SetAlignment (SpriteText.Alignment_Type.Center);
		}
		this.ButtonYes.gameObject.SetActiveRecursively(yesButton);
		
		// Both buttons share ButtonPressed, and their data tag picks the answer; a hidden button
		// is still wired.
		this.ButtonYes.SetValueChangedDelegate(this.ButtonPressed);
		this.ButtonYes.data = Popup_Button.BUTTON_YES;
		this.ButtonYesText.Text = yesButtonText;
		
		this.ButtonNo.gameObject.SetActiveRecursively(noButton);
		this.ButtonNo.SetValueChangedDelegate(this.ButtonPressed);
		this.ButtonNo.data = Popup_Button.BUTTON_NO;
		this.ButtonNoText.Text = noButtonText;
		
		this.bgEnabled = bgButton;
		this.destroySelf = destroySelf;
		
		
		// The background handler is passed by name, so renaming BackgroundPressed also means
		// changing this string.
		ButtonBG.Enable(this, "BackgroundPressed");
		
		Invoke("SetBgAlpha", .05f);

			
		StartCoroutine(BlockInput(.8f));
		
	}
	
	private Vector3 GetPositionFromCamera(float z)
	{
		Vector3 cameraCenter = Camera.mainCamera.gameObject.transform.position;
		// Shifts the popup vertically by this offset, so the main camera must carry an
		// iPadCameraAdjust.
		double offset = Camera.main.GetComponent<iPadCameraAdjust>().PositionAdjustment();
		Vector3 pos = new Vector3(cameraCenter.x, cameraCenter.y+(float)offset, z);
		
		return pos;
	}
	
	private IEnumerator BlockInput(float time)
	{
		yield return new WaitForSeconds(time);
		this.inputEnabled = true;
	}
	
	private void ButtonPressed(IUIObject obj)
	{
		if (this.inputEnabled == false)
		{
			return;
		}
		
		UIButton btn = obj as UIButton;
		Popup_Button buttonType = (Popup_Button)btn.data;
		
		// With no delegate, a button press logs and returns before DestroySelf, so the popup stays
		// open.
		if (this.del == null)
		{
			Debug.Log ("Popup missing delegate!");
			return;
		}
		
		switch (buttonType)
		{
			case Popup_Button.BUTTON_YES:
				this.del(true);
				break;
			
			case Popup_Button.BUTTON_NO:
				this.del(false);
				break;
		}
		
		this.DestroySelf();
	}
	
	/// <summary>
	/// Answers false like the no button and also waits out the input delay.
	/// </summary>
	public void CancelAndClose()
	{
		if (this.inputEnabled == false)
		{
			return;
		}
		if (this.del != null)
		{
			this.del(false);
		}
		
		this.DestroySelf();
	}
	
	private void BackgroundPressed()
	{
		if (inputEnabled == false)
		{
			return;
		}

		if (bgEnabled)
		{
			if (del != null)
			{
				// The background counts as "no" when the no button is shown, and as "yes" when
				// only yes is offered.
				del (ButtonNo.gameObject.active ? false : true);
			}
		}
		
		// Runs even when bgEnabled is false, so the tap still closes a self-destroying popup and
		// only the callback is skipped.
		this.DestroySelf();
	}

	/// <summary>
	/// With destroySelf false nothing happens, and the caller has to remove the popup.
	/// </summary>
	private void DestroySelf()
	{
		if (this.destroySelf)
		{
			Destroy(this.gameObject);
		}
	}
	
	private void SetBgAlpha()
	{
		if (ButtonBG != null)
		{
			if (ButtonBG.transform.FindChild("MenuBackground") != null)
			{				
				// Tints the MenuBackground child and its children white at 95% opacity; objects
				// without SetColor are skipped.
				ButtonBG.transform.FindChild("MenuBackground").BroadcastMessage("SetColor", new Color(1f, 1f, 1f, .95f), SendMessageOptions.DontRequireReceiver);
			}
		}
	}

    #region IDismissable implementation

    /// <summary>
    /// The time argument is ignored: dismissal closes at once as a "no", unless input is still
    /// blocked.
    /// </summary>
    public void IDismissable_Dismiss(float time)
    {
        CancelAndClose();
    }

    #endregion
}
