/*
 * Abstract base for game cards: it holds a card's identity (ID, current and original class),
 * costs, owner, text keys, one activated ability and a list of triggered abilities. The copy
 * constructor copies the plain fields, clones every ability through CopyAbilitiesFrom so each
 * clone points back at the new card, and for AI copies also carries over ability usage flags. A
 * change of owner is passed on to every ability through SwapOwner. Destruction sets the destroyed
 * flag, restores the original class and sends the card to its original owner's graveyard unless a
 * reborn ability is present. It then raises the static CardDestroyedEvent when AIExtensions
 * allows. Equality and hashing use the card ID alone.
 */
using GarbeRio.GameEngine;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GarbeRio.GameEngine {
	public abstract class Card {
		public enum ClassChangeReason {
			UNKNOWN,
			CLONE,
			MIMIC,
			DOPPELGANGER
		}
		public static class CARD_ID {
			public const int FERAL_SHAMAN_1 = 183, TREPHINATION_1 = 184, OVERHEAT_1 = 185, OVERHEAT_2 = 186, UNDERWORLD_STROKE_1 = 187, UNDERWORLD_STROKE_2 = 188, SIDHS_SHUFFLE_1 = 189;
			public const int SIDHS_SHUFFLE_2 = 190, HERO_ASHLAR_ABILITY_TEST = 191, HERO_ANZAN_ABILITY_TEST = 192, NIL_TOUCH_1 = 193, TRACTATE_OF_SHADOW_1 = 194, ASHES_OF_LIFE_AND_DEATH_1 = 195;
		}
		/// <summary>
		/// When true, the copy constructor also marks the cloned activated ability as an AI copy
		/// and copies its per-game and per-turn usage flags.
		/// </summary>
		public bool AI_COPY = false;

		private int cardClass;
		private bool isElite;
		/// <summary>
		/// Class restored by Destroyed and AddedToGraveyard, and used by ResetCardToOriginalState
		/// to rebuild the card.
		/// </summary>
		private int originalCardClass;
		/// <summary>
		/// The copy constructor does not copy this field, so a copy starts at UNKNOWN, the enum's
		/// first (default) value.
		/// </summary>
		public ClassChangeReason reasonForClassChange;
		private int cardID;
		private int resourceCost;
		private int loyaltyCost;
		protected int rarity;
		protected int abilityEstimate;
		protected Player.PLAYER_ID owner;
		protected Player.PLAYER_ID originalOwner;
		private string name;
		private int nameKey;
		private string description;
		private int descriptionKey;
		protected Game game;
		protected bool destroyed = false;
		protected bool isPartOfPromoted = false;

		private Ability ability;
		private List<Ability> triggeredAbilities = new List<Ability> ();
		private GameConstants.Faction faction;

		// event handlers
		public static event Action<Card> CardDestroyedEvent = delegate { };

		public Card () {
			owner = Player.PLAYER_ID.P1;
		}

		public Card (Card c) : this (c, false) {
			
		}

		/// <summary>
		/// Game, destroyed and reasonForClassChange are not copied, so a copy starts undestroyed
		/// and has no Game until one is assigned.
		/// </summary>
		public Card (Card c, bool AI_copy) {
			
			this.AI_COPY = AI_copy;

			cardClass = c.cardClass;
			originalCardClass = c.originalCardClass;
			cardID = c.cardID;
			faction = c.faction;
			description = c.description;
			descriptionKey = c.descriptionKey;
			resourceCost = c.resourceCost;
			loyaltyCost = c.loyaltyCost;
			rarity = c.rarity;
			abilityEstimate = c.abilityEstimate;
			name = c.name;
			isElite = c.isElite;
			nameKey = c.nameKey;
			isPartOfPromoted = c.isPartOfPromoted;
		
			CopyAbilitiesFrom (c);

			// Only AI copies take the source ability's usage flags; otherwise the cloned ability
			// keeps whatever Clone gave it.
			if (AI_copy) {
				if (ability != null) {
					ability.AI_COPY = AI_copy;
					ability.usedThisGame = c.ability.usedThisGame;
					ability.usedThisTurn = c.ability.usedThisTurn;
				}
			}

			// Owner is assigned directly rather than through NewOwner, so no ability gets
			// SwapOwner here.
			owner = c.owner;
			originalOwner = c.originalOwner;
		}

		public bool IsPartOfPromoted {
			get {
				return this.isPartOfPromoted;
			}

			set {
				this.isPartOfPromoted = value;
			}
		}

		public Game Game {
			set {
				game = value;
			}
			get {
				return game;
			}
		}

		public Player.PLAYER_ID Owner {
			get {
				return owner;
			}
		}

		public Player.PLAYER_ID OriginalOwner {
			get {
				return originalOwner;
			}
			set {
				originalOwner = value;
			}
		}

		public string Name {
			get {
				return name;
			}
			set {
				name = value;
			}
		}

		public int NameKey {
			get {
				return nameKey;
			}
			set {
				nameKey = value;
			}
		}

		public string Description {
			get {
				return description;
			}
			set {
				description = value;
			}
		}

		public int DescriptionKey {
			get {
				return descriptionKey;
			}
			set {
				descriptionKey = value;
			}
		}

		/// <summary>
		/// Appends to the existing triggered list rather than replacing it, and leaves the current
		/// activated ability in place when the source has none.
		/// </summary>
		public virtual void CopyAbilitiesFrom (Card card) {
			if (card.ability != null) {
				ability = card.Ability.Clone () as Ability;
				ability.card = this;
			}

			foreach (Ability abil in card.triggeredAbilities) {
				Ability ab = abil.Clone () as Ability;
				ab.card = this;
				AddTriggeredAbility (ab);
			}
		}

		public void AddTriggeredAbility (Ability ability) {
			triggeredAbilities.Add (ability);
		}

		public virtual void ClearAllAbilities () {
			ability = null;
			triggeredAbilities.Clear ();
		}

		// this only clears passive abilities, which will be added back when the Aura effect wears off
		public virtual void ClearAllPassiveAbilities () {
			triggeredAbilities.Clear ();
		}

		// this clears both passive and active abilities
		public virtual void ClearAllAbilitiesAndEffects () {
			ClearAllAbilities ();
		}

		/// <summary>
		/// Joins the translated texts with a trailing space each; for example, an activated ability
		/// plus two triggers gives three strings, with a fixed marker appended when dominationGain
		/// is above zero.
		/// </summary>
		public virtual string GetAbilityDescriptions () {
			string s = string.Empty;

			if (ability != null) {
				s = Translations.GetString (ability.descriptionKey) + " ";
			}
				
			foreach (Ability abil in triggeredAbilities) {          
				s += Translations.GetString (abil.descriptionKey) + " ";
			}

			if (Ability != null && Ability.dominationGain > 0)
				s += "+2@ ";

			return s;
		}

		/// <summary>
		/// Keys come in the same order as GetAbilityDescriptions, with the literal 2 standing in
		/// the position of that fixed marker.
		/// </summary>
		public virtual List<int> GetAbilityDescriptionTranslationKeys () {
			List<int> l = new List<int> ();

			if (ability != null) {
				l.Add (ability.descriptionKey);
			}
			
			foreach (Ability abil in triggeredAbilities) {
				l.Add (abil.descriptionKey);
			}

			if (Ability != null && Ability.dominationGain > 0)
				l.Add (2);

			return l;
		}

		public int LoyaltyCost {
			get {
				return loyaltyCost;
			}
			set {
				loyaltyCost = value;
			}
		}

		public bool IsElite {
			get {
				return isElite;
			}
			set {
				isElite = value;
			}
		}

		public int ResourceCost {
			get {
				return resourceCost;
			}
			set {
				resourceCost = value;
			}
		}

		public int Rarity {
			get {
				return rarity;
			}
			set {
				rarity = value;
			}
		}

		public int AI_AbilityEstimate {
			get {
				return abilityEstimate;
			}
			set {
				abilityEstimate = value;
			}
		}

		/// <summary>
		/// Throws at this level, so ToString, which reads Rating, only works on subclasses that
		/// override it.
		/// </summary>
		public virtual int Rating {
			get {
				throw new NotImplementedException ("must use overridden methods in Spell and Creature class instead.");
			}
		}

		public bool IsDestroyed {
			get { 
				return destroyed;
			}
			set {
				destroyed = value;
			}
		}

		/// <summary>
		/// Does nothing when the owner is unchanged, so each ability is swapped exactly once per
		/// real change of owner.
		/// </summary>
		public virtual void NewOwner (Player.PLAYER_ID newOwner) {
			if (owner != newOwner) {
				owner = newOwner;

				if (Ability != null) {
					Ability.SwapOwner ();
				}

				foreach (Ability abil in triggeredAbilities) {
					abil.SwapOwner ();
				}
			}
		}

		public virtual void Trigger (GameConstants.Trigger trigger) {
			// Destroyed cards react only to DESTROYED, apart from the one card class listed in the
			// condition.
			if (IsDestroyed && trigger != GameConstants.Trigger.DESTROYED && this.cardClass != 173)      //no trigger for destroyed cards except destroyed
				return;
			foreach (Ability abil in triggeredAbilities) {
				if (abil.trigger != null && abil.trigger == trigger) {
					abil.Activate ();

					// must end when doppelgangered, as that places a new trigger on the card
					if (abil is Ability_Doppelganger) {
						// The activation can change triggeredAbilities, and continuing a foreach
						// over a changed List throws InvalidOperationException.
						break;
					}
				}
			}
		}

		/// <summary>
		/// The guard makes a repeated call a no-op, so the graveyard add and the event happen once
		/// per destruction.
		/// </summary>
		public virtual void Destroyed () {
			if (destroyed)
				return;

			destroyed = true;
			CardClass = OriginalCardClass;

			bool foundRevive = false;
			//to stop triggered abilities from canceling Reborn abilities
			if (triggeredAbilities != null) {
				foreach (Ability ab in triggeredAbilities) {
					if (ab is Ability_Reborn)
						foundRevive = true;
				}
			}
			
			// Any Ability_Reborn among the triggers keeps the card out of the graveyard, though it
			// is still flagged destroyed and the event still fires.
			if (!foundRevive)
				AddToGraveyard ();

			if (AIExtensions.OkToFireEvents ())
				CardDestroyedEvent (this);
		}


		/// <summary>
		/// Uses originalOwner, so a card that changed hands goes to the graveyard of the player it
		/// started with.
		/// </summary>
		public virtual void AddToGraveyard () {
			game.PlayerWithID (originalOwner).AddToGraveyard (this);
		}

		/// <summary>
		/// Marks the card the way Destroyed does but adds nothing to the graveyard, for cards
		/// placed there by other means.
		/// </summary>
		public virtual void AddedToGraveyard () {
			if (destroyed)
				return;

			destroyed = true;
			CardClass = OriginalCardClass;

			if (AIExtensions.OkToFireEvents ())
				CardDestroyedEvent (this);
		}

		/// <summary>
		/// Only clears the flag; the class already restored at destruction stays as it is.
		/// </summary>
		public virtual void Revived () {
			if (destroyed)
				destroyed = false;
		}

		public virtual bool PrepareForAbilityActivation () {
			return true;
		}

		public int CardID {
			get {
				return cardID;
			}
			set {
				cardID = value;
			}
		}

		public virtual int CardClass {
			get {
				return cardClass;
			}
			set {
				cardClass = value;
			}
		}

		public int OriginalCardClass {
			get {
				return originalCardClass;
			}
			set {
				originalCardClass = value;
			}
		}

		public Ability Ability {
			get {
				return ability;
			}
			set {
				ability = value;
			}
		}

		/// <summary>
		/// Returns the first triggered ability, or null when the list is empty.
		/// </summary>
		public Ability TriggeredAbility {
			get {
				if (triggeredAbilities != null && triggeredAbilities.Count > 0)
					return triggeredAbilities [0];
				else
					return null;
			}
		}

		/// <summary>
		/// Returns the live list, so changes by callers alter this card's triggers.
		/// </summary>
		public List<Ability> GetTriggeredAbilities {
			get {
				return triggeredAbilities;
			}
		}

		public GameConstants.Faction Faction {
			get {
				return faction;
			}
			set {
				faction = value;
			}
		}

		/// <summary>
		/// Equality is by cardID alone, so a copy and its source compare equal; GetHashCode returns
		/// the same ID to match.
		/// </summary>
		public override bool Equals (object obj) {
			if (object.ReferenceEquals (this, obj)) {
				return true;
			}

			Card c = obj as Card;

			return c != null && this.cardID == c.CardID;
		}

		public override int GetHashCode () {
			return cardID;
		}

		/// <summary>
		/// Equal classes match at once; otherwise both are mapped through
		/// CardManager.NormalVersionOf and compared.
		/// </summary>
		public static bool AreSameClass (int a, int b) {
			if (a == b)
				return true;

			return CardManager.NormalVersionOf (a) == CardManager.NormalVersionOf (b);
		}

		/// <summary>
		/// Only Creature instances are rebuilt, from OriginalCardClass with the same ID and
		/// original owner; any other card is returned unchanged.
		/// </summary>
		public virtual Card ResetCardToOriginalState () {		// used when a temporary effect is removed ... mimic, doppelganger, etc.
			if (this is Creature) {
				Card newCard = CardManager.GetCopyOfCard (game, OriginalCardClass, CardID, OriginalOwner);
				return newCard;
			}
			else
				return this;
		}

		public override string ToString () {
			string output = "CardID: " + cardID + "\n";
			output += "CardClass: " + cardClass + " ";
			output += "OriginalCardClass: " + originalCardClass + " ";
			output += "Rating: " + Rating + "\n";
			output += "Owner: " + owner + "\n";
			output += "OriginalOwner: " + originalOwner + "\n";
			output += "Name: " + name + "\n";
			output += "NameKey: " + nameKey + "\n";
			output += "Description: " + description + "\n";
			output += "DescriptionKey: " + descriptionKey + "\n";

			return output;
		}

		/// <summary>
		/// Throws at this level; subclasses must override it to be cloned.
		/// </summary>
		public virtual object Clone () {
			throw new System.Exception ("Should not be called!");
		}
	}
}
