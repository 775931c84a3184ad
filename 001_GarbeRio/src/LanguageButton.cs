using UnityEngine;

/// <summary>
/// Visual element in the Menu for showing the flags.
/// </summary>
public class LanguageButton : MonoBehaviour
{
	// ----------------------------- INSPECTOR VARIABLES -------------------------

	[SerializeField]
	private PackedSprite _flag;
  
	/// <summary>
	/// Button and label must be assigned in the inspector; the accessors do no null check.
	/// </summary>
	[SerializeField]
	private UIButton _button;

	[SerializeField]
	private SpriteText _text;

	// ----------------------------- SIMPLE ACCESSORS  --------------------------------------
  
	public UIButton Button
	{
		get { return _button; }
	}
	
	public string Text
	{
		get { return _text.Text; }
		set { _text.Text = value; }
	}

	// ----------------------------- UNITY CALLBACKS -------------------------
  
	void Awake() { gameObject.name = Translations.CurrentLanguage.ToString(); }

	/// <summary>
	/// Plays the flag animation whose name matches this object's name, so the object must be named
	/// after a language first.
	/// </summary>
	void Start() { _flag.PlayAnim(this.name); }

}
