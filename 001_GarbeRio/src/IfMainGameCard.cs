/*
 * Drives a single card in the main game: tap, double-tap and drag-and-drop input, casting
 * non-targeted spells when a card is dropped, and tutorial particle highlights on the card's stat
 * indicator. Start defers Init so the UIButton delegates are attached a moment later, and it
 * subscribes to the tutorial show/hide events only when a tutorial game has started. Input and
 * drag callbacks report to MainGameUIController, which owns the current selection and the
 * AllowCardSelection flag. The tutorial handlers find the stat indicator child by its clone name,
 * instantiate the particle prefab from Resources, and place it just in front of a named child; the
 * hide handler finds those instances, stops them and destroys them.
 */
using System;

using UnityEngine;
using GarbeRio.GameEngine;


/////////////////////////////////////////////////////////
public class IfMainGameCard : IfCard
{
	/// <summary>
	/// Time of the last TAP event. It starts at 0, so until the first tap is recorded a tap is
	/// measured against time zero.
	/// </summary>
	private float prevTapTime = 0.0f;
	/// <summary>
	/// Only read and written through StatIndicator; nothing in this class assigns it.
	/// </summary>
	protected CardStatIndicatorCommon statIndicator;
    /// <summary>
    /// Null until Init runs, which is slightly after Start.
    /// </summary>
    protected UIButton button;
    /// <summary>
    /// Not used by any logic here; only exposed through IsDiscarded.
    /// </summary>
    private bool isDiscarded = false;
	/// <summary>
	/// True only while this card's tutorial handlers are subscribed. Clearing it after
	/// unsubscribing means whichever of OnDisable or OnDestroy runs first removes them, and the
	/// other does nothing.
	/// </summary>
	private bool isTutorial;

	/// <summary>
	/// Static, so it is shared by every card. It is raised on Cancelled and Dropped, and the empty
	/// delegate lets it be invoked with no subscribers.
	/// </summary>
	public static event System.Action DragStopped = delegate { };

	public bool IsDiscarded { get { return isDiscarded; } set { isDiscarded = value; } }

	// Use this for initialization
	public virtual void Start()
	{
		// use Invoke to prevent the error "SendMessage EZDragDropDelegate was not used"
		Invoke("Init", 0.01f); 
        
		// Checked once, when Start runs. Unity calls Start only once per component, so handlers
		// removed in OnDisable are not added back when the card is enabled again.
		if(TutorialManager.GameStarted) 
		{
			TutorialUIController.ShowTutorialParticlesEvent += ShowTutorialParticlesHandler;
			TutorialUIController.HideTutorialParticlesEvent += HideTutorialParticlesHandler;
			isTutorial = true;
		}
		
		
	}
	// performing master class method
	protected virtual void Init()
	{
		// Needs a UIButton on the same GameObject; the delegates registered here route EZ GUI
		// input into EZInputDelegate and EZDragDropDelegate.
		button = gameObject.GetComponent<UIButton>();
		button.AddDragDropDelegate(EZDragDropDelegate);
		button.AddInputDelegate(EZInputDelegate);
	    // The Cancelled branch of EZDragDropDelegate does its own fade-in instead of the button's
	    // default cancel animation.
	    button.UseDefaultCancelDragAnim = false;
	}

	void OnDisable()
	{
		if (isTutorial) 
		{
			TutorialUIController.ShowTutorialParticlesEvent -= ShowTutorialParticlesHandler;
			TutorialUIController.HideTutorialParticlesEvent -= HideTutorialParticlesHandler;
			isTutorial = false;
		}
	}

	void OnDestroy()
	{
		if (isTutorial) 
		{
			TutorialUIController.ShowTutorialParticlesEvent -= ShowTutorialParticlesHandler;
			TutorialUIController.HideTutorialParticlesEvent -= HideTutorialParticlesHandler;
			isTutorial = false;
		}
	}

	public CardStatIndicatorCommon StatIndicator { get { return statIndicator; } set { statIndicator = value; } }
    
