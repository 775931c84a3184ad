/*
 * Spins the attached sprite clockwise and keeps its tint at the configured color, from a coroutine
 * started on each enable.
 */
using UnityEngine;
using System.Collections;

public class HighlightButton : MonoBehaviour
{
	private PackedSprite image;
	public float timeToRotateFullCircle = 1;
	public Color color = new Color(1, 1, 1, 1);
	private bool visible = true;
	
	void Awake()
	{
		image = this.GetComponent<PackedSprite>();
	}
	
	void OnEnable()
    {
        StartCoroutine(AnimUpdate());
    }
	
	IEnumerator AnimUpdate()
    {
        while (visible)
        {
			if (image.Color != color)
				image.SetColor(color);
			
			// With timeToRotateFullCircle at 2, this is 180 degrees per second times the frame
			// time.
			float rotationAmount = (360/timeToRotateFullCircle) * Time.deltaTime;
			gameObject.transform.Rotate(0, 0, -rotationAmount);
		
            yield return null;
        }
    }
}
