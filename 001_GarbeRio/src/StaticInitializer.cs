/*
 * Once, before the type's first use, passes the text of the "cards" TextAsset from Resources to
 * CardManager.
 */
using UnityEngine;
using GarbeRio.GameEngine;

public class StaticInitializer
{
	static StaticInitializer()
	{
		TextAsset cardsXmlTextAsset = Resources.Load("cards", typeof(TextAsset)) as TextAsset;
		string xmlString = cardsXmlTextAsset.text;
		
		CardManager.Initialize(xmlString);
	}
}
