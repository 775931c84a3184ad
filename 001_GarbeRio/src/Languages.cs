/// <summary>
/// Each name is the name of its file in Resources/Translations.
/// </summary>
public enum Languages
{
	en_US,
	de_DE,
	zh_CN,
	fr_FR,
	it_IT,
	es_ES
}
