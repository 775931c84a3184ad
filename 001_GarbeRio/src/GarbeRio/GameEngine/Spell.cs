/*
 * Spell is a card whose ability cost is the resource cost plus a loyalty cost worked out at cast
 * time.
 */
using System;
using System.Linq;


namespace GarbeRio.GameEngine
{
	public class Spell : Card
	{		
		private int spellID;
		
		public Spell ()
		{
		}
		
		/// <summary>
		/// The ability cost is reset to the plain resource cost.
		/// </summary>
		public Spell(Spell copy) : base(copy)
		{
			//resetting the cost of the ability in case we cloned the card while it was being cast.
			Ability.resourceCost = ResourceCost;
			
			spellID = copy.spellID;			
		}	
		
		
		public int SpellID      
	    {
	        get {return spellID;}
	        set {spellID = value;}
	    }
		
		public override bool PrepareForAbilityActivation()
		{
			int loyaltyCost = Customization.CalculateLoyaltyCost(this.Game, this, this.Owner);
			// The loyalty cost from Customization is added to the ability, which is also marked to
			// discard.
			this.Ability.resourceCost = ResourceCost + loyaltyCost;
			this.Ability.discards = true;
						
			return base.PrepareForAbilityActivation();

		}
		
		public override int Rating 
		{
			get
			{
				// E.g. estimate 3 with costs summing to 5: 60, capped at 99.
				float rating = ((float)(AI_AbilityEstimate)/(float)(ResourceCost+LoyaltyCost))*100;
				return (int) Math.Min(rating,99);
			}
		}  
		
		public override object Clone ()
		{
			return new Spell(this);
		}     
		
	}
	
}
