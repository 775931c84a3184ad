using UnityEngine;

/// <summary>
/// One rectangle of the animated menu background; MenuBackgroundAnimation turns it around
/// rotationPoint at rotationSpeed.
/// </summary>
public class BackgroundRectangle : MonoBehaviour
{
	public bool animateFade;
	public Vector3 rotationPoint;
	public float rotationSpeed;
}
