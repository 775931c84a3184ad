/*
 * Shows the player's influence balance and keeps it current. StartPolling asks the server every
 * pollWaitTime seconds, and each error-free reply passes through the private ReceivedInfluence.
 * That method sets the number on the first fetch; later it changes the number, showing a popup and
 * refreshing the shop's cards when the balance rose. Every update then reprices each ShopListItem
 * under the scroll list. The background plate is shifted left by the width the number needs, and
 * the influence field holds the last known balance that all of these use.
 */
using UnityEngine;
using System.Collections;

public class ShopInfluenceCounter : MonoBehaviour
{
    public Shop shop;
    public float pollWaitTime;
    /// <summary>
    /// Last known balance; incoming values are compared against it before it is overwritten.
    /// </summary>
    int influence;
    NumberDisplay numberInfluence;
    public GameObject scrollList;

    public Transform NumberBg;
    public Vector3 bgOrigPos;

    void Awake()
    {
        # region positioning relative to scrollview
        Vector3 v = transform.position;
        v.z = -18;
        transform.position = v;
        #endregion

        // Captured once, so each resize offsets from the original spot instead of piling up.
        bgOrigPos = NumberBg.localPosition;

        numberInfluence = GetComponentInChildren<NumberDisplay>();
        numberInfluence.SetNumber(0);
        numberInfluence.SetAppendedText(" ~");
        // The sound plays only when the display reports a positive value.
        numberInfluence.SetChangeNotifyDelegate((int x) => { if (x > 0) { AudioManager._PlaySfx(SFX.GainResources); } });

        scrollList = GameObject.Find("ScrollList");
    }

    public void StartPolling()
    {
        StartCoroutine(PollServerForInfluence());
    }

    /// <summary>
    /// Stays true until a non-refresh reply arrives, so until then values are set with no
    /// comparison and no popup.
    /// </summary>
    bool firstFetch = true;
    void SetNumber(int number)
    {
        ResizeBackground(number);
        numberInfluence.SetNumber(number);
    }

    void ChangeTo(int number)
    {
        ResizeBackground(number);
        numberInfluence.ChangeTo(number);
    }

    void ResizeBackground(int number)
    {
        float width = numberInfluence.WidthRequired(number);
        // A width of 2.5, for example, puts the plate at bgOrigPos.x - 2.5.
        NumberBg.localPosition = bgOrigPos + new Vector3(-width, 0, 0);
    }

    public void Show() { Visible(transform, true); }
    public void Hide() { Visible(transform, false); }

    /// <summary>
    /// Recurses through every child, toggling renderers; the z reset applies to this object's own
    /// transform on each call, not to target.
    /// </summary>
    void Visible(Transform target, bool visible)
    {
        // Making sure that the Z-position is always correct
        var v = transform.position;
        v.z = -18;
        transform.position = v;
        
        if (target.renderer != null)
            target.renderer.enabled = visible;
        foreach (Transform t in target)
            Visible(t, visible);
    }


    public void ShowBackground()
    {
        StartCoroutine(BackgroundVisibility(true));
    }

    public void HideBackground()
    {
        StartCoroutine(BackgroundVisibility(false));
    }

    #region Background Visibility Transition

    /// <summary>
    /// Showing fades alpha from 0 to 0.85 over 0.2 s and activates the plate after 0.05 s. Hiding
    /// waits 0.1 s, fades to 0 over 0.3 s and deactivates 0.45 s later, after the fade has ended.
    /// </summary>
    IEnumerator BackgroundVisibility(bool show)
    {
        if (show)
        {
            ResizeBackground(influence);
            iTweenHelper.TweenToColor(NumberBg.gameObject, new Color(1.0f, 1.0f, 1.0f, 0.0f), new Color(1.0f, 1.0f, 1.0f, 0.85f), 0.2f);
            yield return new WaitForSeconds(0.05f);
            NumberBg.gameObject.SetActiveRecursively(true);
        }
        else
        {
            yield return new WaitForSeconds(0.1f);
            iTweenHelper.TweenToColor(NumberBg.gameObject, new Color(1.0f, 1.0f, 1.0f, 0.85f), new Color(1.0f, 1.0f, 1.0f, 0.0f), 0.3f);
            yield return new WaitForSeconds(0.45f);
            NumberBg.gameObject.SetActiveRecursively(false);
        }
    }

    #endregion
    /// <summary>
    /// Polls the server for influence.
    /// </summary>
    /// <returns></returns>
    IEnumerator PollServerForInfluence()
    {
        // Runs until the coroutine is stopped or the object is disabled or destroyed; replies
        // arrive separately through ReceivedInfluence.
        while (true)
        {
            MessageCreator._GetInfluence(ReceivedInfluence);
            yield return new WaitForSeconds(pollWaitTime);
        }
    }
    
    public void PollServerForInfluenceOnce()
    {
        MessageCreator._GetInfluence(ReceivedInfluence);
    }

    /// <summary>
    /// Receives this clients initial influence. Do not use this to update the influence at a later point.
    /// Use UpdateInfluenceDontNotify() for that.
    /// </summary>
    /// <param name="influence">Influence value</param>
    public void SetInitialInfluence(int influence)
    { 
        this.influence = influence;
        SetNumber(influence);
    }
    
    public void ReceivedInfluence(string error, int influence)
    {
        // Replies that carry an error are dropped, and the shown value stays.
        if (error == null) 
            ReceivedInfluence(influence, false);
    }
    
    public void UpdateInfluenceDontNotify(int influence)
    {
        this.influence = influence;
        SetNumber(influence);
    }

	private void ReceivedInfluence(int influence, bool refresh)
    {
        // this could happen in QAs level unloaded between call and response
        if (this == null)
            return;

        if (firstFetch)
        {
            SetNumber(influence);
            if (!refresh)
                firstFetch = false;
        }
        else
        {
            // Going from 100 to 150, for example, the popup reports 50 with the two translated
            // strings; a drop or an equal value only changes the number.
            if (influence > this.influence)
            {
                SimplePopup popup = SimplePopup._PopupSmall();
                popup.Initialize(
                    new DelegatePopup(PopupDismissed),
                        string.Empty,
                        Translations.GetString(1282).ToUpper() + "\n" + string.Format(Translations.GetString(1283), influence - this.influence),
                    true,
                    -49,
                    false,
                    false
                );
                shop.UpdateCardsFromServer();
            }
            ChangeTo(influence);
        }

        this.influence = influence;

        if (scrollList == null)
            return;
        // Only direct children of the scroll list's first child are checked.
        foreach (Transform t in scrollList.transform.GetChild(0))
        {
            var item = t.GetComponent<ShopListItem>();
            if (item != null)
                item.UpdatePrices(influence);
        }
    }

    private void PopupDismissed(bool unused) 
    {
        // By this point the field already holds the new value.
        numberInfluence.ChangeTo(influence);
    }

    /// <summary>
    /// Refreshs the influence du to new cards gotten etc.
    /// </summary>
    public void RefreshInfluence()
    {
        // Passes the current value, so it is never greater and no popup appears; with refresh
        // true, a pending first fetch stays pending.
        ReceivedInfluence(influence, true);
    }

    public int GetInfluence() 
    {
        return influence;
    }
}
