/*
 * Fills one player panel in the match intro with the hero's name and card image and the player's
 * name and rating.
 */
using UnityEngine;
using GarbeRio.GameEngine;

public class MatchIntroPlayerInfo : MonoBehaviour
{
	private Transform imageParent;
	
	private SpriteText txtHeroName;
	private SpriteText txtPlayerName;
	private SpriteText txtPlayerRating;
	
	private GameObject goHeroCard;
	
	void Awake ()
	{
		imageParent = transform.FindChild("Hero image");
		txtHeroName = transform.FindChild("Hero name").GetComponent<SpriteText>();
		txtPlayerName = transform.FindChild("Player name").GetComponent<SpriteText>();
		txtPlayerRating = transform.FindChild("Player rating").GetComponent<SpriteText>();
	}
	
	public void Initialize(int heroCardId, string name, int rating)
	{
		// Looks up a copy of the hero card by id. Its prefab is placed at the origin of the "Hero
		// image" child.
		Card heroCard = CardManager.GetCopyOfCard(heroCardId);
		txtHeroName.Text = Translations.GetString(heroCard.NameKey).ToUpper();
		goHeroCard = CardToPrefab.getPrefabFor(heroCard, false, false, false, false);
		goHeroCard.transform.parent = imageParent;
		goHeroCard.transform.localPosition = Vector3.zero;
		txtPlayerName.Text = name.ToUpper();
		
		// The rating text uses one of two translated formats, picked by
		// SinglePlayerGame.gameStarted: a format string with the rating inserted, or a label
		// followed by a space and the rating.
		if (SinglePlayerGame.gameStarted)
		{
			txtPlayerRating.Text = string.Format(Translations.GetString(1381), rating.ToString());
		}
		else
		{
			txtPlayerRating.Text = Translations.GetString(1141) + " " + rating.ToString();
		}
	}
}
