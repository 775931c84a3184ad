using System.Collections.Generic;
using GarbeRio.GameEngine;
using UnityEngine;

/// <summary>
/// Builds the stat badges for the parent card. Hero, spell and creature cards each remove a
/// different set of badges in Init, and the rest refresh every physics step.
/// </summary>
public class CardStatIndicatorCommon : MonoBehaviour 
{
	public float loyaltySeparationAngle = 20f;
	
	protected PackedSprite strengthSprite;
	protected SpriteText strengthText;
	
	public Vector3 loyaltyStartPosition;
	
	public Transform loyaltyHolder;
	
	public GameObject loyaltyPrefab;
	
	protected PackedSprite resourceSprite;
	protected PackedSprite factionSprite;

	protected Vector3 factionHeroIconOffset = new Vector3(-0.8f, -1.5f);
	
	protected List<PackedSprite> loyaltyIndicators = new List<PackedSprite>();
	
	protected string txtStrength = "";
	
	protected bool indicatorsExist = false;
	
	/// <summary>
	/// The first assignment only builds the loyalty pips. Any later assignment is treated as an
	/// upgrade, so the old pips are destroyed and rebuilt against the new card's loyalty cost.
	/// </summary>
	public GarbeRio.GameEngine.Card Card
	{
		get
		{
			return card;
		}
		
		set
		{
			if ( card == null )
			{
				//First assignment.
				card = value;
				
				CreateLoyaltyIndicators();	
			}
			else 
			{
				//First refresh for the card upgrade.
				card = value;
				DestroyLoyaltyIcons();
				Refresh();
				UpdateEliteStatus();
			}
		}
	}
	
	protected int loyaltyCost;
	
	private GarbeRio.GameEngine.Card card;
	
