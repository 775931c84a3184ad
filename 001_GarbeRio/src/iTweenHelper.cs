/*
 * Fades or recolours a GameObject by attaching a helper component that runs an iTween value tween
 * and sends each step as a SetColor message. The Fade overloads only fill in defaults and choose
 * the start and end colours. TweenToColor copies these into the helper's fields, and TweenColor
 * starts the tween from those fields. GetHelper reuses one helper per object, stops its running
 * tweens and schedules the helper's removal one second after the fade should end.
 */
using UnityEngine;

public partial class iTweenHelper : MonoBehaviour 
{
	public static iTweenHelper GetHelper( GameObject go, float timeNeeded )
	{
		// This stops every iTween on the object, not only colour tweens, so starting a fade also
		// cancels any move in progress.
		iTween.Stop( go );
		
		iTweenHelper helper;
		helper = go.GetComponent< iTweenHelper >();
		
		if ( helper == null )
			helper = go.AddComponent< iTweenHelper >();
		
		// Cancelling first makes a later fade replace the earlier removal time; with timeNeeded 0
		// nothing is scheduled and the helper stays.
		helper.CancelInvoke("DestroyHelper");
		if (timeNeeded > 0)
		{
			helper.Invoke( "DestroyHelper", timeNeeded + 1.0f );
		}
		
		return helper;
	}
	
	public static void TweenToColor( GameObject go, UnityEngine.Color fromColor, UnityEngine.Color toColor, float time, float delay = 0f )
	{
		iTweenHelper.TweenToColor( go, fromColor, toColor, time, delay, true );
	}
	
	public static void TweenToColor( GameObject go, UnityEngine.Color fromColor, UnityEngine.Color toColor, float time, float delay, bool includeChildren )
	{
		// The helper's lifetime covers delay plus duration: time 0.5 with delay 0.2 removes it
		// after 1.7 s.
		iTweenHelper helper = iTweenHelper.GetHelper( go, time + delay );
		helper.fadeTime = time;
		helper.delay = delay;
		helper.fromColor = fromColor;
		helper.toColor = toColor;
		helper.includeChildren = includeChildren;
		helper.TweenColor();
	}
	
	public static void FadeInGameObject( GameObject go, float time, float delay = 0f )
	{
		// The defaults are white, children included, and full alpha for a fade in or zero alpha
		// for a fade out.
		iTweenHelper.FadeInGameObject(go, time, delay, 1f, true, false);
	}
	
	public static void FadeInGameObject( GameObject go, float time, float delay , float toAlpha )
	{
		iTweenHelper.FadeInGameObject(go, time, delay, toAlpha, true, false);
	}
	
	public static void FadeInGameObject(GameObject go, float time, float delay, float toAlpha, bool includeChildren)
	{
		iTweenHelper.FadeInGameObject(go, time, delay, toAlpha, includeChildren, false);	
	}
	
	public static void FadeInGameObject( GameObject go, float time, float delay , float toAlpha, bool includeChildren, bool toBlack)
	{
		UnityEngine.Color fromColor;
		UnityEngine.Color toColor;
		
		GetFromAndToColors(true, toBlack, out fromColor, out toColor, toAlpha);
		iTweenHelper.TweenToColor( go, fromColor, toColor, time, delay, includeChildren);
	}
	
	public static void FadeOutGameObject( GameObject go, float time, float delay = 0f )
	{
		iTweenHelper.FadeOutGameObject(go, time, delay, 0f, true, false);
	}
	
	public static void FadeOutGameObject( GameObject go, float time, float delay , float toAlpha )
	{
		iTweenHelper.FadeOutGameObject(go, time, delay, toAlpha, true, false);
	}
	
	public static void FadeOutGameObject(GameObject go, float time, float delay, float toAlpha, bool includeChildren)
	{
		iTweenHelper.FadeOutGameObject(go, time, delay, toAlpha, includeChildren, false);	
	}

	public static void FadeOutGameObject( GameObject go, float time, float delay , float toAlpha, bool includeChildren, bool toBlack)
	{
		UnityEngine.Color fromColor;
		UnityEngine.Color toColor;
		
		GetFromAndToColors(false, toBlack, out fromColor, out toColor, toAlpha);
		
		iTweenHelper.TweenToColor( go, fromColor, toColor, time, delay, includeChildren);
	}
	
	/// <summary>
	/// White, or black with toBlack; a fade in goes from alpha 0 to alpha, a fade out from alpha 1.
	/// </summary>
	private static void GetFromAndToColors( bool fadeIn, bool toBlack, out UnityEngine.Color fromColor, out UnityEngine.Color toColor, float alpha )
	{
		float rgb = toBlack ? 0f : 1f;
		fromColor = new UnityEngine.Color(rgb, rgb, rgb, fadeIn ? 0f : 1f);
		toColor = new UnityEngine.Color(rgb, rgb, rgb, alpha);
	}
	
	public float delay;
	public float fadeTime = 1.0f;
	public UnityEngine.Color fromColor;
	public UnityEngine.Color toColor;
	public bool includeChildren;
	
	public void UpdateColor( UnityEngine.Color color )
	{
		if ( includeChildren )
		{
			// DontRequireReceiver lets objects without a SetColor method be skipped instead of
			// raising an error.
			BroadcastMessage( "SetColor", color, SendMessageOptions.DontRequireReceiver );
		}
		else
		{
			SendMessage( "SetColor", color, SendMessageOptions.DontRequireReceiver );
		}
	}
	
	public void TweenColor()
	{
		// The tweens are stopped again here because TweenColor is public and can be called on its
		// own after the fields change.
		iTween.Stop(gameObject);
		iTween.ValueTo( gameObject, iTween.Hash(
			"onupdate", "UpdateColor", 
			"from", fromColor, "to", toColor, 
			"time", fadeTime, 
			"delay", delay, 
			"easetype", iTween.EaseType.linear
			)
		);
	}

	public void DestroyHelper()
	{
		Destroy( this );
	}
}
