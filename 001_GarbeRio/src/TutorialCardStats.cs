/*
 * Shows four stat indicators (toughness, fast attack, slow attack, stamina), either briefly or for
 * good. Each Show method switches one indicator on and starts a coroutine that switches it off
 * after the given seconds. ShowStatsAtEnd, called directly or after a delay, switches on the
 * chosen indicators and stacks them in slots that Start fills. Start must run before
 * ShowStatsAtEnd, because the slots are taken from the front of the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialCardStats : MonoBehaviour
{

    #region private members

    [SerializeField]
    private GameObject tougness;
    [SerializeField]
    private GameObject fastAttack;
    [SerializeField]
    private GameObject slowAttack;
    [SerializeField]
    private GameObject stamina;
    /// <summary>
    /// Screen slots for the end layout. Each stat placed removes its slot, so the list only
    /// shrinks.
    /// </summary>
    private List<Vector3> positions = new List<Vector3>();

    #endregion

    #region Monobehavior functions

    void Start()
    {
        // A missing reference is only logged, and Start still goes on to fill the slots.
        if (tougness == null || fastAttack == null || slowAttack == null || stamina == null)
        {
            Debug.LogError("Fix prefab");
        }
        // Slots run upward in y (5.5, 8.5, 11, 14), so the first stat placed sits lowest.
        positions.Add(new Vector3(12.5f, 5.5f, -17));
        positions.Add(new Vector3(12.5f, 8.5f, -17));
        positions.Add(new Vector3(12.5f, 11, -17));
        positions.Add(new Vector3(12.5f, 14, -17));
    }

    #endregion

    #region Public functions

    /// <summary>
    /// Calling this again before the hide fires starts a second coroutine. The first one still
    /// hides the indicator at its own time.
    /// </summary>
    public void ShowTougness(float time)
    {
        tougness.SetActive(true);
        StartCoroutine(HideTougness(time));
    }

    public void ShowFastAttack(float time)
    {
        fastAttack.SetActive(true);
        StartCoroutine(HideFastAttack(time));
    }

    public void ShowSlowAttack(float time)
    {
        slowAttack.SetActive(true);
        StartCoroutine(HideSlowAttack(time));
    }

    public void ShowStamina(float time)
    {
        stamina.SetActive(true);
        StartCoroutine(Hidestamina(time));
    }

    IEnumerator HideTougness(float time)
    {
        yield return new WaitForSeconds(time);
        tougness.SetActive(false);
    }

    IEnumerator HideFastAttack(float time)
    {
        yield return new WaitForSeconds(time);
        fastAttack.SetActive(false);
    }

    IEnumerator HideSlowAttack(float time)
    {
        yield return new WaitForSeconds(time);
        slowAttack.SetActive(false);
    }

    IEnumerator Hidestamina(float time)
    {
        yield return new WaitForSeconds(time);
        stamina.SetActive(false);
    }

    /// <summary>
    /// The coroutine runs on this component, so the delayed layout is lost if the component is
    /// destroyed before the wait ends.
    /// </summary>
    public void DelayedShowStatsAtEnd(bool showFastAttack, bool showSlowAttack, bool showTougness, bool showStamina, float time)
    {
        StartCoroutine(DelayShowStatsAtEnd(showFastAttack,
            showSlowAttack, showTougness, showStamina, time));
    }

    IEnumerator DelayShowStatsAtEnd(bool showFastAttack, bool showSlowAttack, bool showTougness, bool showStamina, float time)
    {
        yield return new WaitForSeconds(time);
        ShowStatsAtEnd(showFastAttack, showSlowAttack, showTougness, showStamina);
    }

    /// <summary>
    /// Works in two passes: first it activates the chosen indicators, then it positions them.
    /// </summary>
    public void ShowStatsAtEnd(bool showFastAttack, bool showSlowAttack, bool showTougness, bool showStamina)
    {
        if (showFastAttack)
        {
            fastAttack.SetActive(true);
        }

        if (showSlowAttack)
        {
            slowAttack.SetActive(true);
        }

        if (showTougness)
        {
            tougness.SetActive(true);
        }

        if (showStamina)
        {
            stamina.SetActive(true);
        }

        // The order here sets the stacking from bottom to top: stamina, toughness, slow, fast. For
        // example, with only toughness and fast attack shown, toughness lands at (12.5, 5.5, -17)
        // and fast attack at (12.5, 8.5, -17).
        if (showStamina)
        {
            // Stamina is moved 0.5 left of its slot. Taking the first slot, it ends at (12, 5.5,
            // -17).
            stamina.transform.position = positions[0] - new Vector3(0.5f, 0, 0);
            positions.RemoveAt(0);
        }

        if (showTougness)
        {
            tougness.transform.position = positions[0];
            positions.RemoveAt(0);
        }

        if (showSlowAttack)
        {
            slowAttack.transform.position = positions[0];
            positions.RemoveAt(0);
        }

        if (showFastAttack)
        {
            fastAttack.transform.position = positions[0];
            positions.RemoveAt(0);
        }
    }

    #endregion
}
