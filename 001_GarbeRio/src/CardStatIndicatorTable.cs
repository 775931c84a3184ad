/*
 * Shows a creature card's on-table stats: the strength text with a net health figure appended,
 * small acts-first, acts-last and toughness sprites, and a ring of quarter-scale mini card icons
 * for ongoing effects. Awake caches the child sprites, Init records the text positions, and
 * Refresh runs the base refresh, then UpdateIcons, then UpdateConstantEffects. Each effect icon
 * lives in its own field and is built on first need, reused while its condition holds and
 * destroyed once it stops. Icons are placed by rotating one shared position 36 degrees per icon,
 * so the order of the checks fixes where each one lands.
 */
using System.Collections.Generic;
using UnityEngine;
using GarbeRio.GameEngine;

public class CardStatIndicatorTable : CardStatIndicatorCommon {
	/// <summary>
	/// Awake never hides the health sprite; UpdateStrength decides whether it shows, and
	/// UpdateIcons reads that state.
	/// </summary>
	protected PackedSprite healthSprite;
	protected PackedSprite fastAttackSprite;
	protected PackedSprite slowAttackSprite;
	protected PackedSprite toughnessSprite;

	//miniEffects
	private GameObject strokeEffect;
	/// <summary>
	/// Each field holds a mini card instance parented to this object while its condition applies
	/// and is null otherwise; a non-null value is what marks the icon as shown.
	/// </summary>
	private GameObject infestEffect;
	private GameObject bogEffect;
	private GameObject inertiaWellEffect;
	private GameObject cloneEffect;
	private GameObject mimicEffect;
	private GameObject rakshasaEffect;
	private GameObject doppelgangerEffect;
	/// <summary>
	/// Unlike the ring icons, this holds a full-scale copy of the card's current class at local z
	/// 0.45, not a ring slot.
	/// </summary>
	private GameObject doppelgangerEffect2;
	private GameObject diyuEffect;
	private GameObject oasisEffect;
	private GameObject clingEffect;
	private GameObject bladesEffect;
	private GameObject cloudsEffect;
	private GameObject kingEffect;
	private GameObject embalmerEffect;
	private GameObject lunarEffect;
	
	private bool dontUpdateLoyalty;
	
	/// <summary>
	/// When false, UpdateStrength hides the health figure even if stamina and damage differ.
	/// </summary>
	public bool showHealth = true;
	/// <summary>
	/// Rest position of the toughness sprite; UpdateIcons offsets from it rather than from the
	/// current position, so repeated refreshes don't add up shifts.
	/// </summary>
	private Vector3 toughnessOrigPos;
	private Vector3 strengthOrigPos;
	/// <summary>
	/// Strength text position used while the health sprite is visible, 0.45 units right of the
	/// original.
	/// </summary>
	private Vector3 strengthCompensatedPos;
	
	/// <summary>
	/// Appended to the strength string for positive and negative net health respectively.
	/// </summary>
	Color staminaColor = new Color(142.0f/255.0f, 255.0f/255.0f, 32.0f/255.0f);
	Color damageColor = new Color(255.0f/255.0f, 32.0f/255.0f, 32.0f/255.0f);
	
	#region Init
	/// <summary>
	/// Child sprites are found by name and a missing child leaves its field null, which the icon
	/// code checks for; the Health child is required, since UpdateStrength and UpdateIcons use it
	/// without a null check. The three icon sprites start hidden until UpdateIcons decides.
	/// </summary>
	void Awake(){
		fastAttackSprite = null;
		slowAttackSprite = null;
		toughnessSprite = null;
		
		Transform healthObj = transform.FindChild("Health");
		Transform fastAttackObj = transform.FindChild("FastAttack");
		Transform slowAttackObj = transform.FindChild("SlowAttack");
		Transform toughnessObj = transform.FindChild("Toughness");
		if(healthObj != null) { healthSprite = healthObj.gameObject.GetComponent<PackedSprite>(); }
		if(fastAttackObj != null) { fastAttackSprite = fastAttackObj.gameObject.GetComponent<PackedSprite>(); }
		if(slowAttackObj != null) { slowAttackSprite = slowAttackObj.gameObject.GetComponent<PackedSprite>(); }
		if(toughnessObj != null) { toughnessSprite = toughnessObj.gameObject.GetComponent<PackedSprite>(); }
		
		if(fastAttackSprite != null) { fastAttackSprite.Hide(true); }
		if(slowAttackSprite != null) { slowAttackSprite.Hide(true); }
		if(toughnessSprite != null) { toughnessSprite.Hide(true); toughnessOrigPos = toughnessSprite.transform.localPosition; }
	}
	
