using UnityEngine;
using System.Collections;
using GarbeRio.GameEngine;


/// <summary>
/// Handles the overlay card layer for cards that are disabled on hand view, miniCard view, and creature inspector view
/// </summary>
public class IfDisabledCardLayer : MonoBehaviour {

	private Card card;
	private PackedSprite disableOverlay;
	private TYPE type;
	/// <summary>
	/// Guards OnEnable so no loop starts before Start has resolved the card and the layer type.
	/// </summary>
	private bool started = false;
	private HighlightMiniCard highlight;
	public bool tutorialHax = false;

	/// <summary>
	/// Which object the layer is on
	/// </summary>
	private enum TYPE {
		HandCard,
		CreatureInspector,
		TableCard
	}

	void Awake () {
		disableOverlay = gameObject.GetComponent<PackedSprite>();
	}
	
	/// <summary>
	/// The layer type comes from the parent: a mini card means a table card, the inspector is
	/// matched by its object name, anything else counts as a hand card.
	/// </summary>
	void Start () {
		highlight = GetComponentInChildren<HighlightMiniCard>();
		card = transform.parent.GetComponent<IfCard>().Card;

		if (transform.parent.GetComponent<IfMiniCard>() == null) {
			if (transform.parent.name.Equals("CreatureInspector image")) {
				type = TYPE.CreatureInspector;
			} else {
				type = TYPE.HandCard;
			}
		} else {
			type = TYPE.TableCard;
		}
		started = true;
		if (Game.Instance != null) {
		  StartCoroutine(UpdateVisibility());
		}
	}
	
	/// <summary>
	/// Disabling the object stops its coroutines, so re-enabling has to start the loop again.
	/// </summary>
	void OnEnable() {
		if (Game.Instance != null && started) {
			StartCoroutine(UpdateVisibility());
		}
	}
	
	
	/// <summary>
	/// Here "hide" true means the card is usable and the overlay is hidden. While a fight is on,
	/// the loop only polls once a second.
	/// </summary>
	IEnumerator UpdateVisibility() {
		while (true) {
			bool hide = true;
			if (MainGameUIController.Instance.OngoingFight) {
				yield return new WaitForSeconds(1);
				continue;
			}
		
			if (type == TYPE.HandCard) {
				// CHECK IF CAN BE DEPLOYED
		
				if (card is Creature) {
					hide = Customization.PlayerDeploysCreature(Game.Instance, card.Owner, card as Creature, true);
	
				} else if (card is Spell) {
					hide = Customization.CanActivateSpell(Game.Instance, card.Owner, card as Spell);
				}
			} else if (type == TYPE.CreatureInspector) {
				// Heroes never get the overlay in the inspector.
				if (card is Hero) {
					hide = true;
				} else {
					hide = Customization.CanActivateAbility(Game.Instance, Game.Instance.LocalPlayerID, card);

					// only active if it can be activated and not exhausted
					if (!hide) {
						// A creature whose ability can't be activated still shows no overlay
						// unless it is exhausted.
						hide = ((card as Creature).GetActiveStats() as CreatureStats).exhausted == false;					
					}
				}
			} else if (type == TYPE.TableCard) {
				hide = ((card as Creature).GetActiveStats() as CreatureStats).exhausted == false;
			}
			
			disableOverlay.Hide(hide);
			
			// no point in checking this every frame
			yield return new WaitForFixedUpdate();
			
			// In the first three tutorials only the mini card named by the tutorial is
			// highlighted.
			if (TutorialManager.GameStarted && TutorialManager.Instance.IsOneOfTheFirstThreeTutorials) {
				if (TutorialUIController.Instance.limitedMiniCard == transform.parent.name) {
					highlight.SetVisible(true);
				} else {
					highlight.SetVisible(false);
				}
			} else if (transform.parent.GetComponent<IfMiniCard>() != null
			           && transform.parent.GetComponent<IfMiniCard>().Card.Owner == Game.Instance.LocalPlayerID
			           && MainGameUIController.Instance.UIMode == MainGameUIController.UI_MODE.STANDARD
			           && Game.Instance.PlayerIDWithTurn == Game.Instance.LocalPlayerID) {
				// Highlight follows usability, so usable cards glow on the local player's turn.
				if (card.CardClass < 196) {
					highlight.SetVisible(hide);
				}
			} else {
				highlight.SetVisible(false);
			}
		}
	}
	
	/// <summary>
	/// Shows or hides the overlay
	/// </summary>
	/// <param name="hide">If set to <c>true</c> hide.</param>
	public void HideDisableOverlay(bool hide) {
		disableOverlay.Hide(hide);
	}
}
