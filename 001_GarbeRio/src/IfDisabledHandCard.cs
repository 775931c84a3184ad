/*
 * Dims or restores a card's visuals by polling, in a coroutine, whether the card can be deployed
 * or activated. Start classifies the parent by its components and name, caches the parent and its
 * UIButton, then starts the loop. OnEnable restarts the loop only once Start has run. Each pass
 * broadcasts SetColor through the parent's hierarchy: white when usable, gray when not.
 */
using UnityEngine;
using System.Collections;
using GarbeRio.GameEngine;


public class IfDisabledHandCard : MonoBehaviour {

	private Card card;
	private PackedSprite disableOverlay;
	private TYPE type;
	private bool started = false;
	private GameObject parent;
	private UIButton cardButton;

	/// <summary>
	/// Which object the layer is on
	/// </summary>
	private enum TYPE {
		HandCard,
		CreatureInspector,
		DiscardCard
	}

	void Start () {
		card = transform.parent.GetComponent<IfCard>().Card;
		// A parent with an IfMiniCard leaves type at its default, HandCard.
		if (transform.parent.GetComponent<IfMiniCard>() == null) {
			if (transform.parent.name.Equals("CreatureInspector image")) {
				type = TYPE.CreatureInspector;
			} else if (transform.parent.name.Equals("Discard Pile Card")) {
				type = TYPE.DiscardCard;
			} else {
				type = TYPE.HandCard;
			}
		}
		parent = transform.parent.gameObject;
		cardButton = parent.GetComponent<UIButton>();	
		// Unity calls OnEnable before Start, so this flag keeps OnEnable from starting the loop
		// before the fields are set.
		started = true;
		if (Game.Instance != null) {
		  StartCoroutine(UpdateVisibility());
		}
	}
	
	void OnEnable() {
		if (Game.Instance != null && started) {
			StartCoroutine(UpdateVisibility());
		}
	}

	IEnumerator UpdateVisibility() {
		while (true) {
			// A hand card that is neither Creature nor Spell keeps this true and stays white.
			bool hide = true;
		
			// During a fight or a drag, the loop checks only once a second and changes no colors.
			if (MainGameUIController.Instance.OngoingFight || cardButton.IsDragging) {
				yield return new WaitForSeconds(1);
				continue;
			}
		
			if (type == TYPE.HandCard) {
				// CHECK IF CAN BE DEPLOYED
		
				if (card is Creature) {
					// A creature counts as usable only when it is deployable and it is the local
					// player's turn.
					hide = Customization.PlayerDeploysCreature(Game.Instance, card.Owner, card as Creature, true) && Game.Instance.PlayerIDWithTurn == Game.Instance.LocalPlayerID;
	
				} else if (card is Spell) {
					hide = Customization.CanActivateSpell(Game.Instance, card.Owner, card as Spell);
				}
			} else if (type == TYPE.CreatureInspector) {
				// Inspector and discard cards are never recolored here.
				hide = true;
				if (hide) {
					yield return new WaitForFixedUpdate();
					continue;
				}
			} else if (type == TYPE.DiscardCard) {
				hide = true;
				if (hide) {
					yield return new WaitForFixedUpdate();
					continue;
				}
			}
			HideDisableOverlay(hide);
			
			// no point in checking this every frame
			yield return new WaitForFixedUpdate();
		}
	}
	
	/// <summary>
	/// Shows or hides the overlay
	/// </summary>
	/// <param name="hide">If set to <c>true</c> hide.</param>
	public void HideDisableOverlay(bool hide) {
		// Covers calls made before Start has cached the parent.
		if (parent == null) {
			parent = transform.parent.gameObject;
		}
		if (hide) {
			parent.gameObject.BroadcastMessage("SetColor", new Color(1, 1, 1, 1), SendMessageOptions.DontRequireReceiver);
		} else {
			parent.gameObject.BroadcastMessage("SetColor", new Color(0.3f, 0.3f, 0.3f, 1), SendMessageOptions.DontRequireReceiver);
		}
	}
}
