using UnityEngine;

/// <summary>
/// If zoomed object contains this script ZoomView will fade in and out the zoomed object, together with it's parent
/// </summary>
public class IfZoomedObject : MonoBehaviour, IDismissable
{
	/// <summary>
	/// Must be assigned: FadeIn and FadeOut fade this parent along with the object.
	/// </summary>
	public Transform fadeParent;
	
	public MonoBehaviour fadeOutCompleteHandlerScript;
	public string fadeOutCompleteMethodName;
	
	void Awake ()
	{
	}
	
	// Use this for initialization
	protected virtual void Start ()
	{
	}
	
	public virtual void FadeIn(float time)
	{
		// Colours are set to clear first so the fade starts from fully transparent instead of
		// flashing at full opacity.
		BroadcastMessage("SetColor", Color.clear, SendMessageOptions.DontRequireReceiver);
		iTweenHelper.FadeInGameObject(gameObject, time, 0f, 1f, false);
		iTweenHelper.FadeInGameObject(fadeParent.gameObject, time, 0f, 1f, true);
	}
	
	public virtual void FadeOut(float time)
	{	
		iTweenHelper.FadeOutGameObject(gameObject, time, 0f, 0f, false, false);
		iTweenHelper.FadeOutGameObject(fadeParent.gameObject, time, 0f);
		
		if (fadeOutCompleteHandlerScript != null)
		{
			// The handler method is invoked after the fade time, when the fade-out should be
			// finished.
			fadeOutCompleteHandlerScript.Invoke(fadeOutCompleteMethodName, time);
		}
	}
	
	public void IDismissable_Dismiss (float time)
	{
		FadeOut(time);
	}
	
}