	protected override void Init(){
		// Both strength positions come from the text's position at this point; later updates
		// switch between them instead of offsetting, so the text never drifts.
		strengthOrigPos = strengthText.transform.localPosition;
		strengthCompensatedPos = strengthOrigPos + (new Vector3(0.45f,0,0));
		base.Init();
	}
	
	/// <summary>
	/// Builds the text from the strength value, or -1 when it has none, followed by net health,
	/// stamina minus damage taken. Example: stamina 3 and damage 1 give net 2, so the stamina
	/// color, "+" and "2" follow; stamina 2 and damage 3 give -1, appended after the damage color
	/// with its own minus sign. Net zero hides the health sprite and returns the text to its
	/// original spot; otherwise the sprite shows and the text moves right. Stamina and damageTaken
	/// must both have values, as .Value is read directly.
	/// </summary>
	protected override void UpdateStrength(){
		if(Card == null || !(Card is Creature)) { return; }
		
		CreatureStats stats = (Card as Creature).GetActiveStats() as CreatureStats;
		txtStrength = "" + (stats.strength ?? -1);
		
		if(!(Card is Creature)) { healthSprite.Hide(true); return; }
		stats = (Card as Creature).GetActiveStats() as CreatureStats; 
		int neto = (stats.stamina.Value - stats.damageTaken.Value);
		if (neto == 0 || !showHealth) { 
			healthSprite.Hide(true); 
			strengthText.transform.localPosition = strengthOrigPos;
		}
		else {
			if (neto > 0) { 
				txtStrength += staminaColor; 
				txtStrength += "+"; 
			}
			else { 
				txtStrength += damageColor; 
			}
			txtStrength += neto;
			healthSprite.Hide(false);
			strengthText.transform.localPosition = strengthCompensatedPos;
		}
		strengthText.Text = txtStrength;
	}
	
	/// <summary>
	/// Requires Card to be a Creature, or the stats lookup fails.
	/// </summary>
	public void UpdateIcons(){
		// Comparing against a constant also compiles for nullable flags, where an unset flag
		// counts as false.
		const bool True = true;
		
		CreatureStats stats = (Card as Creature).GetActiveStats() as CreatureStats;
		//Fast Attack Sprite
		if(fastAttackSprite != null) {
			if(stats.actsFirstWhenAttacking == True || stats.actsFirstWhenDefending == True) { fastAttackSprite.Hide(false); }
			else { fastAttackSprite.Hide(true); }
		}
		//Slow Attack Sprite
		if(slowAttackSprite != null) {
			if(stats.actsLastWhenAttacking == True || stats.actsLastWhenDefending == True) { slowAttackSprite.Hide(false); }
			else { slowAttackSprite.Hide(true); }
		}
		//Toughness Sprite
		if(toughnessSprite != null) {
			if(stats.toughness != null && stats.toughness > 0) { toughnessSprite.Hide(false); }
			else { toughnessSprite.Hide(true); }
		}
		//Toughness Position
		float healthWidth = 0.0f;
		if(!healthSprite.IsHidden()) { healthWidth = healthSprite.width/2.0f; }
		if(toughnessSprite != null) { toughnessSprite.transform.localPosition = toughnessOrigPos + (new Vector3(healthWidth,0,0)); }
	}
	
	public override void Refresh(){
		// Icons and the effect ring are rebuilt from the creature's current stats on every
		// refresh.
		base.Refresh();
		UpdateIcons();
		UpdateConstantEffects();
	}
	
	public void RefreshResources(){
		UpdateRes();
	}
	
	protected void UpdateRes(){
		// Looks up the Resource child on each call and unhides it; the child must exist.
		resourceSprite = transform.FindChild("Resource").gameObject.GetComponent<PackedSprite>();
		resourceSprite.Hide(false);
	}
	#endregion
	
