/*
 * Drives the shop screen where a player enters a friend's referral code or redeems a voucher or
 * gift code. Enable lays out the input boxes, hiding the referrer box once MainSupport.referrerSet
 * is true. Pressing Enter in a non-empty field runs that field's button method. SetReferrer and
 * RedeemVoucher send requests through MessageCreator and show popups from their reply callbacks. A
 * referrer reward is granted only when its popup is clicked.
 */
using UnityEngine;
using System;
using GarbeRio.GameEngine;

public class ShopVoucherScreen : MonoBehaviour {
	public UIButton redeemButton;
	public UITextField tfVoucher;
	
	public UIButton setReferrerButton;
	public UITextField tfReferrer;
	
	public GameObject referrerGameObject;
	public GameObject giftCodeGameObject;
	
	public GameObject textItems;

    public SpriteText stMyReferralCode;
	
	public Vector3 firstBoxPosition;
	public Vector3 nextBoxOffset;

    private int rewardClass;

    /// <summary>
    /// Stays true from submitting a referral code until its popup is dismissed, which blocks
    /// duplicate submissions.
    /// </summary>
    private bool setReferrerInProgress;
    private bool editedInProgress;
	
	private void Awake() {
		tfVoucher.AddValueChangedDelegate(TextFieldEdited);
		tfReferrer.AddValueChangedDelegate(TextFieldEdited);

        stMyReferralCode.Text = MainSupport.referralCode;
	}
	
	public void Enable() {
        gameObject.active = true;
        textItems.SetActiveRecursively(true);

		InitBoxes();
	}
	
	public void Disable() {
		gameObject.SetActiveRecursively(false);
	}
	
	private void InitBoxes() {
		// Boxes stack from firstBoxPosition in steps of nextBoxOffset; once the referrer is set,
		// the gift-code box moves up into the first slot.
		Vector3 offset = firstBoxPosition;
		referrerGameObject.SetActiveRecursively(!MainSupport.referrerSet);
		
		if(!MainSupport.referrerSet) {
			referrerGameObject.transform.localPosition = offset;
			offset += nextBoxOffset;
		}
		
		giftCodeGameObject.transform.localPosition = offset;
		giftCodeGameObject.SetActiveRecursively(true);
	}

	private void Update() {
		if(Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) {
            UITextField field = UIManager.instance.FocusObject as UITextField;
            if (field == null || field.Text == null || field.Text.Length == 0) {
                return;
            }

			// Runs the method configured on the matching button, so Enter acts like pressing that
			// button.
			if((UITextField)UIManager.instance.FocusObject == tfVoucher) {
				redeemButton.scriptWithMethodToInvoke.Invoke(redeemButton.methodToInvoke, 0);
			}
			else if((UITextField)UIManager.instance.FocusObject == tfReferrer) {
				setReferrerButton.scriptWithMethodToInvoke.Invoke(setReferrerButton.methodToInvoke, 0);
			}
		}
	}
	
	private void SetReferrer() {
        if (setReferrerInProgress) {
            return;
        }
        setReferrerInProgress = true;

		string referralCode = tfReferrer.Text;
		bool validReferralCode = Validation._ReferralCodeFormat(referralCode);
		
		// Rejects the player's own code before the format check. The guard is released after each
		// local rejection; on the request path it stays set until PopupClicked.
		if (referralCode == MainSupport.referralCode) {
			SimplePopup p = SimplePopup._PopupSmall();
			p.Initialize(Translations.GetString(1708), Translations.GetString(1714), true, -35);
            setReferrerInProgress = false;
		} else if(validReferralCode) {
			MessageCreator._SetReferrer(SetReferrerReply, referralCode);
		}
		else {
			SimplePopup p = SimplePopup._PopupSmall();
			p.Initialize(Translations.GetString(1708), Translations.GetString(1709), true, -35);
            setReferrerInProgress = false;
		}
	}

    private void SetReferrerReply(string error, int rewardClass) {
        Debug.Log("Reward: " + rewardClass);
        this.rewardClass = rewardClass;

        string message;
        string popupTitle;

        if (error != null) {
            Debug.LogError(error);
            popupTitle = Translations.GetString(1345);

            message = MainSupport.TranslationFromError(error);
        } else {
			tfReferrer.Text = string.Empty;
			MainSupport.referrerSet = true;
			InitBoxes();

            message = Translations.GetString(1710);
			popupTitle = Translations.GetString(1288).ToUpper();

			EventReporter.ReportEvent(EventName.SHOP_ENTERED_FRIEND_CODE, true, false);

			// A positive rewardClass adds a reward line to the message; the card itself is granted
			// in PopupClicked once the popup is closed.
			if (rewardClass > 0) {
                message = message + "\n" + Translations.GetString(1716);
			}
        }

		SimplePopup popup = SimplePopup._PopupSmall();
		popup.Initialize(PopupClicked, popupTitle, message, true, -35);
    }

    private void PopupClicked(bool response) {
        if (rewardClass > 0) {
            // Uses rewardClass as a card id: it raises that card's pool count, then opens the card
            // in the shop's card view.
            CardStorage.Instance.IncrementCountInPoolFor(rewardClass);

            Card card = CardManager.GetReferenceCard(rewardClass);
            Shop.Instance.CardShopViewCardCallback(card, (int)CardStackData.StackType.NORMAL);
        }

        setReferrerInProgress = false;
    }
	
	private void RedeemVoucher() {
		string voucher = tfVoucher.Text;
		// A hyphen anywhere in the text marks it as a gift code; an empty field sends nothing and
		// shows no loader.
		bool isGiftCode = voucher.Contains("-");
		
		if (voucher.Length > 0) {
		    MessageCreator._RedeemVoucher(RedeemVoucherReply, isGiftCode, voucher);
			Shop.Instance.EnableLoader(Translations.GetString(1170));
		}
	}
	
	private void RedeemVoucherReply(string error, string description) {
		SimplePopup popup;
		
		// On success, a description longer than 100 characters gets the large popup.
		if (error == null && description != null && description.Length > 100) {
		    popup = SimplePopup._PopupLarge();
		}
		else {
		    popup = SimplePopup._PopupSmall();
		}
		
		string message;
		
		if (error == null) {
			// This is reported before the field is cleared below, so the event still carries the
			// entered code.
			EventReporter.ReportEvent(EventName.SHOP_ENTERED_GIFT_CODE, true, false, new string[] { "Gift Code", tfVoucher.Text });
			
			message = Translations.GetString(1288).ToUpper();
			message = message + "\n" + description;
		} else {
			message = MainSupport.TranslationFromError(error);
		}

        redeemButton.controlIsEnabled = false;
		tfVoucher.Text = string.Empty;

        Shop.Instance.DisableLoader();
		popup.Initialize(string.Empty, message, true, -35);
    }
	
	private void TextFieldEdited(IUIObject obj) {
        // Assigning tf.Text at the end can fire this handler again; the flag makes such a nested
        // call return at once.
        if(editedInProgress) {
            return;
        }
        editedInProgress = true;

	    UITextField tf = obj as UITextField;
		
		// Both fields drive the redeem button here, so typing in the referrer field toggles it
		// too; the input is then forced to upper case.
		if(tf.Text.Length == 0) {
			redeemButton.controlIsEnabled = false;
			redeemButton.SetColor(Color.gray);
		} else {
			redeemButton.controlIsEnabled = true;
			redeemButton.SetColor(Color.white);
		}
		
		tf.Text = tf.Text.ToUpper();
        editedInProgress = false;
	}
}
