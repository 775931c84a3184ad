/*
 * Keeps a single persistent ad controller that counts ad triggers as battles and, once the battle
 * count and cooldown allow, shows the loader icon and raises ShowAdDealsSquareEvent. Initialize
 * loads the prefab from Resources. Start keeps the first instance, subscribes it to Helper.ShowAd
 * and destroys later copies. ResumeGame hides the loader and clears showingAd.
 */
using System;

using UnityEngine;
public class AdDeals : MonoBehaviour
{
    public static bool showingAd;

    public static bool adClosedByBackButton;

    public bool adsEnabled;
    public int battlesBetweenAds;
    public int battlesBeforeFirstAd;
    public int minutesBetweenAds;
    
    static bool initialized = false;
    static AdDeals instance = null;

    public static event Action ShowAdDealsSquareEvent = delegate () {};

    int     battlesPlayed;
    bool    firstAdDisplayed;
    DateTime    showNextAd;

    public static void Initialize()
    {
        if (instance == null)
            Instantiate(Resources.Load("Support/AdDeals") as GameObject);
    }

    void Start()
    {
        if (instance == null)
        {
            // Only the kept instance subscribes, so each TriggerShowAdEvent call runs the handler
            // once.
            instance = this;
            DontDestroyOnLoad(gameObject);
            Helper.ShowAd += ShowAdEventHandler;
            initialized = true;
            return;
        }
        enabled = false; // To prevent starting in every scene.
        Destroy(gameObject);
    }

    void OnValidate()
    {
        // Keeps inspector values non-negative.
        battlesBetweenAds = Mathf.Clamp(battlesBetweenAds, 0, int.MaxValue);
        battlesBeforeFirstAd = Mathf.Clamp(battlesBeforeFirstAd, 0, int.MaxValue);
        minutesBetweenAds = Mathf.Clamp(minutesBetweenAds, 0, int.MaxValue);
    }

    public static void ResumeGame()
    {
        LoaderIcon.Get().Disable();
        showingAd = false;
    }

    public static void ShowAdDealsSquare()
    {
        // With no listener, or before Start has run, the game resumes at once so the loader and
        // showingAd do not stay set.
        if (ShowAdDealsSquareEvent != null && initialized)
        {
            ShowAdDealsSquareEvent();
            print("Serving AdDeals ad...");
        }
        else
        {
            ResumeGame();
        }
    }

    void ShowAdEventHandler()
    {
        if (!adsEnabled)
            return;

        if (IsPossibleToShowAd())
        {
            showingAd = true;
            LoaderIcon.Get().Enable();
            // The cooldown starts when the ad is requested. For example, with 5 minutes, checks in
            // the next 5 minutes return false.
            showNextAd = DateTime.Now.AddMinutes(minutesBetweenAds);
            ShowAdDealsSquare();
        }
    }
    /// <summary>
    /// This function check if it's possible to show an add
    /// depending on the number of battle player has played so far and different times set in inspector
    /// It returns true if it's possible and false if it's not.
    /// </summary>
    bool IsPossibleToShowAd()
    {
        // Counts even while the cooldown blocks. With battlesBeforeFirstAd 3 and no cooldown, the
        // third trigger shows the first ad and resets the count to 0.
        battlesPlayed++;
        if (DateTime.Now < showNextAd)
        {
            return false;
        }
        if (!firstAdDisplayed && battlesPlayed >= battlesBeforeFirstAd)
        {
            firstAdDisplayed = true;
            battlesPlayed = 0;
            return true;
        }
        if (firstAdDisplayed && battlesPlayed >= battlesBetweenAds)
        {
            battlesPlayed = 0;
            return true;
        }

        return false;
    }

    public static class Helper
    {
        public static event Action ShowAd = delegate () { };            

        public static void TriggerShowAdEvent()
        {
            ShowAd();
        }

        public static bool shouldShowAd;
    }
}
