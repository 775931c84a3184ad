/*
 * Turns a built-in ability identifier into a ready-to-use ability object. A caller passes an
 * idHardcodedAbility value to GetAbilityWithID, which picks the matching Ability subclass in a
 * switch and builds a new instance of it around a newly created Spell. Nothing is cached or shared
 * between calls, so each call yields its own ability and its own Spell. Only None and values with
 * no case yield null. The enum and the switch are kept in step by hand: a new enum member yields
 * null until a matching case is added.
 */
namespace GarbeRio.GameEngine
{
    public static class HardcodedAbilities
    {
        /// <summary>
        /// Builds the result by direct construction in the matching case and returns at once, so no
        /// case falls through. Two calls with the same id give two distinct objects. Callers must
        /// handle null, since None, or any integer cast to the enum outside its defined range,
        /// reaches the final return.
        /// </summary>
        public static Ability GetAbilityWithID(idHardcodedAbility id)
        {
            switch (id)
            {
                // The case labels follow the enum's declaration order, and every enum member
                // except None has exactly one case. Keeping that order makes a missing case easy
                // to spot when comparing the two lists.
                case idHardcodedAbility.ResourcesToPower:
                    return new Ability_ResourcesToPower(new Spell());
                case idHardcodedAbility.Trephination:
                    return new Ability_Trephination(new Spell());
                case idHardcodedAbility.StealResources:
                    return new Ability_StealResources(new Spell());
                case idHardcodedAbility.RaidingParty:
                    return new Ability_RaidingParty(new Spell());
                // The mapping is set by this case, not by matching names: the enum member
                // SacrificeGainResources builds Ability_SacrificeGetResources. Renaming either
                // side does not update the other.
                case idHardcodedAbility.SacrificeGainResources:
                    return new Ability_SacrificeGetResources(new Spell());
                case idHardcodedAbility.ReturnToOwnersHand:
                    return new Ability_ReturnToOwnersHand(new Spell());
                case idHardcodedAbility.DestroyForResources:
                    return new Ability_DestroyForResources(new Spell());
                case idHardcodedAbility.RemoveAbilitiesAndEffects:
                    return new Ability_RemoveAbilitiesAndEffects(new Spell());
                // Unlike its neighbours, this enum member carries the Ability_ prefix and shares
                // its exact name with the class it builds. The qualified label
                // idHardcodedAbility.Ability_Clone keeps the two apart.
                case idHardcodedAbility.Ability_Clone:
                    return new Ability_Clone(new Spell());
                case idHardcodedAbility.MoveExhausted:
                    return new Ability_MoveExhausted(new Spell());
                case idHardcodedAbility.Mimic:
                    return new Ability_Mimic(new Spell());
                case idHardcodedAbility.DoubleLocationResources:
                    return new Ability_DoubleLocationResources(new Spell());
                case idHardcodedAbility.DoubleLocationDomination:
                    return new Ability_DoubleLocationDomination(new Spell());
                case idHardcodedAbility.RemoveAbilities:
                    return new Ability_RemoveAbilities(new Spell());
                case idHardcodedAbility.ResourceForOwnerOfDestroyed:
                    return new Ability_ResourceForOwnerOfDestroyed(new Spell());
                case idHardcodedAbility.DestroyIfDamaged:
                    return new Ability_DestroyIfDamaged(new Spell());
                case idHardcodedAbility.AnimatedPortal:
                    return new Ability_AnimatedPortal(new Spell());
                case idHardcodedAbility.MoveUnitToConqueredNode:
                    return new Ability_MoveUnitToConqueredNode(new Spell());
                case idHardcodedAbility.MoveFriendlyUnitToAdjacentNode:
                    return new Ability_MoveFriendlyUnitToAdjacentNode(new Spell());
                case idHardcodedAbility.IllusionaryDragon:
                    return new Ability_IllusionaryDragon(new Spell());
                case idHardcodedAbility.DeployToConqueredNode:
                    return new Ability_DeployToConqueredNode(new Spell());
                case idHardcodedAbility.ChangeAbilityResourceCost:
                    return new Ability_ChangeAbilityResourceCost(new Spell());
                case idHardcodedAbility.ReplaceTargetUnitWithDiscardedUnit:
                    return new Ability_ReplaceTargetUnitWithDiscardedUnit(new Spell());
                case idHardcodedAbility.AvatarOfOsiris:
                    return new Ability_AvatarOfOsiris(new Spell());
                case idHardcodedAbility.Rakshasa:
                    return new Ability_Rakshasa(new Spell());
                case idHardcodedAbility.MasterYuMing:
                    return new Ability_MasterYuMing(new Spell());
                case idHardcodedAbility.Dismissal:
                    return new Ability_Dismissal(new Spell());
                case idHardcodedAbility.CreatureFromDiscard:
                    return new Ability_CreatureFromDiscard(new Spell());
                case idHardcodedAbility.ActionFromDiscard:
                    return new Ability_ActionFromDiscard(new Spell());
                case idHardcodedAbility.ErrandChemist:
                    return new Ability_ErrandChemist(new Spell());
                case idHardcodedAbility.PowerToDeployed:
                    return new Ability_PowerToDeployed(new Spell());
                case idHardcodedAbility.DrawCardForWeak:
                    return new Ability_DrawCardForWeak(new Spell());
                case idHardcodedAbility.Bloodseeker:
                    return new Ability_Bloodseeker(new Spell());
                case idHardcodedAbility.CardForResources:
                    return new Ability_CardForResources(new Spell());
                case idHardcodedAbility.LunarEclipse:
                    return new Ability_LunarEclipse(new Spell());
                case idHardcodedAbility.ReturnToHand:
                    return new Ability_ReturnToHand(new Spell());
                case idHardcodedAbility.Reborn:
                    return new Ability_Reborn(new Spell());
                case idHardcodedAbility.MoveWithPower:
                    return new Ability_MoveWithPower(new Spell());
                case idHardcodedAbility.ResourceForTiles:
                    return new Ability_ResourceForTiles(new Spell());
                case idHardcodedAbility.Fionog:
                    return new Ability_Fionog(new Spell());
                case idHardcodedAbility.Doppelganger:
                    return new Ability_Doppelganger(new Spell());
                case idHardcodedAbility.Impostor:
                    return new Ability_Impostor(new Spell());
                case idHardcodedAbility.Bies:
                    return new Ability_Bies(new Spell());
                case idHardcodedAbility.AttackTakingNoDamage:
                    return new Ability_AttackTakingNoDamage(new Spell());
                case idHardcodedAbility.ConsumeForPower:
                    return new Ability_ConsumeForPower(new Spell());
                case idHardcodedAbility.RemoveOrDrawCard:
                    return new Ability_RemoveOrDrawCard(new Spell());
                case idHardcodedAbility.ManOfTheCrowd:
                    return new Ability_ManOfTheCrowd(new Spell());
                // Last case, matching the final enum member. A member appended to the enum needs a
                // case added after this one, or the switch will not build it.
                case idHardcodedAbility.SpawnAround:
                    return new Ability_SpawnAround(new Spell());
            }

            // Reached only when no case matched. For example, the default value None (0) or a cast
            // such as (idHardcodedAbility)200 ends here and returns null.
            return null;
        }

