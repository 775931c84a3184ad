using UnityEngine;
using System.Collections;

/// <summary>
/// Spinning marker for the chosen unit; while visible it turns clockwise once every
/// timeToRotateFullCircle seconds.
/// </summary>
public class IfUnitChosen : MonoBehaviour {

    private PackedSprite image;
    public float timeToRotateFullCircle = 1; // Time in seconds
    private float degreesPerSecond;
    private bool visible = false;


	// Use this for initialization
	void Start ()
	{
        image = GetComponent<PackedSprite>();
        image.SetColor(Color.clear);
	}

    public void SetVisible(bool a)
    {
        // Special case if we're trying to set it to the state it already has, do nothing
        if (visible != a)
        {
            visible = a;
            renderer.enabled = a;
            // Stops the earlier spin so repeated show calls never stack rotation coroutines.
            StopAllCoroutines();
            if (a)
            {
                image.SetColor(Color.white);
                StartCoroutine(AnimUpdate());
            }
            else
            {
                image.SetColor(Color.clear);
            }
        }
    }

    private IEnumerator AnimUpdate()
    {
        while (true)
        {
            // With timeToRotateFullCircle of 1 and a 60 fps frame, this turns 6 degrees per frame;
            // zero would divide by zero.
            float rotationAmount = (360f / timeToRotateFullCircle) * Time.deltaTime;
            gameObject.transform.Rotate(0, 0, -rotationAmount);
            yield return new WaitForEndOfFrame();
        }
    
    }


}
