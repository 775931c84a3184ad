/*
 * At startup, logs a first-load event on a fresh install and goes fullscreen at the monitor's
 * current resolution. It stores that size and the saved pixel-perfect camera choice in
 * MainSupport. It then activates the common scene and splash objects and destroys its own object,
 * so this runs only once.
 */
using UnityEngine;

public class ResolutionSelect : MonoBehaviour
{
    private const int HEIGHT_MARGIN = 50;
    public GameObject commonSceneBase;
    public GameObject splashes;

    private void Awake()
    {
        if (SaveManager.IsFreshInstall())
        {
            EventReporter.ReportEvent("GAME_FIRST_LOADED", false, false, new string[0]);
        }

        Resolution resolution = Screen.currentResolution;
        Screen.SetResolution(resolution.width, Screen.currentResolution.height, true);
        // Handed on: ResolutionEnforcer keeps a window at the chosen size, iPadCameraAdjust reads
        // the saved pixel-perfect option.
        MainSupport.ChosenScreenWidth = resolution.width;
        MainSupport.ChosenScreenHeight = resolution.height;
        MainSupport.CameraPixelPerfect = SaveManager.GetCameraPixelPerfect();

        ResumeStartUp();
    }

    private void ResumeStartUp()
    {
        commonSceneBase.SetActiveRecursively(true);
        splashes.SetActiveRecursively(true);
        Destroy(this.gameObject);
    }
}
