using System.Collections.Generic;

namespace GarbeRio.GameEngine 
{
    /// <summary>
    /// If I die, a copy of me appears at a stronghold
    /// </summary>
    public class Ability_Reborn : Ability
    {
        private CreatureEffect cEffectOpponent = new CreatureEffect();
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner">owner of the card</param>
        public Ability_Reborn(Card owner) : base(owner)
        {
            
        }
        
        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="c"></param>
        public Ability_Reborn(Ability_Reborn c) : base(c) { }



        /// <summary>
        /// Activate this ability
        /// </summary>
        /// <param name="targetObjects"></param>
        /// <returns></returns>
        public override bool ActivateCreatureAbility(List<Creature> targetObjects)
        {
            // Common sense should allow for 1 use per card... Not per enchantment
            // so here we are lmao, tough luck
            bool deployedCard = false;

            // Only one revival per game is allowed for this ability instance.
            if (usedThisGame) {
                return false;
            }

            // Assumes the list is non-null and has at least one element; only a null first entry
            // is rejected here.
            if (targetObjects[0] == null) {
                return false;
            }
            
            Creature target = targetObjects[0];


            Game currentGame = card.Game;

            Player opponent = currentGame.PlayerWithID(target.Owner);



            // Looping through stronghold tiles of the target's owner
            foreach (Node n in card.Game.Grid.GetAllNodes()) {
                // Stronghold tile check
                if ((n.GetActiveStats() as NodeStats).type == NodeStats.NODE_TYPE.STRONGHOLD
                    && (int?)(n.GetActiveStats() as NodeStats).controlledBy == (int)opponent.PlayerID) {
                    if (n.Card == null || n.Card.IsDestroyed) {
                        //deploy copy of target onto stronghold tile

                        if (target.HostNode is Stronghold) {
                            card.IsDestroyed = false;
                        }
                        
                        // The copy takes this card's ID and owner, but it is deployed for the
                        // target's owner.
                        Creature copy = CardManager.GetCopyOfCard(target.Game, target.CardClass, card.CardID, card.Owner) as Creature;
                        copy.ClearAllAbilities();
                        copy.Game = target.Game;
                        copy.OriginalOwner = target.OriginalOwner;
                        
                        target.Game.PlayController.DeployCreature(copy, n, opponent.PlayerID);


                        // quickfixing an exploit somewhere
                        if (copy.OriginalCardClass == 178) {
                            // For class 178 the extra effect is forced to replace strength with 5
                            // before it is applied below.
                            cEffect.type = CreatureEffect.TYPE.REPLACE;
                            (cEffect.effect as CreatureStats).strength = 5;
                        }

                        // apply extra abilities
                        if (cEffect != null)
                        {
                            if (cEffect.type == CreatureEffect.TYPE.ADDITIVE)
                            {
                                copy.ApplyAbilityEffectAdditive(cEffect.effect);
                            }
                            else if (cEffect.type == CreatureEffect.TYPE.REPLACE)
                            {
                                copy.ApplyAbilityEffectReplacing(cEffect.effect);
                            }
                        }

                        // some specifics for Doppelganger
                        if (copy.OriginalCardClass == 91 || copy.OriginalCardClass == 24
                            || copy.OriginalCardClass == 178) // 178 = Lotus
                        {
                            // The class becomes 174 only when no class-change reason is already
                            // recorded, so existing transforms are kept.
                            if (copy.reasonForClassChange == Card.ClassChangeReason.UNKNOWN)
                            {
                                copy.reasonForClassChange = Card.ClassChangeReason.DOPPELGANGER;
                                copy.CardClass = 174;
                            }
                        }
                        

                        NodeStats stats = n.GetActiveStats() as NodeStats;
                        
                        deployedCard = true;
                        usedThisGame = true;

                        break;
                    }
                }
            }

            // If no stronghold was free, this card is reset to its original state and put in the
            // opponent's graveyard instead.
            if (!deployedCard) {
                // Just a vanilla destroyed card at this point...
                card.ResetCardToOriginalState();
                card.IsDestroyed = true;

                // card should just get into the graveyard at this point
                opponent.AddCardToGraveyard(card);
            }

            // Returns true even when no copy could be deployed.
            return true;
        }

        public override object Clone()
        {
            return new Ability_Reborn(this);
        }


    }
}
