using UnityEngine;

/// <summary>
/// The profile button of a friends list row; it sits on the row's UIButton and is tinted grey when
/// the friend is offline.
/// </summary>
public class ProfileButton : MonoBehaviour
{
	public UIButton UIButton
	{
		get { return GetComponent<UIButton>(); }
	}

	public void AddValueChangedDelegate(EZValueChangedDelegate del)
	{
		UIButton.AddValueChangedDelegate(del);
	}

	public void RemoveValueChangedDelegate(EZValueChangedDelegate del)
	{
		UIButton.RemoveValueChangedDelegate(del);
	}

	public void UpdateColors(bool online)
	{
		UIButton.SetColor(!online ? Color.gray : Color.white);
	}
}
