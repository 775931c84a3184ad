/*
 * Fills one player's panel on the result screen. Awake finds the hero image anchor and the name
 * and level text loaders. Each Initialize method spawns the card prefab for a hero id under that
 * anchor, then sets the name and a formatted level line. The local side takes its level from
 * XPManager and the opponent side from MainSupport.opponentLevel.
 */
using UnityEngine;
using GarbeRio.GameEngine;

public class ResultScreenHeroInfo : MonoBehaviour {

	GameObject goHeroCard;
	Transform imageParent;

	FontLoader txtPlayerName;
	
	SpriteText txtPlayerRatingTitle;
	FontLoader txtPlayerRating;

	// Use this for initialization
	void Awake () {
		imageParent = transform.FindChild("Hero image");
		
		// A lookup failure is only logged, and the text fields then stay null.
		try
		{
			txtPlayerName = transform.FindChild("Player name").GetComponent<FontLoader>();
			txtPlayerRating = transform.FindChild("Player level").GetComponent<FontLoader>();
		}
		catch(System.Exception ex)
		{
			Debug.Log(ex);
		}
	}
	
	public void InitializeLocal(int heroCardId, string name)
	{
		Card c = CardManager.GetCopyOfCard(heroCardId);
		goHeroCard = CardToPrefab.getPrefabFor(c,false,false,false,false);
		// Zeroing the local position after parenting centres the card on the image anchor.
		goHeroCard.transform.parent = imageParent;
		goHeroCard.transform.localPosition = Vector3.zero;

        txtPlayerName.SetString(name);

		txtPlayerRating.SetString(string.Format(Translations.GetString(1381), XPManager.Instance.currentLevel));
	}

	public void InitializeOpponent(int heroCardId, string name)
	{
		Card c = CardManager.GetCopyOfCard(heroCardId);
		goHeroCard = CardToPrefab.getPrefabFor(c,false,false,false,false);

		goHeroCard.transform.parent = imageParent;
		goHeroCard.transform.localPosition = Vector3.zero;
		
		txtPlayerName.SetString(name);

		txtPlayerRating.SetString(string.Format(Translations.GetString(1381), MainSupport.opponentLevel));
	}
}
