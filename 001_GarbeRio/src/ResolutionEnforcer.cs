/*
 * Each frame, if the window has just left fullscreen and its size differs from the one
 * ResolutionSelect stored, sets it back to that size in windowed mode.
 */
using UnityEngine;

public class ResolutionEnforcer : MonoBehaviour
{
    private bool wasFullscreen = false;
    void Update()
    {
        if (wasFullscreen)
        {
            if (!Screen.fullScreen)
            {
                if (Screen.width != MainSupport.ChosenScreenWidth || Screen.height != MainSupport.ChosenScreenHeight)
                {
                    Screen.SetResolution(MainSupport.ChosenScreenWidth, MainSupport.ChosenScreenHeight, false);
                }
            }
        }
        // Recorded last, so the next frame can tell a fresh fullscreen-to-window switch from a
        // window that was already windowed.
        wasFullscreen = Screen.fullScreen;
    }
}