        /// <summary>
        /// Nested inside the static class, so code outside it names the type as
        /// HardcodedAbilities.idHardcodedAbility. No values are assigned explicitly: members count
        /// up from 0 in declaration order, giving ResourcesToPower 1, Trephination 2, and
        /// SpawnAround 48. Inserting or reordering members changes the numbers of every member
        /// after that point. Any integer form of these ids held elsewhere would then select a
        /// different ability.
        /// </summary>
        public enum idHardcodedAbility
        {
            /// <summary>
            /// None is 0, the enum's default value. An unset field or a default(idHardcodedAbility)
            /// therefore maps to no ability, and the factory returns null for it.
            /// </summary>
            None,
            ResourcesToPower,
            Trephination,
            StealResources,
            RaidingParty,
            SacrificeGainResources,
            ReturnToOwnersHand,
            DestroyForResources,
            RemoveAbilitiesAndEffects,
            Ability_Clone,
            MoveExhausted,
            Mimic,
            DoubleLocationResources,
            DoubleLocationDomination,
            RemoveAbilities,
            ResourceForOwnerOfDestroyed,
            DestroyIfDamaged,
            AnimatedPortal,
            MoveUnitToConqueredNode,
            MoveFriendlyUnitToAdjacentNode,
            IllusionaryDragon,
            DeployToConqueredNode,
            ChangeAbilityResourceCost,
            ReplaceTargetUnitWithDiscardedUnit,
            AvatarOfOsiris,
            Rakshasa,
            MasterYuMing,
            Dismissal,
            CreatureFromDiscard,
            ActionFromDiscard,
            ErrandChemist,
            PowerToDeployed,
            DrawCardForWeak,
            Bloodseeker,
            CardForResources,
            LunarEclipse,
            ReturnToHand,
            Reborn,
            MoveWithPower,
            ResourceForTiles,
            Fionog,
            Doppelganger,
            Impostor,
            Bies,
            AttackTakingNoDamage,
            ConsumeForPower,
            RemoveOrDrawCard,
            ManOfTheCrowd,
            /// <summary>
            /// Currently the highest value, 48. Adding new members after this line leaves the
            /// numbers of all existing members unchanged.
            /// </summary>
            SpawnAround
        }
    }
}