	#region Loyalty
	protected override void UpdateLoyalty(){
		// Rebuilds the indicators and sets one per loyalty cost point to the faction's frame of
		// the "enabled" animation, paused there so it stays still. loyaltyIndicators needs at
		// least LoyaltyCost entries.
		if(!indicatorsExist || !dontUpdateLoyalty){
			CreateLoyaltyIndicators();
			for (int i=0; i < Card.LoyaltyCost; i++) {
				loyaltyIndicators[i].PlayAnim("enabled", GetFactionAnimationFrame(Card.Faction));
				loyaltyIndicators[i].PauseAnim();
			}
		}
	}
	#endregion

	#region Constant Effects
	/// <summary>
	/// Works through four groups in order: immobility (one of three icons), the inertia well on the
	/// host node, class-change markers, and a chain where at most one icon shows. In each else-if
	/// chain, destroying a stale icon takes that refresh's turn, so the next condition is tested on
	/// a later Refresh. Every shown icon takes the current ring slot and then advances pos.
	/// </summary>
	protected void UpdateConstantEffects() {
		const bool True = true;
		const bool False = false;

		CreatureStats stats = (Card as Creature).GetActiveStats() as CreatureStats;
		CreatureStats persistentStats = (Card as Creature).GetPersistentStats() as CreatureStats;
		CreatureStats referenceStats = (CardManager.GetReferenceCard(Card.OriginalCardClass)as Creature).GetActiveStats() as CreatureStats;
		bool inertiaWell = false;
		// A creature with no host node gets no inertia well icon.
		if ((Card as Creature).HostNode != null) {
			foreach (NodeEffect effect in (Card as Creature).HostNode.DynNodeEffects) {
				if (effect.nodeEffectID == NodeEffect.inertiaWellEffect) {
					inertiaWell = true;
				}
			}
		}
		// First ring slot, about 1.80 from the centre.
		Vector3 pos = new Vector3(0.6f, 1.7f, -0.1f);
		// No ability use and no movement points left: the icon from card copy 74 wins and any bog
		// icon is removed.
		if (stats.canUseAbility == False && stats.movementPoints == 0) {
			if (strokeEffect == null) {
				strokeEffect = CardToPrefab.GetMiniCardInstanceForMenus(CardManager.GetCopyOfCard(74));
				strokeEffect.transform.localScale = new Vector3(0.25f, 0.25f, 1f);
				strokeEffect.transform.parent = transform;
			}
			strokeEffect.transform.localPosition = pos;
			NextPosition(ref pos);
			if (bogEffect != null) {
				Destroy(bogEffect);
				bogEffect = null;
			}
		}
		else if (strokeEffect != null) {
			Destroy(strokeEffect);
			strokeEffect = null;
		}
		else if (stats.movementPoints == 0 && persistentStats.movementPoints != null && persistentStats.movementPoints > 0) {
			List<Node> adjacentNodes = Card.Game.Grid.AdjacentNodesTo(GetCreature.HostNode);
			if (adjacentNodes.TrueForAll(node => node.Card == null || !(Card.AreSameClass(node.Card.CardClass, 4) && node.Card.Owner != Card.Owner))) {
				if (infestEffect == null) {
					infestEffect = CardToPrefab.GetMiniCardInstanceForMenus(CardManager.GetCopyOfCard(90));
					infestEffect.transform.localScale = new Vector3(0.25f, 0.25f, 1f);
					infestEffect.transform.parent = transform;
				}
				infestEffect.transform.localPosition = pos;
				NextPosition(ref pos);
				if (bogEffect != null) {
					Destroy(bogEffect);
					bogEffect = null;
				}
			}
			else if (infestEffect != null) {
				Destroy(infestEffect);
				infestEffect = null;
			}
			//bogs
			else {
				if (bogEffect == null) {
					bogEffect = CardToPrefab.GetMiniCardInstanceForMenus(CardManager.GetCopyOfCard(4));
					bogEffect.transform.localScale = new Vector3(0.25f, 0.25f, 1f);
					bogEffect.transform.parent = transform;
				}
				bogEffect.transform.localPosition = pos;
				NextPosition(ref pos);
			}
		}
		else if (bogEffect != null || infestEffect != null) {
			//destroy the effect
			Destroy(bogEffect);
			bogEffect = null;
			Destroy(infestEffect);
			infestEffect = null;
		}
		if (inertiaWell)
		{
			if (inertiaWellEffect == null) {
				inertiaWellEffect = CardToPrefab.GetMiniCardInstanceForMenus(CardManager.GetCopyOfCard(198));
				inertiaWellEffect.transform.localScale = new Vector3(0.25f, 0.25f, 1f);
				inertiaWellEffect.transform.parent = transform;
			}
			inertiaWellEffect.transform.localPosition = pos;
			NextPosition(ref pos);
		}
		else if (inertiaWellEffect != null) {
			Destroy(inertiaWellEffect);
			inertiaWellEffect = null;
		}
		
		//final, class-based card-level special effects
		if (Card.OriginalCardClass != Card.CardClass) {
			// A doppelganger class change adds a full-size copy of the current class, unless the
			// original class is 178, whose branch below builds the same overlay with its ring
			// icon. It is created once and not repositioned.
			if (Card.reasonForClassChange == Card.ClassChangeReason.DOPPELGANGER && !Card.AreSameClass(Card.OriginalCardClass, 178) && doppelgangerEffect2 == null) {
					doppelgangerEffect2 = CardToPrefab.GetMiniCardInstanceForMenus(CardManager.GetCopyOfCard(Card.CardClass), false);
					doppelgangerEffect2.transform.parent = transform;
					doppelgangerEffect2.transform.localPosition = new Vector3(0.0f, 0.0f, 0.45f);
			}
			// At most one class-change icon is handled per refresh, picked by original class in
			// this order.
			if (Card.AreSameClass(Card.OriginalCardClass, 91)) {
				if (cloneEffect == null) {
					cloneEffect = CardToPrefab.GetMiniCardInstanceForMenus(CardManager.GetCopyOfCard(91));
					cloneEffect.transform.localScale = new Vector3(0.25f, 0.25f, 1f);
					cloneEffect.transform.parent = transform;
				}
				cloneEffect.transform.localPosition = pos;
				NextPosition(ref pos);
			}
			else if (cloneEffect != null) {
				Destroy(cloneEffect);
				cloneEffect = null;
			}
			else if (Card.AreSameClass(Card.OriginalCardClass, 24)) {
				if (mimicEffect == null) {
					mimicEffect = CardToPrefab.GetMiniCardInstanceForMenus(CardManager.GetCopyOfCard(24));
					mimicEffect.transform.localScale = new Vector3(0.25f, 0.25f, 1f);
					mimicEffect.transform.parent = transform;
				}
				mimicEffect.transform.localPosition = pos;
				NextPosition(ref pos);
			}
			else if (mimicEffect != null) {
				Destroy(mimicEffect);
				mimicEffect = null;
			}
			else if (Card.AreSameClass(Card.OriginalCardClass, 138)) {
				if (rakshasaEffect == null) {
					rakshasaEffect = CardToPrefab.GetMiniCardInstanceForMenus(CardManager.GetCopyOfCard(138));
					rakshasaEffect.transform.localScale = new Vector3(0.25f, 0.25f, 1f);
					rakshasaEffect.transform.parent = transform;
				}
				rakshasaEffect.transform.localPosition = pos;
				NextPosition(ref pos);
			}
			else if (rakshasaEffect != null) {
				Destroy(rakshasaEffect);
				rakshasaEffect = null;
			}
			else if (Card.AreSameClass(Card.OriginalCardClass, 178)) {
				if (doppelgangerEffect == null) {
					doppelgangerEffect = CardToPrefab.GetMiniCardInstanceForMenus(CardManager.GetCopyOfCard(178));
					doppelgangerEffect.transform.localScale = new Vector3(0.25f, 0.25f, 1f);
					doppelgangerEffect.transform.parent = transform;
					// Built only together with the ring icon, on its first creation.
					doppelgangerEffect2 = CardToPrefab.GetMiniCardInstanceForMenus(CardManager.GetCopyOfCard(Card.CardClass), false);
					doppelgangerEffect2.transform.parent = transform;
					doppelgangerEffect2.transform.localPosition = new Vector3(0.0f, 0.0f, 0.45f);
				}
				doppelgangerEffect.transform.localPosition = pos;
				NextPosition(ref pos);
			}
			else if (doppelgangerEffect != null) {
				Destroy(doppelgangerEffect);
				Destroy(doppelgangerEffect2);
				doppelgangerEffect = null;
			}
		}
		else if (cloneEffect != null || mimicEffect != null || rakshasaEffect != null || doppelgangerEffect != null || doppelgangerEffect2 != null) {
			Destroy(cloneEffect);
			cloneEffect = null;
			Destroy(mimicEffect);
			mimicEffect = null;
			Destroy(rakshasaEffect);
			rakshasaEffect = null;
			Destroy(doppelgangerEffect);
			doppelgangerEffect = null;
			Destroy(doppelgangerEffect2);
			doppelgangerEffect2 = null;
		}
		//Ri Qiu-like effect (draws 3 cards when destroyed)
		if (stats.drawCardsWhenDestroyed == 3) {
			if (clingEffect == null) {
				clingEffect = CardToPrefab.GetMiniCardInstanceForMenus(CardManager.GetCopyOfCard(149));
				clingEffect.transform.localScale = new Vector3(0.25f, 0.25f, 1f);
				clingEffect.transform.parent = transform;
			}
			// Clears any other chain icon, so switching conditions leaves only the new one.
			DestroyChainEffectsExcept(clingEffect);
			clingEffect.transform.localPosition = pos;
			NextPosition(ref pos);
		}
		else if(stats.canConquer == False && stats.pStatus == CreatureStats.PERSISTENT_STATUS.LUNAR_ECLIPSE) {
			if (lunarEffect == null) {
				lunarEffect = CardToPrefab.GetMiniCardInstanceForMenus(CardManager.GetCopyOfCard(169));
				lunarEffect.transform.localScale = new Vector3(0.25f, 0.25f, 1f);
				lunarEffect.transform.parent = transform;
			}
			DestroyChainEffectsExcept(lunarEffect);
			lunarEffect.transform.localPosition = pos;
			NextPosition(ref pos);
		}
		else if (stats.canConquer == False && stats.pStatus == CreatureStats.PERSISTENT_STATUS.FOUL_OASIS) {
			if (oasisEffect == null) {
				oasisEffect = CardToPrefab.GetMiniCardInstanceForMenus(CardManager.GetCopyOfCard(154));
				oasisEffect.transform.localScale = new Vector3(0.25f, 0.25f, 1f);
				oasisEffect.transform.parent = transform;
			}
			DestroyChainEffectsExcept(oasisEffect);
			oasisEffect.transform.localPosition = pos;
			NextPosition(ref pos);
		}
		//King's Guard-like effect (destroyed at end of turn)
		else if (stats.destroyedEndOfTurn != null && !Card.AreSameClass(Card.CardClass, 162) && !Card.AreSameClass(Card.CardClass, 164)) {
			if (kingEffect == null) {
				kingEffect = CardToPrefab.GetMiniCardInstanceForMenus(CardManager.GetCopyOfCard(144));
				kingEffect.transform.localScale = new Vector3(0.25f, 0.25f, 1f);
				kingEffect.transform.parent = transform;
			}
			DestroyChainEffectsExcept(kingEffect);
			kingEffect.transform.localPosition = pos;
			NextPosition(ref pos);
		}
		//embalmer-owl effect (remove from game when destroyed)
		else if (stats.removeWhenDestroyed == True && !Card.AreSameClass(Card.CardClass, 173) && !Card.AreSameClass(Card.CardClass, 174)) {
			if (embalmerEffect == null) {
				embalmerEffect = CardToPrefab.GetMiniCardInstanceForMenus(CardManager.GetCopyOfCard(131));
				embalmerEffect.transform.localScale = new Vector3(0.25f, 0.25f, 1f);
				embalmerEffect.transform.parent = transform;
			}
			DestroyChainEffectsExcept(embalmerEffect);
			embalmerEffect.transform.localPosition = pos;
			NextPosition(ref pos);
		}
		//Di Yu effect (cannot conquer)
		else if (stats.canConquer == False && !Card.AreSameClass(Card.CardClass, 38) && !Card.AreSameClass(Card.CardClass, 162) && !Card.AreSameClass(Card.CardClass, 14) && !Card.AreSameClass(Card.CardClass, 24) && !Card.AreSameClass(Card.CardClass, 91) && !Card.AreSameClass(Card.CardClass, 164)) {
			if (diyuEffect == null) {
				diyuEffect = CardToPrefab.GetMiniCardInstanceForMenus(CardManager.GetCopyOfCard(147));
				diyuEffect.transform.localScale = new Vector3(0.25f, 0.25f, 1f);
				diyuEffect.transform.parent = transform;
			}
			DestroyChainEffectsExcept(diyuEffect);
			diyuEffect.transform.localPosition = pos;
			NextPosition(ref pos);
		}
		//blades effect (ability cost is +2 than original)
		else if (Card.Ability != null && CardManager.GetCopyOfCard(Card.CardClass).Ability != null && stats.canUseAbility == True && Card.Ability.TotalResourceCost() - CardManager.GetCopyOfCard(Card.CardClass).Ability.resourceCost >= 2) {
			if (bladesEffect == null) {
				bladesEffect = CardToPrefab.GetMiniCardInstanceForMenus(CardManager.GetCopyOfCard(146));
				bladesEffect.transform.localScale = new Vector3(0.25f, 0.25f, 1f);
				bladesEffect.transform.parent = transform;
			}
			DestroyChainEffectsExcept(bladesEffect);
			bladesEffect.transform.localPosition = pos;
			NextPosition(ref pos);
		}
		//Clouds (cannot do damage)
		else if (stats.cannotDealDamageForTurns != null && stats.cannotDealDamageForTurns > 0) {
			if (cloudsEffect == null) {
				cloudsEffect = CardToPrefab.GetMiniCardInstanceForMenus(CardManager.GetCopyOfCard(148));
				cloudsEffect.transform.localScale = new Vector3(0.25f, 0.25f, 1f);
				cloudsEffect.transform.parent = transform;
			}
			DestroyChainEffectsExcept(cloudsEffect);
			cloudsEffect.transform.localPosition = pos;
			NextPosition(ref pos);
		}
		else if (clingEffect != null || oasisEffect != null || kingEffect != null || embalmerEffect != null || diyuEffect != null || bladesEffect != null || cloudsEffect != null || lunarEffect != null) {
			//destroy
			Destroy(clingEffect);
			clingEffect = null;
			Destroy(oasisEffect);
			oasisEffect = null;
			Destroy(kingEffect);
			kingEffect = null;
			Destroy(embalmerEffect);
			embalmerEffect = null;
			Destroy(diyuEffect);
			diyuEffect = null;
			Destroy(bladesEffect);
			bladesEffect = null;
			Destroy(cloudsEffect);
			cloudsEffect = null;
			Destroy(lunarEffect);
			lunarEffect = null;
		}
	}

