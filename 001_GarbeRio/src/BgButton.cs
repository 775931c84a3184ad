using UnityEngine;

/// <summary>
/// A full-screen background button. While enabled it catches taps and its UIButton calls the
/// method of the given script by name.
/// </summary>
public class BgButton : MonoBehaviour
{
	public void Enable()
	{
		gameObject.SetActive(true);
	}

	public void Enable(MonoBehaviour target, string method)
	{
		UIButton button = GetComponent<UIButton>();
		button.scriptWithMethodToInvoke = target;
		button.methodToInvoke = method;
		Enable();
	}

	public void Disable()
	{
		gameObject.SetActive(false);
	}
}
