/*
 * Places the up or down indicator to the left of this object's child SpriteText, at a distance set
 * by the text's width.
 */
using UnityEngine;

public class IndicatorTextPlacement : MonoBehaviour
{
	Transform iDown;
	Transform iUp;
	
	// Use this for initialization
	void Start ()
	{
		iDown = transform.FindChild("Indicator down");
		iUp = transform.FindChild("Indicator up");
	}
	
	public void UpdatePlacement(bool change)
	{
		float width = transform.GetComponentInChildren<SpriteText>().TotalWidth;
		// For a TotalWidth of 4 the offset is 4/2 + 0.5 = 2.5, so the indicator sits at this
		// object's x minus 2.5.
		width = width / 2 + 0.5f;
		if (change)
		{
			iUp.localPosition = new Vector3(transform.localPosition.x-width, -0.75f, 0);
		}
		else
		{
			iDown.localPosition = new Vector3(transform.localPosition.x-width, -0.75f, 0);		
		}
	}
}