	/// <summary>
	/// Destroys and nulls every chain icon except the given one; immobility, inertia well and
	/// class-change icons are untouched.
	/// </summary>
	private void DestroyChainEffectsExcept(GameObject keep) {
		if (clingEffect != null && clingEffect != keep) { Destroy(clingEffect); clingEffect = null; }
		if (lunarEffect != null && lunarEffect != keep) { Destroy(lunarEffect); lunarEffect = null; }
		if (oasisEffect != null && oasisEffect != keep) { Destroy(oasisEffect); oasisEffect = null; }
		if (kingEffect != null && kingEffect != keep) { Destroy(kingEffect); kingEffect = null; }
		if (embalmerEffect != null && embalmerEffect != keep) { Destroy(embalmerEffect); embalmerEffect = null; }
		if (diyuEffect != null && diyuEffect != keep) { Destroy(diyuEffect); diyuEffect = null; }
		if (bladesEffect != null && bladesEffect != keep) { Destroy(bladesEffect); bladesEffect = null; }
		if (cloudsEffect != null && cloudsEffect != keep) { Destroy(cloudsEffect); cloudsEffect = null; }
	}

	//helper function - rotates the next position by 36* / helps setting constant effects
	private void NextPosition(ref Vector3 oldPosition) {
		Matrix4x4 matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(-36.0f, Vector3.forward), Vector3.one);
		oldPosition = matrix.MultiplyVector(oldPosition);
	}
	#endregion

	/// <summary>
	/// Null when Card isn't a Creature; used here for the host node lookup.
	/// </summary>
	Creature GetCreature 
	{
		get { return Card as Creature; }
	}
}
