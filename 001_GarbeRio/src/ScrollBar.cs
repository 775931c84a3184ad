using UnityEngine;

public class ScrollBar : MonoBehaviour
{
	[SerializeField]
	private SimpleSprite _background;
	[SerializeField]
	private SimpleSprite _bar;

	private float _barMaxPos;
	private bool _updateBarPos;

	private float normalHeight;

	private bool _inverse;

	public void Initialize(float containerHeight, float listHeight, bool inverse = false)
	{
		float multiplier = containerHeight / listHeight;
		normalHeight = multiplier * _background.height;
		
		_bar.SetSize(_background.width, normalHeight);

		_barMaxPos = _background.height - _bar.height;

		_inverse = inverse;
	}

	public void UpdateBarPosition(float normalizedPos)
	{
		if (_inverse)
		{
			normalizedPos = 1 - normalizedPos;
		}
	
		float adjust = 0;

		if (normalizedPos < 0)
		{
			adjust = normalizedPos;
			_bar.SetSize(_bar.width, normalHeight + adjust * _barMaxPos);
			adjust = 0;
		}
		else if (normalizedPos > 1)
		{
			adjust = normalizedPos - 1;
			_bar.SetSize(_bar.width, normalHeight - adjust * _barMaxPos);
		}

		// Clamp 
		normalizedPos = Mathf.Clamp(normalizedPos, 0, 1);

		Vector3 pos = _bar.transform.localPosition;
		pos.y = (normalizedPos + adjust) * -_barMaxPos;
		_bar.transform.localPosition = pos;
	}
}
