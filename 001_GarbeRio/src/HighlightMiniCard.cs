using UnityEngine;
using System.Collections;

/// <summary>
/// Controls the animation and visibility of the highlight effect around miniature cards.
/// </summary>
public class HighlightMiniCard: MonoBehaviour {
	PackedSprite image;
	bool visible=false;
	public float timeToRotateFullCircle = 1.0f;
	public Color color = new Color(1,1,1,1);

	/// <summary>
	/// get the highlight sprite
	/// and hide it
	/// </summary>
	void Start ()
	{
		image = GetComponent<PackedSprite>();
		image.SetColor(Color.clear);
		
	}
	/// <summary>
	/// Shows or hides the highlight effect.
	/// </summary>
	public void SetVisible(bool visible)
	{
		// Acting only on a change keeps repeated calls from restarting the rotation coroutine.
		// Stopping every coroutine first ensures at most one AnimUpdate runs.
		if (this.visible != visible)
		{
			this.visible = visible;
			gameObject.renderer.enabled = visible;

			//shut-off animation coroutine
			StopAllCoroutines();

			//set-off or restart
			if( visible )
				StartCoroutine(AnimUpdate());
			else
				image.SetColor(Color.clear);
		}
		
	}
	
	/// <summary>
	/// Updates the animation of the highlight effect
	/// </summary>
	IEnumerator AnimUpdate()
	{
		//rotationspeed is a full circle / x seconds

		while (visible){
			//set the highlight color, if not already set
			if (image.Color != color)
				image.SetColor(color);
			
			// Degrees for this frame. With timeToRotateFullCircle 1.0 at 60 fps, that is 6 degrees
			// per frame, clockwise because of the negative Z.
			float rotationAmount = 360.0f/timeToRotateFullCircle*Time.deltaTime;
			
			gameObject.transform.Rotate(0, 0, -rotationAmount);
			
			yield return null; 
		}
	}
		
	
	
	
}
