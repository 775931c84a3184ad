/*
 * Makes a sprite pulse between transparent white and targetColor by chaining two iTween value
 * tweens. StartAnimation fades in over half of flashTime and then calls ReverseAnimation, which
 * fades out and calls StartAnimation again. The pulse repeats until StopAnimation stops the tween,
 * clears the colour and hides the renderer.
 */
using UnityEngine;

public class IfTargeting : MonoBehaviour
{
    private AutoSpriteBase image;

    public Color targetColor = Color.white;

    public float flashTime = 0f;

    public void Start()
    {
        image = gameObject.GetComponent<AutoSpriteBase>();
        // Starts fully transparent, so nothing shows before StartAnimation runs.
        image.SetColor(Color.clear);
    }

    public void StartAnimation()
    {
        gameObject.renderer.enabled = true;

        // Stopping first keeps a repeated call from stacking tweens on the same object.
        iTween.Stop(gameObject);

        iTween.ValueTo(gameObject, iTween.Hash(
                                          "onupdate", "SetColor",
                                          "from", new Color(1f, 1f, 1f, 0f),
                                          "to", targetColor,
                                          "time", flashTime * .5f,
                                          "oncompletetarget", gameObject,
                                          "oncomplete", "ReverseAnimation",
                                          "easetype", iTween.EaseType.linear)
        );
    }

    private void ReverseAnimation()
    {
        iTween.Stop(gameObject);

        iTween.ValueTo(gameObject, iTween.Hash(
                                          "onupdate", "SetColor",
                                          "from", targetColor,
                                          "to", new Color(1f, 1f, 1f, 0f),
                                          "time", flashTime * .5f,
                                          "oncompletetarget", gameObject,
                                          "oncomplete", "StartAnimation",
                                          "easetype", iTween.EaseType.linear)
        );
    }

    public void StopAnimation()
    {
        iTween.Stop(gameObject);
        image.SetColor(Color.clear);
        gameObject.renderer.enabled = false;
    }
}