	// Use this for initialization
	void Start () 
	{
		// The Card setter may already have run before Start, and that value wins over the parent
		// IfCard.
		if ( card == null )
			card = transform.parent.gameObject.GetComponent<IfCard>().Card;
		
		strengthSprite = transform.FindChild( "Strength" ).gameObject.GetComponent<PackedSprite>();
		strengthText = strengthSprite.transform.FindChild( "Number" ).gameObject.GetComponent<SpriteText>();
		resourceSprite = transform.FindChild( "Resource" ).gameObject.GetComponent<PackedSprite>();
		factionSprite = transform.FindChild( "Faction" ).gameObject.GetComponent<PackedSprite>();
		
		Init();
	}
	protected virtual void Init()
	{
		if ( card is GarbeRio.GameEngine.Creature )
		{
			GarbeRio.GameEngine.Creature creature = card as GarbeRio.GameEngine.Creature;
			// A null strength shows as "-1".
			txtStrength = "" + ((creature.GetActiveStats() as GarbeRio.GameEngine.CreatureStats).strength ?? -1);
		}
		
		if ( card is GarbeRio.GameEngine.Spell ) 
		{
			//If the card is a spell we need to remove the strength icon
			strengthSprite.gameObject.transform.parent = null;
			Destroy (strengthSprite.gameObject);
		}
		
		if ( card is GarbeRio.GameEngine.Hero )
		{
			//If the card is a hero we need to remove the resource icon
			resourceSprite.gameObject.transform.parent = null;
			Destroy (resourceSprite.gameObject);
			
			//If the card is a hero we need to remove the strength icon.
			strengthSprite.gameObject.transform.parent = null;
			Destroy (strengthSprite.gameObject);
			
			if ( card.Faction == GarbeRio.GameEngine.GameConstants.Faction.PRIMAL 
			 || card.Faction == GarbeRio.GameEngine.GameConstants.Faction.DOMINION
			 || card.Faction == GarbeRio.GameEngine.GameConstants.Faction.NETHER )
			{
				//Need to move the faction icon when we're dealing with the hybrids.
				PackedSprite faction2 = (PackedSprite) Instantiate( factionSprite );
				
				if ( card.Faction == GarbeRio.GameEngine.GameConstants.Faction.PRIMAL ) 
				{
					factionSprite.PlayAnim(0, 0);
					faction2.PlayAnim(0, 3);
				}
				else if ( card.Faction == GarbeRio.GameEngine.GameConstants.Faction.DOMINION ) 
				{
					factionSprite.PlayAnim(0, 1);
					faction2.PlayAnim(0, 2);
				}
				else if (card.Faction == GarbeRio.GameEngine.GameConstants.Faction.NETHER )
				{
					factionSprite.PlayAnim(0, 4);
					faction2.PlayAnim(0, 5);
				}
				
				factionSprite.PauseAnim();
				factionSprite.Hide(false);
				
				faction2.PauseAnim();
				faction2.Hide(false);
				
				faction2.transform.parent = factionSprite.gameObject.transform;
				
				if(transform.name == "CardStatIndicatorSmallMenu(Clone)")
				{
					// The small menu layout scales the offset from the sprite size instead of
					// using the fixed default.
					factionHeroIconOffset = new Vector3(-factionSprite.width*0.3f, -factionSprite.height*1);
				}
				
				faction2.transform.position = faction2.transform.parent.position + factionHeroIconOffset;
			}
			else 
			{
				factionSprite.PlayAnim( 0, GetFactionAnimationFrame( card.Faction ) );
				factionSprite.PauseAnim();
				
				factionSprite.Hide(false);
			}
		}
		else 
		{
			//Card is not an instance of hero.
			
			UpdateLoyalty();
		
			//Remove the faction icon as it overlaps with the loyalty bar.
			factionSprite.gameObject.transform.parent = null;
			Destroy (factionSprite.gameObject);
			
			if ( TutorialManager.GameStarted
				&& ( TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_1
				|| TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_2 ) )
			{
				//In the first tutorial game we want to hide the loyalty icons until the point they will be used.
				foreach ( PackedSprite sprite in loyaltyIndicators )
				{
					sprite.Hide(true);
				}
			}
			
			//Work out which sprite will be play, either neutral or elite
			int isElite = card.IsElite ? 1 : 0;
			
			//Play the sprite.
			resourceSprite.PlayAnim( isElite, card.ResourceCost-1 ); 
			resourceSprite.PauseAnim();
			
			if ( TutorialManager.GameStarted
				&& TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_1
				&& Game.Instance.TurnNumber < 5 )
			{
				//In the first tutorial game we want to hide the resource cost until its usable.
				resourceSprite.Hide(true);
			}
		}
		
		// This targets the grandparent only. A list item container there must rescan so the badges
		// added or removed above are picked up for clipping.
		Transform test = transform.parent;
		if (test != null)
		{
			test = test.parent;
		}

		if (test != null)
		{
			UIListItemContainer itemContainer = test.GetComponent<UIListItemContainer>();
			
			if (itemContainer != null)
			{
				itemContainer.ScanChildren();
			}
		}	
		
		UpdateStrength();
		// Calling FixedUpdate directly gives one immediate refresh instead of waiting for the next
		// physics step.
		FixedUpdate();
	}
	
	private void FixedUpdate()
	{
		//Updata if the state is not in the main game, probably wont seeen but won't hurt.
		//If the game is currently animating then don't update, will screw up animation because all cards are refreshed.
		//Cards are refresher every frame and animation skipped if one frame is missed.
		if ( StateMachine.currentState == STATES.MainGame
			&& !MainGameUIController.Instance.OngoingFight
			&& !MainGameUIController.Instance.dontUpdate
			&& !( card is GarbeRio.GameEngine.Hero ) )
		{
			Refresh();
		}
	}
	
	public virtual void Refresh()
	{
		UpdateLoyalty();
		UpdateStrength();
	}
	
