/*
 * Draws a guide arrow toward an end point from a start that is either fixed or read each frame
 * from a followed Transform. Update puts the object at the end, turns it along the line and
 * stretches the shaft to cover the gap. Two iTween value tweens feed back through callbacks. One
 * swings headOffset so the head slides along the line. The other fades shaft and head between
 * white and clear when the arrow is too short or the followed object leaves worldBounds.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialArrowBig : MonoBehaviour {
	[SerializeField]
	Transform shaft;
	[SerializeField]
	Transform head;
	[SerializeField]
	Transform effect;
	[SerializeField]
	List<Transform> _arrows;
	
	bool visible = false;
	Vector3 _startPoint = new Vector3();
	Vector3 _endPoint = new Vector3();
	Transform _startTransform;

	/// <summary>
	/// The bounds are centred on the origin with a size of 30 by 60 by 100, so a followed object is
	/// inside when x is within ±15, y within ±30 and z within ±50.
	/// </summary>
	Bounds worldBounds = new Bounds(new Vector3(0, 0, 0), new Vector3(30, 60, 100));

	float maxHeadOffset = 1.5f;
	float headAnimTime = 1;
	float headOffset = 0;
	float arrowMove = 0;

	/// <summary>
	/// tweenToClear marks the arrow as faded or fading out; tweenCloser marks that the head last
	/// slid away from the end.
	/// </summary>
	bool tweenToClear = false;
	bool tweenCloser = false;

	void Start()
	{
		if (shaft == null || head == null)
			Debug.LogError("Tutorialarrow broken, fix from prefab");

		HideArrow();
	}

	public void ShowArrow(Vector3 startPoint, Vector3 endPoint)
	{
		visible = true;
		_startTransform = null;
		_startPoint = startPoint;
		_endPoint = endPoint;
	}

	public void ShowArrow(Transform startPoint, Vector3 endPoint)
	{
		visible = true;
		_startPoint = startPoint.position;
		_endPoint = endPoint;
		_startTransform = startPoint;

		// Starting outside the region clears both sprites at once and sets tweenToClear, so Update
		// fades them back in after the object enters.
		if (!worldBounds.Contains(_startTransform.position))
		{
			UpdateShaftColor(Color.clear);
			UpdateHeadColor(Color.clear);
			tweenToClear = true;
		}
	}

	void Update () {
		
		if (visible)
		{
			if (_startTransform != null)
			{
				_startPoint = _startTransform.position;
			}

			// Both points take the start's depth, capped at -14, so the arrow lies in a single
			// z-plane.
			_startPoint = new Vector3(_startPoint.x, _startPoint.y, Mathf.Min(_startPoint.z, -14.0f));
			_endPoint = new Vector3(_endPoint.x, _endPoint.y, Mathf.Min(_startPoint.z, -14.0f));

			var direction = _endPoint - _startPoint;
			// The shaft begins 5.4 units from the start toward the end, clear of the source; the
			// start itself stays where it is.
			Vector3 shiftedStart = _startPoint + direction.normalized * 5.4f;

			float distance;
			Vector3 followPosition = _endPoint - direction.normalized * headOffset;

			transform.position = followPosition;

			// Atan2(x, y) measures the angle from +y, and Euler z turns counterclockwise, hence
			// the minus sign: a direction of (1, 0) gives 90 and a rotation of -90, which points
			// right.
			float r = (Mathf.Atan2(direction.x, direction.y) * 180 / Mathf.PI);
			transform.rotation = Quaternion.Euler(0.0f,0.0f,-r);

			// Once the head sits behind the shifted start, the offset points the other way and the
			// shaft length drops to zero.
			if ((transform.position - shiftedStart).normalized == direction.normalized)
			{
				distance = Vector3.Distance(shiftedStart, transform.position);
			} else {
				distance = 0;
			}

			shaft.localScale = new Vector3(1.25f, distance * 0.19878049f, 1);
			
			// Sliding begins only when the shaft is longer than the 1.5-unit swing, and each leg
			// lasts headAnimTime.
			if (!tweenCloser && headOffset == 0 && distance > maxHeadOffset)
			{
				iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", maxHeadOffset, "time", headAnimTime, "onupdate", "UpdateHeadPos", "onupdatetarget", gameObject));
				tweenCloser = true;
			}
			else if (tweenCloser && headOffset == maxHeadOffset)
			{
				iTween.ValueTo(gameObject, iTween.Hash("from", maxHeadOffset, "to", 0.0f, "time", headAnimTime, "onupdate", "UpdateHeadPos", "onupdatetarget", gameObject));
				tweenCloser = false;
			}

			if (!tweenToClear)
			{
				// The arrow fades out when there is no shaft to draw or the followed object has
				// left the region.
				if ((distance == 0) || (_startTransform != null && ! worldBounds.Contains(_startTransform.position)))
				{
					tweenToClear = true;
					iTween.ValueTo(shaft.gameObject, iTween.Hash("from", Color.white, "to", Color.clear, "time", 0.1f, "onupdate", "UpdateShaftColor", "onupdatetarget", gameObject));
					iTween.ValueTo(head.gameObject, iTween.Hash("from", Color.white, "to", Color.clear, "time", 0.1f, "onupdate", "UpdateHeadColor", "onupdatetarget", gameObject));
				}
			}
			if( tweenToClear && distance > 0 && (_startTransform == null || worldBounds.Contains(_startTransform.position)))
			{
				tweenToClear = false;
				iTween.ValueTo(shaft.gameObject, iTween.Hash("from", Color.clear, "to", Color.white, "time", 0.1f, "onupdate", "UpdateShaftColor", "onupdatetarget", gameObject));
				iTween.ValueTo(head.gameObject, iTween.Hash("from", Color.clear, "to", Color.white, "time", 0.1f, "onupdate", "UpdateHeadColor", "onupdatetarget", gameObject));
			}
		}
	}

	void UpdateHeadPos(float value)
	{
		headOffset = value;
	}

	void UpdateShaftColor(Color color)
	{
		shaft.GetComponent<SimpleSprite>().SetColor(color);
	}
	void UpdateHeadColor(Color color)
	{
		head.GetComponent<PackedSprite>().SetColor(color);
	}
	
	void UpdateEffect(Vector3 direction, float distance)
	{
		// arrowMove wraps within [0, 1), and each arrow is shifted a further 1/Count of the cycle:
		// with three arrows at 0.5 the phases are 0.5, 0.83 and 0.17.
		arrowMove += 0.01f;
		if (arrowMove >= 1)
			arrowMove -= 1;

		for (int i = 0; i < _arrows.Count; i++)
		{
			float arrowMovePoint = (arrowMove + ((1.0f / (float)_arrows.Count) * i));
			if (arrowMovePoint > 1)
				arrowMovePoint -= 1;
			
			// Each small arrow travels from one unit behind the start to two units short of the
			// end, 5 units nearer in z, shrinking to 0.6 and fading as its phase rises.
			_arrows[i].position = Vector3.Lerp(_startPoint - (direction.normalized), _endPoint - (direction.normalized * 2), arrowMovePoint) + new Vector3(0, 0, -5);
			_arrows[i].localScale = Vector3.Lerp(Vector3.one, new Vector3(0.6f, 0.6f, 0.6f), arrowMovePoint);

			if (distance > 1.0f)
			{
				_arrows[i].GetComponent<PackedSprite>().SetColor(new Color(1, 1, 1, Mathf.Lerp(1.0f, 0.0f, arrowMovePoint)));
			}
			else
			{
				_arrows[i].GetComponent<PackedSprite>().SetColor(new Color(1, 1, 1, 0));
			}
		}
	}

	public void HideArrow()
	{
		transform.position = new Vector3(100, 100, 0);
		visible = false;
	}
}
