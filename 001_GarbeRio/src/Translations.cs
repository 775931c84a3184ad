using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The texts of the current language, read from Resources/Translations/&lt;language&gt;.txt, one
/// "id=text" a line ("\n" in a text is a line break). The language is kept through SaveManager.
/// </summary>
public static class Translations
{
	public static event Action LanguageChangedEvent;

	private static Dictionary<string, string> _strings;
	private static Languages _currentLanguage;

	public static Languages CurrentLanguage
	{
		get
		{
			if (_strings == null)
			{
				Load(SystemLanguageToLanguage(SaveManager.GetLanguage()));
			}
			return _currentLanguage;
		}
	}

	/// <summary>
	/// The text of an id, or null when the current language has none.
	/// </summary>
	public static string GetString(string key)
	{
		if (_strings == null)
		{
			Load(SystemLanguageToLanguage(SaveManager.GetLanguage()));
		}

		string text;
		if (_strings.TryGetValue(key, out text))
		{
			return text;
		}
		return null;
	}

	public static string GetString(int key)
	{
		return GetString(key.ToString());
	}

	public static string GetString(int key, params object[] args)
	{
		string text = GetString(key);
		if (text == null)
		{
			return null;
		}
		return string.Format(text, args);
	}

	/// <summary>
	/// code is a Languages name, as the translation files are named.
	/// </summary>
	public static void ChangeLanguage(string code)
	{
		Languages language = (Languages)Enum.Parse(typeof(Languages), code);

		SaveManager.SetLanguage(LanguageToSystemLanguage(language));
		Load(language);

		if (LanguageChangedEvent != null)
		{
			LanguageChangedEvent();
		}
	}

	/// <summary>
	/// The language's own name for itself.
	/// </summary>
	public static string EnumToLanguage(Languages language)
	{
		switch (language)
		{
			case Languages.de_DE:	return "Deutsch";
			case Languages.zh_CN:	return "中文";
			case Languages.fr_FR:	return "Français";
			case Languages.it_IT:	return "Italiano";
			case Languages.es_ES:	return "Español";
		}
		return "English";
	}

	private static void Load(Languages language)
	{
		_currentLanguage = language;
		_strings = new Dictionary<string, string>();

		TextAsset file = Resources.Load("Translations/" + language.ToString(), typeof(TextAsset)) as TextAsset;
		if (file == null)
		{
			Debug.LogError("Translations: no file for " + language);
			return;
		}

		foreach (string line in file.text.Split('\n'))
		{
			int separator = line.IndexOf('=');
			if (separator <= 0)
			{
				continue;
			}
			_strings[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).TrimEnd('\r').Replace("\\n", "\n");
		}
	}

	/// <summary>
	/// A device language the game has no translation for gives English.
	/// </summary>
	private static Languages SystemLanguageToLanguage(SystemLanguage language)
	{
		switch (language)
		{
			case SystemLanguage.German:		return Languages.de_DE;
			case SystemLanguage.Chinese:	return Languages.zh_CN;
			case SystemLanguage.French:		return Languages.fr_FR;
			case SystemLanguage.Italian:	return Languages.it_IT;
			case SystemLanguage.Spanish:	return Languages.es_ES;
		}
		return Languages.en_US;
	}

	private static SystemLanguage LanguageToSystemLanguage(Languages language)
	{
		switch (language)
		{
			case Languages.de_DE:	return SystemLanguage.German;
			case Languages.zh_CN:	return SystemLanguage.Chinese;
			case Languages.fr_FR:	return SystemLanguage.French;
			case Languages.it_IT:	return SystemLanguage.Italian;
			case Languages.es_ES:	return SystemLanguage.Spanish;
		}
		return SystemLanguage.English;
	}
}
