/*
 * Shows a reward card that can be flipped between face and back and zoomed in and out when tapped.
 * A flip scales the card's x to 0 over half of RotateAnimationTime, moves backImage to the front
 * or back by flipping the sign of its local z, then scales x back out. Zooming tweens position and
 * scale together, and a tap is ignored while animationRunning is set. The scale tween's completion
 * callback is what clears animationRunning. A Card assigned mid-animation is held in switchToCard
 * and applied on the next RotateShow.
 */
using UnityEngine;
using System.Collections;
using GarbeRio.GameEngine;

public class IfZoomedCardReward : IfZoomedCard, IDismissable
{
	public float RotateAnimationTime = 0.5f;
	public float ZoomAnimationTime = 1f;

	public Transform backImage;
	/// <summary>
	/// The sign picks the side: +backImageZ when the card is shown, -backImageZ when hidden.
	/// </summary>
	private float backImageZ = 0.02f;

	private UIButton touchHandler;

	private Vector3 defaultPosition;
	private Vector3 defaultScale;
	
	private Vector3 zoomedPosition = new Vector3(0, 0, -2);
	private Vector3 zoomedScale = Vector3.one;

	/// <summary>
	/// Card that was assigned while an animation ran; it waits here until RotateShow applies it.
	/// </summary>
	private Card switchToCard = null;

	private bool zoomed = false;
	public bool Zoomed
	{
		get
		{
			return zoomed;
		}
		set
		{
			zoomed = value;
			// The tap area grows to 50x50 while zoomed, so a tap anywhere over the enlarged card
			// zooms it back out, and shrinks to 22x34 at normal size.
			BoxCollider collider = ((BoxCollider)touchHandler.collider);
			if (zoomed) {
				collider.size = new Vector3 (50, 50, 0);
			} else {
				collider.size = new Vector3 (22, 34, 0);
			}
			
		}
	}

	private bool animationRunning = false;
	public bool AnimationRunning
	{
		get
		{
			return animationRunning;
		}
	}
	
	private bool visible = true;

	public override Card Card
	{
		get
		{
			return base.Card;
		}
		set
		{
			if (!animationRunning)
			{
				base.Card = value;
			}
			else
			{
				// Changing the card mid-flip would swap its face partway through the animation, so
				// the new card is deferred.
				switchToCard = value;
			}
		}
	}	

	protected override void Start ()
	{
		base.Start ();
		
		touchHandler = transform.FindChild("TouchHandler").GetComponent<UIButton>();
		touchHandler.scriptWithMethodToInvoke = this;
		touchHandler.methodToInvoke = "CardPressed";
		
		// Caches the resting transform that ZoomOut returns to, so any zoom must start after Start
		// has run.
		defaultPosition = transform.localPosition;
		defaultScale = transform.localScale;
	}
	
	private void CardPressed()
	{
		Debug.Log ("Card pressed");
		// ZoomOut sets animationRunning, so the check below fails in the same call and one tap
		// never zooms out and back in.
		if (zoomed && !animationRunning)
		{
			ZoomOut ();
		}
		if (!zoomed && !animationRunning && visible)
		{
			ZoomIn ();
		}
	}
	
	/// <summary>
	/// Animations
	/// </summary>
	
	public void RotateShow(bool animate = true)
	{
		if (Card == null)
		{
			return;
		}
		
		// Applies a card that was deferred while an animation ran.
		if (switchToCard != null)
		{	
			base.Card = switchToCard;
			switchToCard = null;
		}
		
		visible = true;
		
		if (animate)
		{
			RotateCardAnimation(true);
		}
		else
		{
			backImage.localPosition = new Vector3(backImage.localPosition.x, backImage.localPosition.y, backImageZ);
		}
		
	}
	
	public void RotateHide(bool animate = true)
	{		
		visible = false;
		
		if (animate)
		{
			RotateCardAnimation(false);
		}
		else
		{
			backImage.localPosition = new Vector3(backImage.localPosition.x, backImage.localPosition.y, backImageZ*-1);
		}
		
	}
	
	private void RotateCardAnimation(bool visible)
	{
		// Only the visible field is read when the card is flipped, in ScaleToZeroCompleted, so
		// RotateShow and RotateHide set it before calling here.
		animationRunning = true;
		
		Hashtable ht = iTween.Hash("time", RotateAnimationTime*0.5f, "islocal", true, "x", 0, "oncomplete", "ScaleToZeroCompleted", "oncompletetarget", this.gameObject);
		iTween.ScaleTo(gameObject, ht);
    }
	
	private void ScaleToZeroCompleted()
	{
		// Swaps the back image's depth while the card is edge-on, at x scale 0, so the face change
		// is not seen.
		float z = visible ? backImageZ : backImageZ*-1;
		backImage.localPosition = new Vector3(backImage.localPosition.x, backImage.localPosition.y, z);
	
		// Scales back out to a fixed 0.35, not to defaultScale.x.
		Hashtable ht = iTween.Hash("time", RotateAnimationTime*0.5f, "islocal", true, "x", 0.35f, "oncomplete", "AnimationComplete", "oncompletetarget", this.gameObject);
		iTween.ScaleTo(gameObject, ht);
	}
	
	private void RotateShowAnimationComplete()
	{
		AnimationComplete();
	}
	
	private void RotateHideAnimationComplete()
	{
		AnimationComplete();
		
		if (switchToCard != null)
		{	
			base.Card = switchToCard;
			RotateShow(true);
		}
	}
	
	/// <summary>
	/// Zoom
	/// </summary>
	
	private void ZoomIn()
	{
		Zoomed = true;
		animationRunning = true;
		
		Hashtable htMove = iTween.Hash("time", ZoomAnimationTime, "islocal", true,  "x", zoomedPosition.x, "y", zoomedPosition.y, "z", zoomedPosition.z);
	    // Only the scale tween has a completion callback, and both tweens share ZoomAnimationTime,
	    // so the move tween ends at the same moment.
	    Hashtable htScale = iTween.Hash("time", ZoomAnimationTime, "islocal", true, "x", zoomedScale.x, "y", zoomedScale.y, "z", zoomedScale.z, "oncomplete", "AnimationComplete", "oncompletetarget", this.gameObject);
		
		iTween.MoveTo(gameObject, htMove);
		iTween.ScaleTo(gameObject, htScale);
	}
	
	public void ZoomOut()
	{		
		Zoomed = false;
		animationRunning = true;
		
		Hashtable htMove = iTween.Hash("time", ZoomAnimationTime, "islocal", true,  "x", defaultPosition.x, "y", defaultPosition.y, "z", defaultPosition.z);
	    Hashtable htScale = iTween.Hash("time", ZoomAnimationTime, "islocal", true, "x", defaultScale.x, "y", defaultScale.y, "z", defaultScale.z, "oncomplete", "AnimationComplete", "oncompletetarget", this.gameObject);
		
		iTween.MoveTo(gameObject, htMove);
		iTween.ScaleTo(gameObject, htScale);
		
	}
	
	private void AnimationComplete()
	{
		animationRunning = false;
	}

	/// <summary>
	/// The time argument is ignored, and the zoom-out uses ZoomAnimationTime.
	/// </summary>
	public void IDismissable_Dismiss (float time)
	{		
		ZoomOut();
	}
}
