/*
 * Shows a small arrow at a given point, rotated about z to face one of four directions, and bobs
 * it in a loop until it is hidden. SetupArrow records the rest position. The Bounce coroutine
 * snaps back to that position at the start of each cycle, and StopBouncing restores it before
 * HideArrow moves the arrow out of view. Both halves of a bounce are iTween moves named "boing",
 * so StopBouncing can cancel whichever one is running.
 */
using UnityEngine;
using System.Collections;

public class TutorialArrow : MonoBehaviour {
	
	public enum ArrowDirection
	{
		UP = 1,
		DOWN = 2,
		LEFT = 3,
		RIGHT = 4,
	}
	
	private ArrowDirection currentDirection;
	public ArrowDirection CurrentDirection
	{
		get {return currentDirection;}
		private set { currentDirection = value; }
	}
	
	private bool bouncing;
	public bool Bouncing
	{
		get { return bouncing; }
		private set { bouncing = value; }
	}
	
	Vector3 currentOriginalPosition;
	
	public void SetupArrow(Vector3 position, ArrowDirection direction)
	{
		currentOriginalPosition = position;
		transform.position = position;
		CurrentDirection = direction;
		
		
		// Rotation turns counterclockwise about z from an upward arrow: DOWN is 180, LEFT is 90
		// and RIGHT is 270.
		switch(direction)
		{
			case ArrowDirection.UP:
				transform.rotation = Quaternion.Euler(0, 0, 0);
				break;
			case ArrowDirection.DOWN:
				transform.rotation = Quaternion.Euler(0, 0, 180);
				break;
			case ArrowDirection.LEFT:
				transform.rotation = Quaternion.Euler(0, 0, 90);
				break;
			case ArrowDirection.RIGHT:
				transform.rotation = Quaternion.Euler(0, 0, 270);
				break;
			default:
				transform.rotation = Quaternion.Euler(0, 0, 0);
				break;
		}
		
		StartBouncing();
	}
	
	public void HideArrow()
	{
		StopBouncing();
		transform.position = new Vector3(200, 200, 200);
	}
		
	private void StartBouncing()
	{
		Bouncing = true;
		StartCoroutine(Bounce());
	}
	
	private void StopBouncing()
	{
		Bouncing = false;
		StopAllCoroutines();
		iTween.StopByName(gameObject, "boing");
		transform.position = currentOriginalPosition;
	}
	
	private IEnumerator Bounce()
	{
		while(Bouncing)
		{
			gameObject.transform.position = currentOriginalPosition;
			iTween.MoveBy(gameObject, iTween.Hash("name", "boing", 
				"amount", new Vector3(0, 2, 0), 
				"time", .4f,
				"easetype", iTween.EaseType.easeInQuad,
				"oncomplete", "BounceBack"));
			
			// The move up and the move back take 0.4 s each, so the 0.85 s wait leaves about 0.05
			// s at rest before the next bounce.
			yield return new WaitForSeconds(0.85f);
		}
	}
	
	private void BounceBack()
	{
		iTween.MoveBy(gameObject, iTween.Hash("name", "boing", "amount", new Vector3(0, -2, 0), "time", .4f, "easetype", iTween.EaseType.easeOutQuad));
	}
}