	protected void CreateLoyaltyIndicators()
	{
		if ( !indicatorsExist )
		{
			// Each pip is placed by rotating the previous position by loyaltySeparationAngle
			// around the z axis. For example, with 20 degrees, three pips sit at 0, 20 and 40
			// degrees from the start position.
			Vector3 toInstantiate = loyaltyStartPosition;
			
			Matrix4x4 rotate = Matrix4x4.TRS( Vector3.zero, Quaternion.AngleAxis( loyaltySeparationAngle, Vector3.forward ), Vector3.one );
			
			for ( int i = 0; i < card.LoyaltyCost; i++ )
			{
				GameObject instance = Instantiate( loyaltyPrefab ) as GameObject;
				instance.transform.parent = loyaltyHolder;
				instance.transform.localPosition = toInstantiate;
				
				PackedSprite pSprite =instance.GetComponent<PackedSprite>();
				
				loyaltyIndicators.Add( pSprite );
				
				toInstantiate = rotate.MultiplyVector( toInstantiate );
			}
	
			//Rescan.
			for (Transform t = transform.parent; t != null; t = t.parent)
			{
				UIListItemContainer itemContainer = t.GetComponent<UIListItemContainer>();
				if (itemContainer != null)
				{
					itemContainer.ScanChildren();
					itemContainer.ClippingRect = itemContainer.ClippingRect;
					UIScrollList scrollList = itemContainer.GetScrollList();
					if (scrollList != null)
					{
						Debug.Log ("RepositionItems");
						scrollList.RepositionItems();
					}
					
					break;
				}
			}	
		}
		
		// This is set even when no pips were created, so a loyalty cost of 0 still counts as
		// built.
		indicatorsExist = true;
	}
	
	public void UpdateEliteStatus()
	{
		//Work out which sprite will be play, either neutral or elite
		int isElite = card.IsElite ? 1 : 0;
		
		//Play the sprite.
		resourceSprite.PlayAnim( isElite, card.ResourceCost-1 ); 
		resourceSprite.PauseAnim();
	}
	
	protected virtual void UpdateLoyaltyIndicators()
	{
		if ( TutorialManager.GameStarted
				&& ( TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_1
				|| TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_2 ) )
		{
			//Exit for tutorial. Dont need to set loyalty icons to active.
			return;
		}
		
		// The pips are created lazily here after DestroyLoyaltyIcons clears them on an upgrade.
		if ( !indicatorsExist )
		{
			CreateLoyaltyIndicators();
		}
		
		for ( int i = 0; i < card.LoyaltyCost; i++ )
		{
			// This fills from the start position. The first loyaltyCost pips are shown enabled and
			// the rest disabled.
			if ( loyaltyCost > i)
			{
				//Available
				loyaltyIndicators[i].PlayAnim( "enabled", GetFactionAnimationFrame( card.Faction ) );
				loyaltyIndicators[i].PauseAnim();
			}
			else 
			{
				//Disabled
				loyaltyIndicators[i].PlayAnim( "disabled", GetFactionAnimationFrame( card.Faction ) );
				loyaltyIndicators[i].PauseAnim();
			}
		}
	}
	
	protected virtual void UpdateLoyalty()
	{
		if ( card == null )
		{
			return;
		}

		loyaltyCost = Customization.CalculateLoyaltyCost( Game.Instance, card, card.Owner );

		UpdateLoyaltyIndicators();
	}
	
	protected virtual void UpdateStrength()
	{
		if ( card == null || !( card is GarbeRio.GameEngine.Creature ) )
		{
			return;
		}

		
		txtStrength = "" + (((card as GarbeRio.GameEngine.Creature).GetActiveStats() as GarbeRio.GameEngine.CreatureStats).strength ?? -1);
		if (strengthText != null) 
		{
			strengthText.Text = txtStrength;
		}
	}
	
	//Used when upgrading a card.
	protected virtual void DestroyLoyaltyIcons()
	{
		if ( Card is GarbeRio.GameEngine.Hero || loyaltyHolder == null )
			return;
		
		foreach ( Transform t in loyaltyHolder )
			Destroy ( t.gameObject );
		
		loyaltyIndicators.Clear();

		indicatorsExist = false;
	}
	
	protected int GetFactionAnimationFrame( GarbeRio.GameEngine.GameConstants.Faction faction )
	{
		// Faction values start at 1, so a value of 1 maps to frame 0. Values past frame 5 skip two
		// frames, so an enum value of 8 gives frame 5.
		int frame = (int) faction - 1;
		//After standard factions there are 2 blank ones.
		if ( frame > 5 ) frame -= 2;
		return frame;
	}
}