	// Show zoomed view or select/deselect player
	void Clicked()
	{
		// A tap on the card that is already selected opens the zoomed view, unless a non-Spell
		// ability card is pending. In that case, and for any unselected card, the tap falls
		// through to SelectCard.
		if (MainGameUIController.Instance.SelectedCard() == Card)
		{
			if (MainGameUIController.Instance.AbilityCard == null ||
				MainGameUIController.Instance.AbilityCard is Spell)
			{
				MainGameUIController.Instance.ShowZoomedViewOfNonBatched(Card);
				return;
			}
		}
			// GetComponent returns this component, or the first IfMainGameCard-derived component
			// on the object.
			MainGameUIController.Instance.SelectCard(gameObject.GetComponent<IfMainGameCard>());
	}

    void EZInputDelegate(ref POINTER_INFO ptr)
    {
        // Only TAP events are handled; every other pointer event is ignored here.
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
			// With a 0.3 threshold, taps at 5.0 and 5.2 are 0.2 apart and open the zoom. A third
			// tap at 5.6 is 0.4 after 5.2, so it goes to Clicked.
			if (Time.time - prevTapTime < GameConstants.DOUBLE_CLICK_TIME) // double-tap; 0.3s between taps
			{
				MainGameUIController.Instance.ShowZoomedViewOfNonBatched(Card);
			}
			else
				// on tap
				Clicked();
			// Updated after every tap, double-taps included, so each tap is measured against the
			// one just before it.
			prevTapTime = Time.time;
        }
    }	

	public virtual void EZDragDropDelegate(EZDragDropParams parms)
	{
		// On Grab the card fades toward transparencyLevel and becomes the selection. Further
		// selection is then blocked until the drag ends with Dropped or CancelDone.
		if (parms.evt == EZDragDropEvent.Grab)
		{
			iTweenHelper.FadeOutGameObject(gameObject, fadeTime, 0, transparencyLevel);
			
			MainGameUIController.Instance.SelectCard(this);
			MainGameUIController.Instance.AllowCardSelection = false;
		}
		else if (parms.evt == EZDragDropEvent.Cancelled)
		{
			// Selection stays blocked here; it is re-enabled only when the CancelDone event
			// follows.
			iTweenHelper.FadeInGameObject(gameObject, fadeTime, 0);
			DragStopped();
		}
		else if (parms.evt == EZDragDropEvent.Dropped)
		{	
			// Selection is restored and DragStopped raised before the spell attempt, so listeners
			// run whether or not a spell is cast.
			MainGameUIController.Instance.AllowCardSelection = true;
			DragStopped();
			HandleSpellDropping(parms);
		}
		else if (parms.evt == EZDragDropEvent.CancelDone)
		{
			MainGameUIController.Instance.AllowCardSelection = true;
		}
	}       

	#region Spell Core

	/// <summary>
	/// Casts a dropped spell when every condition holds. Any failed check returns without effect
	/// and leaves DropHandled untouched.
	/// </summary>
	public void HandleSpellDropping(EZDragDropParams parms)
	{
		IfCard ifCard = parms.dragObj.gameObject.GetComponent<IfCard>();
		if (ifCard == null || parms.ptr.targetObj == null)
			return;
		Card card = ifCard.Card;
		
		// The ray starts 0.1 units further along z than this card's position and follows the
		// direction of the pointer's ray.
		Vector3 dropPoint = new Vector3(0,0,0.1f) + transform.position;
		RaycastHit hit;

		bool rayHitSomething = Physics.Raycast(dropPoint, parms.ptr.ray.direction, out hit);
		if (rayHitSomething == false)
			return;

		// Each lookup is null unless the hit object carries that component; any one of the three
		// counts as a valid drop surface.
		IfMiniCard miniCard = hit.transform.GetComponent<IfMiniCard>();
		MainGameBackgroundClick backgroundClick = hit.transform.GetComponent<MainGameBackgroundClick>();
		IfNode ifNode = hit.transform.GetComponent<IfNode>();
		
		// Only Spells that the local player can play now, and that need neither a target nor a
		// sacrifice, are cast on drop.
		if (card != null &&
			card is Spell &&
			Customization.CanHandCardBePlayed(Game.Instance, card, Game.Instance.LocalPlayerID) &&
			!card.Ability.RequiresTargeting() &&
			!card.Ability.requiresSacrifice)
		{
			if (miniCard != null || backgroundClick != null || ifNode != null)
			{
				//Attempt casting spell
				bool result = false;
				result = MainGameUIController.Instance.UseAbility(card);
				// On success the drop is marked handled on the drag object and the selection is
				// cleared. If UseAbility returns false, nothing else happens.
				if (result)
				{
					parms.dragObj.DropHandled = true;
					MainGameUIController.Instance.DeselectAll();
					return;
				}
			}
		}
	}

	#endregion
	
	/// <summary>
	/// The event is static, so every subscribed card receives each request. Each branch checks that
	/// its indicator exists and, for most kinds, that no particle is already under it.
	/// </summary>
	public virtual void ShowTutorialParticlesHandler(TutorialParticles.PARTICLE particle)
	{
		// Unity's overloaded equality makes a destroyed component compare equal to null, so a
		// destroyed card that is still subscribed is skipped.
		if(this == null)
			return;
		
		if (particle == TutorialParticles.PARTICLE.CARD_POWER)
		{
			if(transform == null || gameObject == null)
				return;

			GameObject statIndicatorGO = null;

			// The hand indicator is preferred; the table indicator is used only when no hand
			// indicator is found.
			if (transform.FindChild("CardStatIndicatorHand(Clone)") != null)
			{
				statIndicatorGO = transform.FindChild("CardStatIndicatorHand(Clone)").gameObject;
			}
			else if (transform.FindChild("CardStatIndicatorTable(Clone)") != null)
			{
				statIndicatorGO = transform.FindChild("CardStatIndicatorTable(Clone)").gameObject;
			}
			else return;
			
			
			// Allows one particle directly under an indicator. For example, CARD_RESOURCE is
			// skipped on a card that already shows CARD_POWER until that particle is hidden.
			if(statIndicatorGO.transform.FindChild("TutorialParticles(Clone)") != null)
				return;

			// The particle is parented to the indicator, not the orb, so copying the orb's local
			// position lines them up. An orb at (0.4, -0.6, 0) puts the particle at (0.4, -0.6,
			// 0.1).
			GameObject powerOrb = statIndicatorGO.transform.FindChild("Strength").gameObject;
			
			GameObject particleGO = (GameObject)Instantiate(Resources.Load("Support/TutorialParticles"));
			TutorialParticles.SetupParticles(particleGO.GetComponentInChildren<ParticleSystem>(), TutorialParticles.PARTICLE.CARD_POWER);
			particleGO.transform.parent = statIndicatorGO.transform;
			
			var tpos = powerOrb.transform.localPosition;
			tpos.z += 0.1f;
			particleGO.transform.localPosition = tpos;	
		}
		
		// Same placement as CARD_POWER, but aimed at the Resource child.
		if (particle == TutorialParticles.PARTICLE.CARD_RESOURCE)
		{
			GameObject statIndicatorGO = null;
			
			if (transform.FindChild("CardStatIndicatorHand(Clone)") != null)
			{
				statIndicatorGO = transform.FindChild("CardStatIndicatorHand(Clone)").gameObject;
			}
			else if (transform.FindChild("CardStatIndicatorTable(Clone)") != null)
			{
				statIndicatorGO = transform.FindChild("CardStatIndicatorTable(Clone)").gameObject;
			}
			else
				return;
			
			if(statIndicatorGO.transform.FindChild("TutorialParticles(Clone)") != null)
				return;

			
			GameObject resOrb = statIndicatorGO.transform.FindChild("Resource").gameObject;
			
			GameObject particleGO = (GameObject)Instantiate(Resources.Load("Support/TutorialParticles"));
			TutorialParticles.SetupParticles(particleGO.GetComponentInChildren<ParticleSystem>(), particle);
			particleGO.transform.parent = statIndicatorGO.transform;
			
			var tpos = resOrb.transform.localPosition;
			tpos.z += 0.1f;
			particleGO.transform.localPosition = tpos;
			
		}
		
		// Highlights the whole card rather than one stat. The particle sits under the card itself,
		// and only cards with a hand indicator get it.
		if (particle == TutorialParticles.PARTICLE.HANDCARD)
		{
			if(transform.FindChild("CardStatIndicatorHand(Clone)") != null)
			{
				if(transform.FindChild("TutorialParticles(Clone)") != null)
					return;
				
				GameObject particleGO = (GameObject)Instantiate(Resources.Load("Support/TutorialParticles"));
				TutorialParticles.SetupParticles(particleGO.GetComponentInChildren<ParticleSystem>(), particle);
				particleGO.transform.parent = transform;
	
				particleGO.transform.localPosition = new Vector3(0, 0, 0.1f);
			}
		}

		// Works only on hand cards, but sets the particle up as CARD_RESOURCE.
		if (particle == TutorialParticles.PARTICLE.HANDCARD_RESOURCE_HAX)
		{
			GameObject statIndicatorGO = null;
			
			if (transform.FindChild("CardStatIndicatorHand(Clone)") != null)
			{
				statIndicatorGO = transform.FindChild("CardStatIndicatorHand(Clone)").gameObject;
			}
			else return;
			
			if(statIndicatorGO.transform.FindChild("TutorialParticles(Clone)") != null)
				return;
			
			GameObject resOrb = statIndicatorGO.transform.FindChild("Resource").gameObject;
			
			GameObject particleGO = (GameObject)Instantiate(Resources.Load("Support/TutorialParticles"));
			TutorialParticles.SetupParticles(particleGO.GetComponentInChildren<ParticleSystem>(), TutorialParticles.PARTICLE.CARD_RESOURCE);
			particleGO.transform.parent = statIndicatorGO.transform;
			
			var tpos = resOrb.transform.localPosition;
			tpos.z += 0.1f;
			particleGO.transform.localPosition = tpos;
		}
		
		// Highlights loyalty items whose sprite is on animation index 0.
		if (particle == TutorialParticles.PARTICLE.CARD_LOYALTY)
		{
			GameObject statIndicatorGO = null;
			
			if (transform.FindChild("CardStatIndicatorHand(Clone)") != null)
			{
				statIndicatorGO = transform.FindChild("CardStatIndicatorHand(Clone)").gameObject;
			}
			else if (transform.FindChild("CardStatIndicatorTable(Clone)") != null)
			{
				statIndicatorGO = transform.FindChild("CardStatIndicatorTable(Clone)").gameObject;
			}
			else
				return;
			
			if(statIndicatorGO.transform.FindChild("TutorialParticles(Clone)") != null)
				return;
			
			HighlightLoyaltyItemsInStatIndicator(statIndicatorGO, particle, go => go.GetComponent<PackedSprite>().CurAnimIndex == 0);
		}
		
		// Hand cards only; highlights items on any animation index above 0.
		if (particle == TutorialParticles.PARTICLE.CARD_GREY_LOYALTY)
		{
			GameObject statIndicatorGO = null;
			
			if (transform.FindChild("CardStatIndicatorHand(Clone)") != null)
			{
				statIndicatorGO = transform.FindChild("CardStatIndicatorHand(Clone)").gameObject;
			}
			else
				return;
			
			if(statIndicatorGO.transform.FindChild("TutorialParticles(Clone)") != null)
				return;
			
			HighlightLoyaltyItemsInStatIndicator(statIndicatorGO, particle, go => go.GetComponent<PackedSprite>().CurAnimIndex > 0);
		}
		
		// The index >= 0 test selects every item with a non-negative index.
		if (particle == TutorialParticles.PARTICLE.HANDCARD_LOYALTY)
		{
			GameObject statIndicatorGO = null;
			
			if (transform.FindChild("CardStatIndicatorHand(Clone)") != null)
			{
				statIndicatorGO = transform.FindChild("CardStatIndicatorHand(Clone)").gameObject;
			}
			else
				return;
			
			if(statIndicatorGO.transform.FindChild("TutorialParticles(Clone)") != null)
				return;
			
			HighlightLoyaltyItemsInStatIndicator(statIndicatorGO, particle, go => go.GetComponent<PackedSprite>().CurAnimIndex >= 0);
		}
		
		// Table cards only. This branch and the two after it have no duplicate check; they skip a
		// stat whose sprite is hidden instead.
		if (particle == TutorialParticles.PARTICLE.CARD_FASTATK)
		{
			GameObject statIndicatorGO = null;
			
			if (transform.FindChild("CardStatIndicatorTable(Clone)") != null)
			{
				statIndicatorGO = transform.FindChild("CardStatIndicatorTable(Clone)").gameObject;
			}
			else
				return;
			
			GameObject statGO = statIndicatorGO.transform.FindChild("FastAttack").gameObject;
			
			// GetComponentInChildren also searches the stat object itself before its children.
			if(statGO.transform.GetComponentInChildren<PackedSprite>().IsHidden())
				return;

			GameObject particleGO = (GameObject)Instantiate(Resources.Load("Support/TutorialParticles"));
			TutorialParticles.SetupParticles(particleGO.GetComponentInChildren<ParticleSystem>(), particle);
			particleGO.transform.parent = statIndicatorGO.transform;
			
			var tpos = statGO.transform.localPosition;
			tpos.z += 0.1f;
			particleGO.transform.localPosition = tpos;	
		}
		
		if (particle == TutorialParticles.PARTICLE.CARD_SLOWATK)
		{
			GameObject statIndicatorGO = null;
			
			if (transform.FindChild("CardStatIndicatorTable(Clone)") != null)
			{
				statIndicatorGO = transform.FindChild("CardStatIndicatorTable(Clone)").gameObject;
			}
			else
				return;
			
			GameObject statGO = statIndicatorGO.transform.FindChild("SlowAttack").gameObject;
			
			if(statGO.transform.GetComponentInChildren<PackedSprite>().IsHidden())
				return;
			
			GameObject particleGO = (GameObject)Instantiate(Resources.Load("Support/TutorialParticles"));
			TutorialParticles.SetupParticles(particleGO.GetComponentInChildren<ParticleSystem>(), particle);
			particleGO.transform.parent = statIndicatorGO.transform;
			
			var tpos = statGO.transform.localPosition;
			tpos.z += 0.1f;
			particleGO.transform.localPosition = tpos;	
		}
		
		if (particle == TutorialParticles.PARTICLE.CARD_TOUGHNESS)
		{
			GameObject statIndicatorGO = null;
			
			if (transform.FindChild("CardStatIndicatorTable(Clone)") != null)
			{
				statIndicatorGO = transform.FindChild("CardStatIndicatorTable(Clone)").gameObject;
			}
			else
				return;
			
			GameObject statGO = statIndicatorGO.transform.FindChild("Toughness").gameObject;
			
			if(statGO.transform.GetComponentInChildren<PackedSprite>().IsHidden())
				return;
			
			GameObject particleGO = (GameObject)Instantiate(Resources.Load("Support/TutorialParticles"));
			TutorialParticles.SetupParticles(particleGO.GetComponentInChildren<ParticleSystem>(), particle);
			particleGO.transform.parent = statIndicatorGO.transform;
			
			var tpos = statGO.transform.localPosition;
			tpos.z += 0.1f;
			particleGO.transform.localPosition = tpos;	
		}

		
	}
	
	/// <summary>
	/// Adds one particle under each child of LoyaltyHolder that passes condition, at z 0.05 in the
	/// child's space. A null condition adds none. These particles sit under the items, not the
	/// indicator, so HideLoyaltyItemParticles is what removes them.
	/// </summary>
	private void HighlightLoyaltyItemsInStatIndicator(GameObject go, TutorialParticles.PARTICLE particle, Func<GameObject, bool> condition = null)
	{
		GameObject loyaltyHolder = go.transform.FindChild("LoyaltyHolder").gameObject;
		
		foreach(Transform child in loyaltyHolder.transform)
		{
			if (condition != null && condition(child.gameObject))
			{
				GameObject particleGO = (GameObject)Instantiate(Resources.Load("Support/TutorialParticles"));
				TutorialParticles.SetupParticles(particleGO.GetComponentInChildren<ParticleSystem>(), particle);
				particleGO.transform.parent = child;
				
				particleGO.transform.localPosition = new Vector3(0, 0, 0.05f);
			}
		}
	}
	
	
	/// <summary>
	/// Removes at most one particle per loyalty item, since FindChild returns only the first match.
	/// An indicator without a LoyaltyHolder is left alone.
	/// </summary>
	private void HideLoyaltyItemParticles(GameObject go)
	{
		Transform loyaltyHolder = go.transform.FindChild("LoyaltyHolder");
		if (loyaltyHolder == null)
			return;
		
		foreach(Transform child in loyaltyHolder)
		{
			Transform particleGO = child.FindChild("TutorialParticles(Clone)");
			if (particleGO != null)
			{
				// Emission is stopped first; Unity's Destroy takes effect only at the end of the
				// frame.
				particleGO.GetComponentInChildren<ParticleSystem>().Stop();
				Destroy(particleGO.gameObject);
			}
		}
	}
	
	/// <summary>
	/// Mirrors ShowTutorialParticlesHandler: each kind looks for its particle in the same place the
	/// show handler put it.
	/// </summary>
	public virtual void HideTutorialParticlesHandler(TutorialParticles.PARTICLE particle)
	{
		if(this == null)
			return;
		
		// Removes the first particle directly under the indicator, whichever stat it was created
		// for.
		if (particle == TutorialParticles.PARTICLE.CARD_RESOURCE)
		{
			GameObject statIndicatorGO = null;
			
			if (transform.FindChild("CardStatIndicatorHand(Clone)") != null)
			{
				statIndicatorGO = transform.FindChild("CardStatIndicatorHand(Clone)").gameObject;
			}
			else if (transform.FindChild("CardStatIndicatorTable(Clone)") != null)
			{
				statIndicatorGO = transform.FindChild("CardStatIndicatorTable(Clone)").gameObject;
			}
			else return;
			
			Transform particleGO = null;
			
			if(statIndicatorGO != null)
				particleGO = statIndicatorGO.transform.FindChild("TutorialParticles(Clone)");
			
			if (particleGO != null && particleGO.gameObject != null)
			{
				particleGO.GetComponentInChildren<ParticleSystem>().Stop();
				Destroy(particleGO.gameObject);
			}
		}
		
		if (particle == TutorialParticles.PARTICLE.CARD_POWER)
		{
			GameObject statIndicatorGO = null;
			
			if (transform.FindChild("CardStatIndicatorHand(Clone)") != null)
			{
				statIndicatorGO = transform.FindChild("CardStatIndicatorHand(Clone)").gameObject;
			}
			else if (transform.FindChild("CardStatIndicatorTable(Clone)") != null)
			{
				statIndicatorGO = transform.FindChild("CardStatIndicatorTable(Clone)").gameObject;
			}
			else return;
			
			Transform particleGO = null;

			if(statIndicatorGO != null)
				particleGO = statIndicatorGO.transform.FindChild("TutorialParticles(Clone)");
			
			if (particleGO != null && particleGO.gameObject != null)
			{
				particleGO.GetComponentInChildren<ParticleSystem>().Stop();
				Destroy(particleGO.gameObject);
			}
		}
		
		// A HANDCARD particle lives under the card itself, so it is looked up there and not under
		// the indicator.
		if (particle == TutorialParticles.PARTICLE.HANDCARD)
		{
			if(transform.FindChild("CardStatIndicatorHand(Clone)") != null)
			{
				Transform particleGO = transform.FindChild("TutorialParticles(Clone)");
				
				if (particleGO == null)
					return;
				
				particleGO.GetComponentInChildren<ParticleSystem>().Stop();
				Destroy(particleGO.gameObject);
			}
		}
		
		if (particle == TutorialParticles.PARTICLE.HANDCARD_RESOURCE_HAX)
		{
			GameObject statIndicatorGO = null;
			
			if (transform.FindChild("CardStatIndicatorHand(Clone)") != null)
			{
				statIndicatorGO = transform.FindChild("CardStatIndicatorHand(Clone)").gameObject;
			}
			else return;
			
			Transform particleGO = null;
			
			if(statIndicatorGO != null)
				particleGO = statIndicatorGO.transform.FindChild("TutorialParticles(Clone)");
			
			if (particleGO != null && particleGO.gameObject != null)
			{
				particleGO.GetComponentInChildren<ParticleSystem>().Stop();
				Destroy(particleGO.gameObject);
			}
		}		

		if (particle == TutorialParticles.PARTICLE.CARD_LOYALTY)
		{
			GameObject statIndicatorGO = null;
			
			if (transform.FindChild("CardStatIndicatorHand(Clone)") != null)
			{
				statIndicatorGO = transform.FindChild("CardStatIndicatorHand(Clone)").gameObject;
			}
			else if (transform.FindChild("CardStatIndicatorTable(Clone)") != null)
			{
				statIndicatorGO = transform.FindChild("CardStatIndicatorTable(Clone)").gameObject;
			}
			else return;
			
			
			// Loyalty items are cleared first. A particle directly under the indicator is then
			// removed if one exists; if none exists, the method returns here.
			HideLoyaltyItemParticles(statIndicatorGO);
			
			Transform particleGO = statIndicatorGO.transform.FindChild("TutorialParticles(Clone)");
			
			if (particleGO == null)
				return;
			
			particleGO.GetComponentInChildren<ParticleSystem>().Stop();
			Destroy(particleGO.gameObject);
			
			if(transform.FindChild("TutorialParticles(Clone)") != null)
			{
				Transform innerParticleGO = statIndicatorGO.transform.FindChild("TutorialParticles(Clone)");
				
				if (innerParticleGO == null)
					return;
				
				innerParticleGO.GetComponentInChildren<ParticleSystem>().Stop();
				Destroy(innerParticleGO.gameObject);
			}
		}
		
		// Same order as CARD_LOYALTY, but limited to the hand indicator, which is where the grey
		// loyalty particles were placed.
		if (particle == TutorialParticles.PARTICLE.CARD_GREY_LOYALTY)
		{
			if(transform.FindChild("CardStatIndicatorHand(Clone)") != null)
			{
				HideLoyaltyItemParticles(transform.FindChild("CardStatIndicatorHand(Clone)").gameObject);
				
				Transform particleGO = transform.FindChild("CardStatIndicatorHand(Clone)").FindChild("TutorialParticles(Clone)");
				
				if (particleGO == null)
					return;
				
				particleGO.GetComponentInChildren<ParticleSystem>().Stop();
				Destroy(particleGO.gameObject);
				
				if(transform.FindChild("TutorialParticles(Clone)") != null)
				{
					Transform innerParticleGO = transform.FindChild("CardStatIndicatorHand(Clone)").FindChild("TutorialParticles(Clone)");
					
					if (innerParticleGO == null)
						return;
					
					innerParticleGO.GetComponentInChildren<ParticleSystem>().Stop();
					Destroy(innerParticleGO.gameObject);
				}
			}
		}
		
		if (particle == TutorialParticles.PARTICLE.HANDCARD_LOYALTY)
		{
			if(transform.FindChild("CardStatIndicatorHand(Clone)") != null)
			{
				HideLoyaltyItemParticles(transform.FindChild("CardStatIndicatorHand(Clone)").gameObject);
				
				Transform particleGO = transform.FindChild("CardStatIndicatorHand(Clone)").FindChild("TutorialParticles(Clone)");

                if (particleGO == null)
                    return;
                
                particleGO.GetComponentInChildren<ParticleSystem>().Stop();
				Destroy(particleGO.gameObject);
				
				if(transform.FindChild("TutorialParticles(Clone)") != null)
				{
					Transform innerParticleGO = transform.FindChild("CardStatIndicatorHand(Clone)").FindChild("TutorialParticles(Clone)");

                    if (innerParticleGO == null)
                        return;
                    
                    innerParticleGO.GetComponentInChildren<ParticleSystem>().Stop();
					Destroy(innerParticleGO.gameObject);
				}
			}
		}

		// The attack and toughness kinds remove the first particle under the table indicator,
		// matching where the show handler placed it.
		if (particle == TutorialParticles.PARTICLE.CARD_FASTATK)
		{
			if(transform.FindChild("CardStatIndicatorTable(Clone)") != null)
			{
				Transform particleGO = transform.FindChild("CardStatIndicatorTable(Clone)").FindChild("TutorialParticles(Clone)");

                if (particleGO == null)
                    return;
                
                particleGO.GetComponentInChildren<ParticleSystem>().Stop();
                Destroy(particleGO.gameObject);
			}	
		}
		
		if (particle == TutorialParticles.PARTICLE.CARD_SLOWATK)
		{
			if(transform.FindChild("CardStatIndicatorTable(Clone)") != null)
			{
				Transform particleGO = transform.FindChild("CardStatIndicatorTable(Clone)").FindChild("TutorialParticles(Clone)");

                if (particleGO == null)
                    return;
                
                particleGO.GetComponentInChildren<ParticleSystem>().Stop();
                Destroy(particleGO.gameObject);
			}	
		}
		
		if (particle == TutorialParticles.PARTICLE.CARD_TOUGHNESS)
		{
			if(transform.FindChild("CardStatIndicatorTable(Clone)") != null)
			{
				Transform particleGO = transform.FindChild("CardStatIndicatorTable(Clone)").FindChild("TutorialParticles(Clone)");

                if (particleGO == null)
                    return;
                
                particleGO.GetComponentInChildren<ParticleSystem>().Stop();
                Destroy(particleGO.gameObject);
			}	
		}
	}
}
