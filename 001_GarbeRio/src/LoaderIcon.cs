/*
 * Shows a loading indicator with a feedback label, a spinning animation and an optional cancel
 * button, placed 2 units in front of the main camera and shifted vertically by the camera's
 * PositionAdjustment. Callers obtain it through Get, which returns the LoaderIcon on an object
 * tagged "Loader" or else loads one from the Support/Loader resource. They then drive it with
 * SetFeedbackText, which also re-enables it, and with Disable or Hide. The callback stored by
 * EnableCancelButton is shared by the cancel button, TriggerCancel and IDismissable_Dismiss, so an
 * Escape dismissal runs the same callback as a tap. When SetFeedbackText is given timeOut true,
 * Update swaps in another translated message after 10 seconds and disables the loader 2 seconds
 * later.
 */
using UnityEngine;
using System.Collections;

public class LoaderIcon : MonoBehaviour, IDismissable
{
    [SerializeField] MenuBackgroundAnimation _loadingAnimation;
    [SerializeField] SpriteText _feedbackLabel;
    [SerializeField] UIButton _cancelButton;
    [SerializeField] GameObject _cancelButtonIcon;
    [SerializeField] GameObject _menuBackground;

    DelegateLoaderCancel _del;

    bool _cancelVisible;

    float _timeElapsed;
    bool _canTimeOut;

    /// <summary>
    /// Find a Loader in the scene or, if there isn't one, create one.
    /// </summary>
    /// <returns>The one and only LoaderIcon</returns>
    public static LoaderIcon Get()
    {
        // If the tagged object carries no LoaderIcon, GetComponent returns null instead of falling
        // back to creating one.
        GameObject loader = GameObject.FindGameObjectWithTag("Loader");
        if (loader != null)
            return loader.GetComponent<LoaderIcon>();
        Debug.Log("Can't find a LoaderIcon, creating a new one.");
        return Instantiate();
    }

    /// <summary>
    /// Destroy the loader from any caller!
    /// You have to use invoke because you're destroying
    /// the object calling this.
    /// </summary>
    public void Hide(string text, float time)
    {
        SetFeedbackText(text, false);
        // The text stays visible until the delayed destroy, because SetFeedbackText re-enables the
        // loader.
        Invoke("DestroySelf", time);
    }
    private void DestroySelf()
    {
        Destroy(gameObject);
    }

    void Awake()
    {
        _loadingAnimation.Animate = false;

        _cancelButton.AddValueChangedDelegate(CancelButtonDelegate);
        // The cancel button stays hidden until EnableCancelButton receives a non-null callback.
        _cancelButton.gameObject.active = false;

        _feedbackLabel.Text = Translations.GetString(1042);
    }

    public void Start()
    {
        _loadingAnimation.UpdateRotationPoint();
    }

    IEnumerator loader()
    {
        yield return new WaitForSeconds(0.3f);
    }

    public bool UseSystemFont
    {
        set
        {
            _feedbackLabel.Hide(value);
        }
    }

    public void EnableCancelButton(DelegateLoaderCancel del)
    {
        // A null callback hides the button and its icon and clears _del, which is how
        // DisableCancelButton works.
        bool enabled = del != null;

        _cancelButton.gameObject.SetActiveRecursively(enabled);
        _cancelButtonIcon.SetActiveRecursively(enabled);

        // _cancelVisible lets Enable restore the same cancel state after the object is
        // reactivated.
        _del = del;
        _cancelVisible = enabled;

        // Position the cancel button where the back button is, if it exists.
        if (enabled && DeckSelection.Visible && DeckSelection.BackButton != null)
            _cancelButton.transform.position = new Vector3(DeckSelection.BackButton.transform.position.x, DeckSelection.BackButton.transform.position.y, transform.position.z);
    }

    public void DisableCancelButton()
    {
        EnableCancelButton(null);
    }

    public void Enable()
    {
        _timeElapsed = 0;
        
        _loadingAnimation.UpdateRotationPoint();
        // Activating recursively also turns the cancel button back on, so the branch below
        // reapplies the remembered cancel state.
        gameObject.SetActiveRecursively(true);

        if (_cancelVisible)
        {
            EnableCancelButton(_del);
        }
        else
        {
            DisableCancelButton();
        }
        
        _loadingAnimation.Animate = true;
        _loadingAnimation.UpdateRotationPoint();
    }

    public void Disable()
    {
        gameObject.SetActiveRecursively(false);
        _loadingAnimation.Animate = false;
    }

    public void Disable(float delay)
    {
        if (this != null)
        {
            // Invoke by name runs the parameterless Disable after the delay.
            Invoke("Disable", delay);
        }
    }

    //---------------------------------------------------------------------------------
    // EZ Gui delegate callback functions
    //---------------------------------------------------------------------------------
    public void CancelButtonDelegate(IUIObject uiObject)
    {
		GlobalUIController.playSoundEffect();
        
        if (_del != null)
        {
            _del();
        }
    }

    public void SetFeedbackText(string text, bool timeOut = false)
    {
        // Passing false stops any running timeout, and Enable resets _timeElapsed to zero.
        _canTimeOut = timeOut;
        BringCloser();
        _feedbackLabel.Text = text;
        _loadingAnimation.UpdateRotationPoint();
        Enable();
    }

    public void TriggerCancel()
    {
        if (_cancelVisible)
        {
            // _cancelVisible is true only when _del was set to a non-null callback in the same
            // call.
            _del();
        }
    }

    public static LoaderIcon Instantiate()
    {
        GameObject loaderIcon = Instantiate(Resources.Load("Support/Loader")) as GameObject;
        var cameraAdjust = Camera.main.GetComponent<iPadCameraAdjust>();
        double adjustment = cameraAdjust.PositionAdjustment();
        Vector3 position = Camera.main.transform.position;
        // The x value stays at the camera's x; with an adjustment of 0.5 the loader sits 0.5 above
        // and 2 in front of the camera.
        position += new Vector3(0, 0 + (float)adjustment, 2f);
        loaderIcon.transform.position = position;

        return loaderIcon.GetComponent<LoaderIcon>();
    }

    void Update()
    {
        if (_canTimeOut)
        {
            _timeElapsed += Time.deltaTime;
            // SetFeedbackText with false clears _canTimeOut, so the timeout fires once per timed
            // message.
            if (_timeElapsed > 10f)
            {
                _timeElapsed = 0;
                SetFeedbackText(Translations.GetString(1345), false);
                Invoke("Disable", 2f);
            }
        }
    }

    // move the loader closer in z
    void BringCloser()
    {
        Vector3 position = Camera.main.transform.position;
        var cameraAdjust = Camera.main.GetComponent<iPadCameraAdjust>();
        var adjustment = cameraAdjust.PositionAdjustment();
        position += new Vector3(0, 0 + (float)adjustment, 2f);

        if (this.transform != null)
        {
            this.transform.position = position;
            // An alpha of 0.95 leaves the backdrop slightly see-through, and children without
            // SetColor are skipped.
            _menuBackground.BroadcastMessage("SetColor", new Color(1.0f, 1.0f, 1.0f, 0.95f), SendMessageOptions.DontRequireReceiver);
        }
    }

    public void IDismissable_Dismiss(float time)
    {
        // Without a visible cancel button nothing happens, yet KeyboardInput.Dismiss still reports
        // the Escape press as handled.
        TriggerCancel();
    }
}
