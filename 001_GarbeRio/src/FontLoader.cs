using UnityEngine;

/// <summary>
/// Sits beside a SpriteText and gives it the text of translationKey, or a text it is given, in the
/// current language.
/// </summary>
public class FontLoader : MonoBehaviour
{
	public int translationKey = -1;

	/// <summary>
	/// Shows the text of translationKey.
	/// </summary>
	public void SetString()
	{
		SetString(Translations.GetString(translationKey));
	}

	public void SetString(string text)
	{
		GetComponent<SpriteText>().Text = text;
	}

	/// <summary>
	/// After a change of language the text of translationKey is read again; a text without a key
	/// stays as it is.
	/// </summary>
	public void UpdateFont()
	{
		if (translationKey != -1)
		{
			SetString();
		}
	}
}
