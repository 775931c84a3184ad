/*
 * Holds the game's rule logic as static helpers: resolving fights, checking deployment, movement
 * and conquest, starting turns, computing and charging card costs, and validating ability targets
 * and sacrifices. Most methods read a card's or node's active stats for decisions and write
 * persistent stats for lasting changes, then set NeedsUpdate on the affected nodes. Costs are
 * charged by building an additive PlayerEffect with negative resources and passing it to
 * Player.ApplyPlayerEffect, which can also run as a dry-run check. Static events and the tutorial
 * flags are shared by every game in the process. Events fire only when AIExtensions.OkToFireEvents
 * allows it and the game is not an AI copy.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace GarbeRio.GameEngine
{
/// <summary>
/// Every member is static, so all game state comes in through the Game, Player, Creature and Node
/// arguments, except for the tutorial flags and the events.
/// </summary>
public class Customization
{
// Enum of fight results, used in determining the game winner.

    public enum FIGHT_RESULT { ATTACKER_WINS, DEFENDER_WINS, TIE, NOT_OVER };

    /// <summary>
    /// Splits one side's damage into three fight phases: quick for the side that strikes first,
    /// normal for the ordinary exchange, and slow for the side that strikes last.
    /// </summary>
    public struct FightEventHelper {
        /// <summary>
        /// Each field is filled at most once per fight by CheckFightResult and may later be zeroed
        /// by CheckForFightWinner once an earlier phase has decided the fight.
        /// </summary>
        public int quick, normal, slow;
        /// <summary>
        /// Sums all three phases. ApplyFightEffects adds this value to a creature's damageTaken.
        /// </summary>
        public int Total => quick + normal + slow;
        /// <summary>
        /// Raises negative phases to zero. This matters when toughness is greater than strike
        /// power, for example strike 1 against toughness 3 gives -2, which becomes 0 rather than
        /// healing the target.
        /// </summary>
        public void ClampNonNegative() {
            if (quick < 0) quick = 0;
            if (normal < 0) normal = 0;
            if (slow < 0) slow = 0;
        }
    }

    // Flag values for a Node (node1.deployableForOwner etc.)
    // Used in determining whether an unit can be placed on a Node.
    [Flags]
    public enum DEPLOYABLE_REASON {NONE = 0x0,
                                   /// <summary>
                                   /// The values are single bits, so CanDeployToNode combines them
                                   /// with |= and PlayerDeploysCreature tests them with &amp;.
                                   /// </summary>
                                   DEPLOYMENT_POINT = 0x1,
                                   DEPLOYMENT_STYLE = 0x2,
                                   DEPLOYMENT_EFFECT = 0x4, 
                                   DEPLOYMENT_MODE = 0x8}

    
    /// <summary>
    /// These are process-wide statics, not per-game state, so they stay set across games until
    /// something resets them. NewTurn uses the normal draw rules when tutorialGameStarted is false
    /// or when none of the three tutorial flags is set.
    /// </summary>
    public static bool tutorialGameStarted = false;
    public static bool tutorialOne = false;
    public static bool tutorialTwo = false;
    public static bool tutorialThree = false;


    // Events are defined so that listeners can easily register to them.
    // Only one entry point for controlling what events actually fire should be used, hence AIExtensions.OkToFireEvents()

    // Location is in game 'FightUnit'
    public static event Action<Creature, FightEventHelper, Creature, FightEventHelper>
        FightEvent = delegate { };

    // Location is in Game 'MoveUnitToLocation'
    public static event Action<Creature, Node, Node.NodeOwner>
        UnitMovedToNode = delegate { };

    // Location is in Game internal method 'ApplyPlayerEffect'
    public static event Action<Player>
        PlayerReceivedEffectEvent = delegate { };

    /// <summary>
    /// Each event starts with an empty delegate, so raising it never needs a null check, even with
    /// no subscribers. PlayerEffectApplied raises this one when the cause is a Node.
    /// </summary>
    public static event Action<Player, PlayerEffect, Node>
        PlayerReceivedEffectFromNodeEvent = delegate { };

    /// <summary>
    /// Raised by PlayerEffectApplied when the effect's cause is a Creature.
    /// </summary>
    public static event Action<Player, PlayerEffect, Creature>
        PlayerReceivedEffectFromCreatureEvent = delegate { };

    // Location is in PlayAbility & QuestManager & AbilityAIExtension
    public static event Action<Player, PlayerEffect, Spell>
        PlayerReceivedEffectFromSpellEvent = delegate { };

    /// <summary>
    /// Returns the result computed with toughness, which is the one passed to the event and the
    /// quest trigger. The damage actually applied to the creatures is the raw damage from the first
    /// pass.
    /// </summary>
    public static FIGHT_RESULT ResolveFight(Creature defender, Creature attacker)
    {
        // First calculate the damage dealt (without toughness taken into account);
        // this is the damage that is applied to the creatures.
        FightEventHelper attackerDamage, defenderDamage;
        // First pass, with accountForToughness false. The out values keep raw strike power per
        // phase, but any phase after the one that decided the fight is already zeroed.
        CheckFightResult(attacker, defender, out attackerDamage, out defenderDamage, false);

        // Then calculate the damage dealt (WITH toughness taken into account) for the
        // fight event and the quests.
        FightEventHelper attackerDamageWithToughness, defenderDamageWithToughness;
        // Second pass over the same stats, with toughness subtracted. Both passes decide the
        // winner from the toughness-reduced values, so they always agree on the result.
        FIGHT_RESULT fightResult = CheckFightResult(attacker, defender, out attackerDamageWithToughness, out defenderDamageWithToughness, true);
        if (AIExtensions.OkToFireEvents())  // This is probably useless since AI wont call the method, better safe than sorry though
            FightEvent(attacker, attackerDamageWithToughness, defender, defenderDamageWithToughness);

        // This must run after both CheckFightResult passes, because it changes damageTaken and can
        // destroy creatures, which would change what a later pass reads.
        ApplyFightEffects(attacker, defender, attackerDamage, defenderDamage);

        // Quest progress is counted only for real games. AI simulation copies of a creature or
        // game are skipped.
        if (!attacker.AI_COPY && !attacker.Game.AI_COPY)
        {
            QuestManager.Instance.Trigger(QuestManager.Triggers.FIGHT, attacker, attackerDamageWithToughness, defender, defenderDamageWithToughness, fightResult);
        }
        return fightResult;
    }

    /// <summary>
    /// Fills the out parameters with per-phase damage and returns the fight result. Example: the
    /// attacker acts first with strike power 3, and the defender has toughness 1 and health 2. The
    /// quick phase gives the defender raw damage 3 and reduced damage 2. Health 2 - 2 = 0, so the
    /// result is ATTACKER_WINS and the defender's normal counterattack is zeroed, leaving the
    /// attacker with no damage.
    /// </summary>
    public static FIGHT_RESULT CheckFightResult(Creature attacker, Creature defender, out FightEventHelper attackerDamage, out FightEventHelper defenderDamage, bool accountForToughness)
    {
        // Active stats are used so that temporary node or effect modifiers count in the fight.
        // These are read-only here, and nothing in this method writes stats.
        CreatureStats defenderStats = defender.GetActiveStats() as CreatureStats;
        CreatureStats attackerStats = attacker.GetActiveStats() as CreatureStats;
        
        // When the attacker has taken the quick slot, these flags stop it from also striking in
        // the normal or slow slot. The same applies to the defender. Each side therefore deals
        // damage in at most one phase.
        bool strikeFirstApplied = false;
        bool strafedFirstApplied = false;

        // Raw damage and toughness-reduced damage are kept side by side. The reduced values decide
        // the outcome, and the caller's flag chooses which set is returned.
        attackerDamage = new FightEventHelper();
        defenderDamage = new FightEventHelper();

        // WT holds damage after the target's toughness. A null toughness counts as 0.
        FightEventHelper attackerDamageWT = new FightEventHelper();
        FightEventHelper defenderDamageWT = new FightEventHelper();

        // Subtract the defenders toughness from the attackers strike power and vice versa

        FIGHT_RESULT result;
        
        // A side that strikes first deals its damage in the quick phase, before the other side can
        // strike back.
        if(attackerStats.actsFirstWhenAttacking==true){
            defenderDamage.quick = attackerStats.StrikePower();
            defenderDamageWT.quick = defenderDamage.quick - (defenderStats.toughness ?? 0);
            strikeFirstApplied = true;
        }

        if(defenderStats.actsFirstWhenDefending==true){
            attackerDamage.quick = defenderStats.StrikePower();
            attackerDamageWT.quick = attackerDamage.quick - (attackerStats.toughness ?? 0);
            strafedFirstApplied = true;
        }

        // The normal phase is taken only when the attacker neither strikes first nor strikes last.
        // The `== false` test skips a null actsLastWhenAttacking, which means a null flag deals no
        // normal damage.
        if (!strikeFirstApplied)
            if (attackerStats.actsLastWhenAttacking == false)
            {
                defenderDamage.normal = attackerStats.StrikePower();
                defenderDamageWT.normal = defenderDamage.normal - (defenderStats.toughness ?? 0);
            }

        if (!strafedFirstApplied)
            if (defenderStats.actsLastWhenDefending == false)
            {
                attackerDamage.normal = defenderStats.StrikePower();
                attackerDamageWT.normal = attackerDamage.normal - (attackerStats.toughness ?? 0);
            }

        // The slow phase runs only when actsLastWhenAttacking is exactly true. Its damage counts
        // only if both earlier phases left the fight NOT_OVER.
        if (!strikeFirstApplied)
            if (attackerStats.actsLastWhenAttacking == true)
            {
                defenderDamage.slow = attackerStats.StrikePower();
                defenderDamageWT.slow = defenderDamage.slow - (defenderStats.toughness ?? 0);
            }

        if (!strafedFirstApplied)
            if (defenderStats.actsLastWhenDefending == true)
            {
                attackerDamage.slow = defenderStats.StrikePower();
                attackerDamageWT.slow = attackerDamage.slow - (attackerStats.toughness ?? 0);
            }

        // If damage is negative, set it to 0 for both attacker and defender.
        defenderDamage.ClampNonNegative();
        // Both the raw and the reduced sets are clamped, so a negative phase can never add health
        // back during the phase-by-phase checks.
        attackerDamage.ClampNonNegative();

        defenderDamageWT.ClampNonNegative();
        attackerDamageWT.ClampNonNegative();

        // The ref arguments let the winner check zero any phases that happen after the fight was
        // decided. The caller then receives only the damage that actually landed.
        result = CheckForFightWinner(attackerStats, defenderStats, ref attackerDamage, ref defenderDamage, ref attackerDamageWT, ref defenderDamageWT);

        // The raw set has already been zeroed the same way as the reduced set, so either choice
        // reflects the same cut-off point.
        if (accountForToughness)
        {
            attackerDamage = attackerDamageWT;
            defenderDamage = defenderDamageWT;
        }

        return result;
    }

    /// <summary>
    /// Health is strength + stamina - damageTaken, each null counting as 0. Reduced damage is
    /// subtracted phase by phase, and the outcome is checked after each phase. Example: attacker
    /// health 4 and defender health 1, with no quick damage. The normal phase hits the defender for
    /// 2 and the attacker for 1, giving 3 and -1, so ATTACKER_WINS. The slow phase was already
    /// zeroed.
    /// </summary>
    private static FIGHT_RESULT CheckForFightWinner(CreatureStats attacker,
                                                    CreatureStats defender,
                                                    ref FightEventHelper attackerDamage,
                                                    ref FightEventHelper defenderDamage,
                                                    ref FightEventHelper attackerDamageWT,
                                                    ref FightEventHelper defenderDamageWT)
    {
        int attackerHealth;
        int defenderHealth;
        FIGHT_RESULT result;

        // Health here is computed only from the stats passed in and is never written back. Only
        // ApplyFightEffects changes damageTaken.
        attackerHealth = (attacker.strength ?? 0) + (attacker.stamina ?? 0) - (attacker.damageTaken ?? 0);
        defenderHealth = (defender.strength ?? 0) + (defender.stamina ?? 0) - (defender.damageTaken ?? 0);

        // Quick damage is taken first, so a side killed here never deals its normal or slow
        // damage.
        attackerHealth -= attackerDamageWT.quick;
        defenderHealth -= defenderDamageWT.quick;

        // Check if the tile is conquered with the fast attack
        result = HealthsToFightResult(attackerHealth, defenderHealth);
        // Once the fight is decided, both later phases are cleared in both damage sets. The
        // following checks then subtract zero and keep the same result, unless alwaysDestroys
        // forces a change.
        if (result != FIGHT_RESULT.NOT_OVER)
        {
            // Someone was conquered or died
            attackerDamageWT.normal = 0;
            defenderDamageWT.normal = 0;
            attackerDamageWT.slow = 0;
            defenderDamageWT.slow = 0;

            attackerDamage.normal = 0;
            defenderDamage.normal = 0;
            attackerDamage.slow = 0;
            defenderDamage.slow = 0;
        }

        // Check if the tile is conquered with the normal attack
        attackerHealth -= attackerDamageWT.normal;
        // The normal damage of both sides lands at the same time, so both can die in this phase,
        // which gives a TIE.
        defenderHealth -= defenderDamageWT.normal;
        result = HealthsToFightResult(attackerHealth, defenderHealth);
        // A result decided in the normal phase only cancels slow damage. Quick damage has already
        // landed.
        if (result != FIGHT_RESULT.NOT_OVER)
        {
            // Someone was conquered or died

            attackerDamageWT.slow = 0;
            defenderDamageWT.slow = 0;

            attackerDamage.slow = 0;
            defenderDamage.slow = 0;
        }

        // Finally check with the slow attack
        attackerHealth -= attackerDamageWT.slow;
        // Slow damage is subtracted last. No phase follows it, so nothing else needs to be zeroed.
        defenderHealth -= defenderDamageWT.slow;

        // alwaysDestroys overrides the computed health. If both sides have it, both healths become
        // 0 and the fight is a TIE.
        if (attacker.alwaysDestroys == true)
            defenderHealth = 0;
        if (defender.alwaysDestroys == true)
            attackerHealth = 0;

        // The result from this final call is the one returned. Earlier results only decided which
        // phases were zeroed.
        result = HealthsToFightResult(attackerHealth, defenderHealth);

        return result;
    }

    /// <summary>
    /// Turns two healths into a result. Zero counts as dead, and the both-dead case is checked
    /// first, so mutual kills are TIE and never a win for either side.
    /// </summary>
    private static FIGHT_RESULT HealthsToFightResult(int attackerHealth, int defenderHealth)
    {
        FIGHT_RESULT result;
        if (attackerHealth <= 0 && defenderHealth <= 0) 
        {
            // Both are 0 or less and die.
            result = FIGHT_RESULT.TIE;
        }
        else if (attackerHealth <= 0)
        {
            result = FIGHT_RESULT.DEFENDER_WINS;
        }
        else if (defenderHealth <= 0)
        {
            result = FIGHT_RESULT.ATTACKER_WINS;
        }
        else
        {
            result = FIGHT_RESULT.NOT_OVER;
        }
        return result;
    }

    /// <summary>
    /// Writes the fight's damage into persistent stats and handles forced destruction. ResolveFight
    /// passes raw damage here, not the toughness-reduced values.
    /// </summary>
    public static void ApplyFightEffects(Creature attacker, Creature defender, FightEventHelper attackerDamage, FightEventHelper defenderDamage)
    {
        // Persistent stats are the ones changed, so the damage outlasts active-stat recalculation.
        CreatureStats defenderStats = defender.GetPersistentStats() as CreatureStats;
        CreatureStats attackerStats = attacker.GetPersistentStats() as CreatureStats;

        // One temporary CreatureStats carries the damage. It is applied additively to the
        // attacker, and then its damageTaken is overwritten and it is applied to the defender.
        CreatureStats stats = new CreatureStats();
        // attackerDamage is the damage the attacker received, so it goes onto the attacker's own
        // stats.
        stats.damageTaken = attackerDamage.Total;
        attackerStats.ApplyAdditive(stats, true);

        stats.damageTaken = defenderDamage.Total;
        defenderStats.ApplyAdditive(stats, true);

        // Both tiles are marked for redraw, because damage changes how they display.
        attacker.HostNode.NeedsUpdate = true;
        defender.HostNode.NeedsUpdate = true;

        // alwaysDestroys is read from active stats after the damage is applied. The victim's
        // AFTER_FIGHT trigger runs before Destroyed, so its trigger still sees the creature.
        if ((attacker.GetActiveStats() as CreatureStats).alwaysDestroys == true)
        {
            defender.Trigger(GameConstants.Trigger.AFTER_FIGHT);
            defender.Destroyed();
        }

        if ((defender.GetActiveStats() as CreatureStats).alwaysDestroys == true)
        {
            attacker.Trigger(GameConstants.Trigger.AFTER_FIGHT);
            attacker.Destroyed();
        }
    }

    /// <summary>
    /// Ends the game with a domination victory once the player's domination reaches or passes the
    /// threshold in GameConstants.
    /// </summary>
    public static void CheckPlayerStatsForVictory(Game game, Player player)
    {
        PlayerStats stats = player.GetPlayerStats() as PlayerStats;

        if (stats.domination >= GameConstants.DOMINATION_POINTS_TO_WIN)
            game.GameOver(player.PlayerID, Game.VictoryType.Domination);
    }

    /// <summary>
    /// Destroys a creature whose damage reaches its strength plus stamina. Example: strength 2,
    /// stamina 1 and damage 3 give 3 &gt;= 3, so it is destroyed. If any of these values is null,
    /// the lifted comparison is false and the creature survives.
    /// </summary>
    public static void CheckCreatureStats(Creature critter)
    {
        CreatureStats stats = critter.GetActiveStats() as CreatureStats;
        // The null check on stats lets cards whose active stats are not CreatureStats pass through
        // without any effect.
        if (stats != null && stats.damageTaken >= (stats.strength + stats.stamina))
            critter.Destroyed();
    }

    /// <summary>
    /// Returns true when outOfGame is null or false, so only an explicit true removes a node from
    /// play.
    /// </summary>
    public static bool IsNodeInGame(Node node)
    {
        NodeStats stats = node.GetActiveStats() as NodeStats;
        // The `!= true` test makes a null flag count as "in game".
        return stats.outOfGame != true;
    }

    /// <summary>
    /// Reads persistent stats, so temporary effects that grant deployment are ignored. Only the
    /// node's lasting deployment point counts.
    /// </summary>
    public static bool IsPermanentDeploymentLocation(Node node)
    {
        NodeStats currentStats = node.GetPersistentStats() as NodeStats;
        return currentStats.deployableForOwner == true;
    }

    /// <summary>
    /// Convenience overload for callers that only need the yes or no answer and not the reason
    /// flags.
    /// </summary>
    public static bool CanDeployToNode(Player.PLAYER_ID player, Creature critter, Node toNode)
    {
        DEPLOYABLE_REASON reason;
        return CanDeployToNode(player, critter, toNode, out reason);
    }

    /// <summary>
    /// The checks run in a fixed order, and later ones override earlier ones. Positive rules set
    /// canDeploy to true, an occupied tile turns it false, nonOptionalDeployment then re-decides
    /// it, and the deployment style tested last overrides everything. Bits already added to reason
    /// are kept even when canDeploy later becomes false.
    /// </summary>
    public static bool CanDeployToNode(Player.PLAYER_ID player, Creature critter, Node toNode, out DEPLOYABLE_REASON reason)
    {
        bool canDeploy = false;
        // reason starts at NONE and only collects bits with |=, so callers can see every rule that
        // allowed the tile.
        reason = DEPLOYABLE_REASON.NONE;

        // A stronghold can never be used by anyone other than its current controller. This returns
        // early before any other rule can allow it.
        if (toNode is Stronghold)
            if ((int)NodeOwner(toNode) != (int)player)
                return false;

        // Node ownership and the deployableFor flags are read from active stats, so temporary
        // effects on the tile count here.
        NodeStats tileStats = toNode.GetActiveStats() as NodeStats;

        // Tile-wide grants for one specific player count as an effect, not as a permanent
        // deployment point.
        if (player == Player.PLAYER_ID.P1)
        {
            if (tileStats.deployableForP1 == true)
            {
                canDeploy = true;
                reason |= DEPLOYABLE_REASON.DEPLOYMENT_EFFECT;
            }
        }

        if (player == Player.PLAYER_ID.P2)
        {
            if (tileStats.deployableForP2 == true)
            {
                canDeploy = true;
                reason |= DEPLOYABLE_REASON.DEPLOYMENT_EFFECT;
            }
        }

        // The exhausting variant is checked before the plain owner flag. When both are set, the
        // reason is EFFECT and not POINT, and PlayerDeploysCreature treats those two reasons
        // differently when deciding whether the deployment is free.
        if (tileStats.deployableForOwnerButExhausts == true && (int)player == (int)NodeOwner(toNode))
        {
            canDeploy = true;
            reason |= DEPLOYABLE_REASON.DEPLOYMENT_EFFECT;
        }
        else if (tileStats.deployableForOwner == true && (int)player == (int)NodeOwner(toNode))
        {
            canDeploy = true;
            reason |= DEPLOYABLE_REASON.DEPLOYMENT_POINT;
        }

        // This style allows any tile next to a deployment point the player owns, whether or not
        // the target tile is itself a deployment point.
        if (critter.deployment == Creature.DEPLOYMENT_STYLE.ADJACENT_TO_DEPLOYMENT)
        {
            List<Node> nodes;
            nodes = toNode.Grid.AdjacentNodesTo(toNode);
            foreach (Node node in nodes)
            {
                NodeStats stats = node.GetActiveStats() as NodeStats;
                if (stats.deployableForOwner == true && ((int)player == (int)NodeOwner(node)))
                {
                    canDeploy = true;
                    reason |= DEPLOYABLE_REASON.DEPLOYMENT_STYLE;
                }
            }
        }

        // This style allows any empty tile the player controls. A NEUTRAL owner is excluded
        // explicitly, in case its integer value matches a player ID.
        if (critter.deployment == Creature.DEPLOYMENT_STYLE.OWNED_TILE)
        {
            NodeStats stats = toNode.GetActiveStats() as NodeStats;
            if (toNode.Card == null && (int)player == (int)NodeOwner(toNode) && NodeOwner(toNode) != Node.NodeOwner.NEUTRAL)
            {
                canDeploy = true;
                reason |= DEPLOYABLE_REASON.DEPLOYMENT_EFFECT;
            }
        }

        // Devices never go on strongholds in this branch. Otherwise they need an empty owned tile,
        // or a tile carrying a building-contractor effect whose parent belongs to the deploying
        // player.
        if (critter.deployment == Creature.DEPLOYMENT_STYLE.DEVICE)
        {
            NodeStats stats = toNode.GetActiveStats() as NodeStats;
            if (toNode is Stronghold)
            {
                canDeploy = false;
            }
            else if (toNode.Card == null && (int)player == (int)NodeOwner(toNode) && NodeOwner(toNode) != Node.NodeOwner.NEUTRAL)
            {
                canDeploy = true;
                reason |= DEPLOYABLE_REASON.DEPLOYMENT_EFFECT;
            }
            else
            {
                // Check if the device is played on a castle.
                foreach (NodeEffect ne in toNode.DynNodeEffects)
                {
                    // Each matching effect adds the same bit, so duplicate effects have no extra
                    // result.
                    if (ne.nodeEffectID == NodeEffect.buildingContractor && ne.EffectParent.Owner == player)
                    {
                        canDeploy = true;
                        reason |= DEPLOYABLE_REASON.DEPLOYMENT_EFFECT;
                    }
                }
            }
        }

        // While the deploy-adjacent effect is active, any tile next to one of the creature owner's
        // cards is allowed.
        if (CanDeployNextToFriendlies(critter.Game, player))
        {
            List<Node> nodes;
            nodes = toNode.Grid.AdjacentNodesTo(toNode);
            foreach (Node node in nodes)
            {
                if (node.Card != null)
                {
                    if (node.Card.Owner == critter.Owner)
                    {
                        canDeploy = true;
                        reason |= DEPLOYABLE_REASON.DEPLOYMENT_MODE;
                    }
                }
            }
        }

        // An occupied tile cancels every grant above. Only the nonOptionalDeployment branch and
        // the final style check can turn canDeploy back on.
        if (toNode.Card != null)
        {
            canDeploy = false;
        }


        // The NonOptionalDeployment effect will override any other effect. It forces the player to place
        // a creature in their next deployment, if they can do it. If this effect is stacked, the normal location constraints will be used again.
        // NOTE: This must be last, so it can override any other canDeploy possibility
        PlayerStats playerStats = critter.Game.PlayerWithID(player).GetPlayerStats() as PlayerStats;
        // Both the null test and the > 0 test are needed, because the counter is nullable. While
        // it is active, only the exhausting owner flag or a per-player flag on an empty
        // non-stronghold tile is allowed, and all other rules are discarded.
        if (playerStats.nonOptionalDeployment != null)
            if (playerStats.nonOptionalDeployment > 0)
            {
                // This exhausting-owner case does not check whether the tile is empty.
                if (tileStats.deployableForOwnerButExhausts == true && (int)player == (int)NodeOwner(toNode))
                    canDeploy = true;
                else if (((tileStats.deployableForP1 == true && player == Player.PLAYER_ID.P1)
                          || (tileStats.deployableForP2 == true && player == Player.PLAYER_ID.P2))
                         && toNode.Card == null && !(toNode is Stronghold))
                    canDeploy = true;
                else
                    canDeploy = false;
            }

        //Blazing Dragons only go on the Dragon Nest. Nothing can take its place.
        if (critter.deployment == Creature.DEPLOYMENT_STYLE.BLAZING_DRAGON)
        {
            // For this style the answer depends only on the tile holding a card owned by the
            // deploying player. Every earlier result is replaced, including the occupied-tile
            // rejection.
            if (toNode.Card != null && toNode.Card.Owner == player)
                canDeploy = true;
            else
                canDeploy = false;
        }



        // The reason flags are still returned when this is false, so callers should test the
        // boolean first.
        return canDeploy;
    }

    // Returns the tile owner for a tile
    public static Node.NodeOwner NodeOwner(Node node)
    {
        // A null controlledBy maps to NEUTRAL, so this always returns an owner value. Most callers
        // compare it to a PLAYER_ID by casting both to int.
        NodeStats stats = node.GetActiveStats() as NodeStats;
        return stats.controlledBy ?? Node.NodeOwner.NEUTRAL;
    }

    /// <summary>
    /// Same as NodeOwner, but reads persistent stats and so ignores temporary control effects.
    /// </summary>
    public static Node.NodeOwner NodePersistentOwner(Node node)
    {
        NodeStats stats = node.GetPersistentStats() as NodeStats;
        return stats.controlledBy ?? Node.NodeOwner.NEUTRAL;
    }


    /// <summary>
    /// True only when the node has a controller and that controller's integer value equals the
    /// player's. playerID is expected to hold a value, because .Value is read.
    /// </summary>
    public static bool IsNodePassableForPlayer(Node n, Player.PLAYER_ID? playerID)
    {
        NodeStats stats = n.GetActiveStats() as NodeStats;
        // GetValueOrDefault runs before the HasValue test, so an uncontrolled node compares as 0
        // first. The HasValue clause then rejects it.
        return (int)stats.controlledBy.GetValueOrDefault() == (int)playerID.Value && stats.controlledBy.HasValue;
    }

    /// <summary>
    /// Each check fails fast, and the checks run in a fixed order. Every one must pass: a live
    /// target node, at least one movement point left, not exhausted, able to move while damaged,
    /// not onto a friendly card, placed on a host node, and allowed to attack if the node is
    /// occupied. The distance must be exactly 1, and an inertia-well tile also costs a resource
    /// check.
    /// </summary>
    public static bool CanEnterNode(Creature critter, Node node)
    {
        if (critter == null)
            return false;

        CreatureStats stats = critter.GetActiveStats() as CreatureStats;

        // A node whose active stats mark it inactive cannot be entered by anyone.
        if ((node.GetActiveStats() as NodeStats).inactive == true)
            return false;

        // Example: movementPoints 2 and movementPointsUsed 2 leave 0 < 1, so no further move is
        // allowed this turn.
        if ((stats.movementPoints - stats.movementPointsUsed) < 1)
            return false;

        if (stats.exhausted == true)
            return false;

        // The `== false` test means a null canMoveWhileDamaged does not block a damaged creature.
        if (stats.canMoveWhileDamaged == false && stats.damageTaken > 0)
            return false;

        // A creature cannot move onto an ally. Moving onto an enemy is treated as an attack, which
        // the canAttack check below controls.
        if (node.Card != null && node.Card.Owner == critter.Owner)
            return false;

        // The host node must exist before the distance lookup below can use it.
        if (critter.HostNode == null)
            return false;

        if (stats.canAttack == false && node.Card != null)
            return false;

        int distance;
        // Only orthogonal or grid-adjacent steps with a distance of exactly 1 are allowed, and
        // standing still (distance 0) is rejected.
        distance = critter.HostNode.Grid.GetDistanceBetweenNodes(critter.HostNode, node);

        if (distance != 1)
            return false;

        // The inertia-well effect is looked for on the tile the creature is leaving, not the
        // target. While it is present, the owner needs at least 2 resources to move, although this
        // method does not charge them.
        if (critter.HostNode.DynNodeEffects.Find(x => x.nodeEffectID == NodeEffect.inertiaWellEffect) != null)
        {
            // The resources are only checked here, never spent.
            if ((critter.Game.PlayerWithID(critter.Owner).GetPlayerStats() as PlayerStats).resources < 2)
                return false;
        }
        return true;
    }

    // Handle the conquering of a node by a creature.
    public static void CreatureDeployedToNode(Creature critter, Node node)
    {
        // Only creatures whose active stats allow conquering change ownership. Others only trigger
        // the redraw at the end.
        if ((critter.GetActiveStats() as CreatureStats).canConquer == true)
        {
            // Conquer the stronghold, but only if it was already conquered first.
            if (node is Stronghold)
                if ((int?)(node.GetPersistentStats() as NodeStats).controlledBy == (int)Game.OpponentOfPlayerID(critter.Owner))
                {
                    // Stronghold capture ends the game at once. It happens only when the
                    // persistent owner is the opponent, and the return skips the normal tile
                    // conquest.
                    critter.Game.GameOver(critter.Owner, Game.VictoryType.Conquer);
                    node.NeedsUpdate = true;
                    return;
                }

            // Get the owner of the tile
            Node.NodeOwner? tileOwner = (node.GetPersistentStats() as NodeStats).controlledBy;
            // Conquer the tile
            if ((int?)tileOwner != (int)critter.Owner || tileOwner == null)
            {
                // With no node effects the tile changes hands once. With effects, the loop body
                // runs for each effect in the list, and each effect that is not skipped sets the
                // owner and fires CONQUERED.
                if (node.DynNodeEffects.Count != 0)
                {
                    foreach (NodeEffect effect in node.DynNodeEffects)
                    {
                        // A device cannot take a neutral tile that carries a building-contractor
                        // effect. That effect is skipped, so ownership stays NEUTRAL.
                        if (effect.nodeEffectID == NodeEffect.buildingContractor && critter.deployment == Creature.DEPLOYMENT_STYLE.DEVICE)
                        {
                            // NOTE: see Buildings not conquerable
                            if ((node.GetPersistentStats() as NodeStats).controlledBy == Node.NodeOwner.NEUTRAL)
                                continue;
                        }

                        (node.GetPersistentStats() as NodeStats).controlledBy = (Node.NodeOwner)critter.Owner;
                        
                        // The trigger fires after the ownership write, so trigger handlers see the
                        // new owner.
                        critter.Trigger(GameConstants.Trigger.CONQUERED);

                    }
                }
                else
                {
                    (node.GetPersistentStats() as NodeStats).controlledBy = (Node.NodeOwner)critter.Owner;
                    // With no node effects, the tile changes hands and CONQUERED fires exactly
                    // once.
                    critter.Trigger(GameConstants.Trigger.CONQUERED);
                }
            }
        }

        // Show the correct representation.
        node.NeedsUpdate = true;
    }


    /// <summary>
    /// Handles an ordinary move. It raises the move event, conquers the tile, and then charges a
    /// movement point. A creature destroyed during the move, for example in a fight, does nothing
    /// here.
    /// </summary>
    public static void CreatureMovedToNode(Game game, Creature critter, Node node)
    {
        if (critter.IsDestroyed)
        {
            return;
        }

        Node.NodeOwner ownerOfNode;
        // The owner is read before ConquerNode can change it, so listeners receive the owner the
        // node had when the creature arrived.
        ownerOfNode = NodeOwner(node);

        if (AIExtensions.OkToFireEvents())  
                UnitMovedToNode(critter, node, ownerOfNode);
		// ConquerNode raises UnitMovedToNode itself as well, under the same event guard.
		ConquerNode(node, critter);

        // This runs after conquest, so the movement point is charged even when the move ended the
        // game.
        CreatureMovedToNodeEffect(critter, node);
    }

    /// <summary>
    /// Charges one movement point and exhausts the creature when it has none left. Example:
    /// movementPoints 2 means the first move leaves 1 used and the creature ready, and the second
    /// move reaches 2 &gt;= 2 and exhausts it.
    /// </summary>
    public static void CreatureMovedToNodeEffect(Creature critter, Node node)
    {
        CreatureStats stats = critter.GetPersistentStats() as CreatureStats;
        // The increment goes to persistent stats so it survives the refresh. It is then compared
        // using active stats, so effects that change movement points are taken into account.
        stats.movementPointsUsed += 1;

        // Without this refresh, the active stats read next would still show the count from before
        // this move.
        critter.RefreshActiveStats();
        // The exhausted flag is set on persistent stats, so it stays until NewTurn clears it.
        CreatureStats activeStats = critter.GetActiveStats() as CreatureStats;

        // Exhaust the creature once it has used all its movement points.
        if (activeStats.movementPointsUsed >= activeStats.movementPoints)
            stats.exhausted = true;

        // Both the creature's current host tile and the destination tile are redrawn.
        critter.HostNode.NeedsUpdate = true;
        node.NeedsUpdate = true;
    }

    /// <summary>
    /// Same as CreatureMovedToNode, except that no movement point is spent and the creature is not
    /// exhausted. An ability-driven move therefore leaves the creature's own moves untouched.
    /// </summary>
    public static void CreatureMovedWithAbilityToNode(Game game, Creature critter, Node node)
    {
        if (critter.IsDestroyed)
        {
            return;
        }

        Node.NodeOwner ownerOfNode;
        ownerOfNode = NodeOwner(node);

        if (AIExtensions.OkToFireEvents())  
            UnitMovedToNode(critter, node, ownerOfNode);
		// Conquest still applies, so an ability move onto an enemy stronghold can end the game.
		ConquerNode(node, critter);

        node.NeedsUpdate = true;
    }

    /// <summary>
    /// Any creature with canConquer moving here takes a stronghold it does not already own, which
    /// ends the game. Otherwise it takes the tile, firing CONQUERED only when the owner actually
    /// changes. Creatures that cannot conquer only cause a redraw and a quest trigger.
    /// </summary>
    public static void ConquerNode(Node node, Creature critter)
    {
        // canConquer is read from active stats, while ownership is written to persistent stats. A
        // temporary control effect does not stop the persistent change.
        CreatureStats stats = critter.GetActiveStats() as CreatureStats;


        Node.NodeOwner ownerOfNode;
        // The active owner decides whether CONQUERED fires. A tile already controlled by the mover
        // through an effect does not fire it again.
        ownerOfNode = NodeOwner(node);

        if (AIExtensions.OkToFireEvents())  
            UnitMovedToNode(critter, node, ownerOfNode);

        // Conquer the stronghold, but only if it was already conquered first.

        if (node is Stronghold)
        {
            // check the persistent value rather than the active value
            if ((int?)(node.GetPersistentStats() as NodeStats).controlledBy != (int)critter.Owner
                || (node.GetPersistentStats() as NodeStats).controlledBy == null)
            {
                // The game ends before the quest trigger and before the redraw flag, because of
                // the return below.
                if (stats.canConquer == true)
                {
                    critter.Game.GameOver(critter.Owner, Game.VictoryType.Conquer);
                    return;
                }
                    
            }
                
        }

        // CONQUERED fires before the persistent owner is written, so trigger handlers still see
        // the old persistent owner.
        if ((int)critter.Owner != (int)ownerOfNode && stats.canConquer == true)
        {
            critter.Trigger(GameConstants.Trigger.CONQUERED);
        }

        // The write happens even when the creature already owns the tile, which has no effect in
        // that case.
        if (stats.canConquer == true)
        {
            (node.GetPersistentStats() as NodeStats).controlledBy = (Node.NodeOwner)critter.Owner;

        }

        node.NeedsUpdate = true;
        // Quest progress is skipped for AI simulation copies of the node.
        if (!node.AI_COPY)  
            QuestManager.Instance.Trigger(QuestManager.Triggers.CONQUER_NODE, node);
    }
    
    /// <summary>
    /// Attacking uses up the creature for the turn, whatever movement points it has left.
    /// </summary>
    public static void CreatureFinishedAttack(Creature critter)
    {
        ExhaustCreature(critter);
        critter.HostNode.NeedsUpdate = true;
    }

    /// <summary>
    /// Writes persistent stats so the exhaustion lasts until NewTurn resets it for the owner.
    /// </summary>
    public static void ExhaustCreature(Creature critter)
    {
        CreatureStats stats = critter.GetPersistentStats() as CreatureStats;
        stats.exhausted = true;
        critter.HostNode.NeedsUpdate = true;
    }
    
    /// <summary>
    /// Runs at the start of a turn for the player returned by PlayerWithTurn, so that must already
    /// point to the new player. The turnNumber argument only chooses how many cards to draw.
    /// </summary>
    public static void NewTurn(Game game, int turnNumber)
    {
        // Unexhaust all the units that belong to the player with the next turn and update all tiles.
        // Also draw new cards for the player.
 
        Player player = game.PlayerWithTurn();
        Node tile;
       
        // Each tile is visited. Readying only touches cards owned by the player with the turn, but
        // every tile gets that player's effects applied.
        Node[,] grid = game.Grid.Nodes;
        int row;
        int rows = grid.GetLength(0);
        for (row = 0; row < rows; row++)
        {
            int column;
            int columns = grid.GetLength(1);
            for (column = 0; column < columns; column++)
            {
                tile = grid[row, column];
                // Only the active player's cards are readied. The opponent's units keep their
                // exhaustion until their own turn.
                if (tile.Card != null && tile.Card.Owner == player.PlayerID)
                {
                    // The reset works on persistent stats, because those are the ones the move and
                    // attack helpers set.
                    CreatureStats stats = tile.Card.GetPersistentStats() as CreatureStats;

                    // Check whether a unit is exhausted, otherwise they remain ready.
                    bool markUnready = true;
                    // A unit that is already ready stays ready. A unit that is exhausted is
                    // readied unless the exception below applies.
                    if (stats.exhausted == true)  
                    {
                        // Check whether the unit can act this turn nontheless
                        // Titan can attack exhausted this turn if under effigy of morena's potence
                        if (((int?)stats.strength) >= 4 && stats.canReceiveEffects == true) 
                        {
                            // When a strength 4+ unit that can receive effects stands on a tile
                            // with this effect, markUnready becomes false and the unit keeps its
                            // exhausted flag.
                            foreach (NodeEffect ne in tile.DynNodeEffects)
                            {
                                if (ne.nodeEffectID == NodeEffect.effigyOfMorenaEffect)
                                {
                                    markUnready = false;
                                    break;
                                }
                            }
                        }
                    }

                    // Movement points used are reset whether or not the unit is readied, as the
                    // next statement shows.
                    if (markUnready)    
                    {
                        stats.exhausted = false;
                    }

                    stats.movementPointsUsed = 0;

                    // The once-per-turn flag of the card's main ability is cleared for each owned
                    // card on the grid.
                    if (tile.Card.Ability != null)
                    {
                        tile.Card.Ability.usedThisTurn = false;
                    }
                    // The triggered ability is reset only for cards matching the class tested
                    // here.
                    if (Card.AreSameClass(tile.Card.CardClass, 128) && tile.Card.TriggeredAbility != null)
                    {
                        tile.Card.TriggeredAbility.usedThisTurn = false;
                    }
                    tile.NeedsUpdate = true;
                }
                // Player effects are applied on every tile, occupied or not, and every tile is
                // marked for redraw.
                tile.ApplyPlayerEffectsForPlayer(game, player);
                tile.NeedsUpdate = true;
            }
        }
        // The hero is not on the grid, so its once-a-turn ability is made ready here.
        if (player.HeroCard.Ability != null)
        {
            // Only the hero's main ability is reset. The hero has no exhausted state to clear.
            player.HeroCard.Ability.usedThisTurn = false;
        }


        // Outside the scripted tutorials, every turn after the second draws 1 card. Turns 1 and 2
        // draw 7 instead, and turn 2 also grants +1 resource.
        if (!tutorialGameStarted || (!tutorialOne && !tutorialTwo && !tutorialThree))
        {
            // Example: turns 3, 4 and 5 each draw 1. Turn 1 draws 7, and turn 2 draws 7 plus 1
            // resource. The turn-2 bonus goes to whichever player has turn 2.
            if (turnNumber != 1 && turnNumber != 2)
            {
                game.PlayController.DrawCards(player.PlayerID, 1, false, true);
            }

            if (turnNumber == 1)
            {
                game.PlayController.DrawCards(player.PlayerID, 7, false, true);
            }
                
            if (turnNumber == 2)
            {
                game.PlayController.DrawCards(player.PlayerID, 7, false, true);
                // The resource bonus is applied as a self-caused player effect with the check-only
                // flag false, so it is actually added.
                player.ApplyPlayerEffect(CreateResourceChange(1, 0),player, false);

            }
        }
        else
        {
            // In the tutorials, tutorial three's first turn grants a resource instead of drawing.
            // The turns listed in the next branch draw nothing, and every other tutorial turn
            // draws 1.
            if (tutorialThree && turnNumber == 1)
            {
                player.ApplyPlayerEffect(CreateResourceChange(1, 0), player, false);
            }
            else if (tutorialOne && turnNumber == 1
                    || tutorialOne && turnNumber ==3
                    || tutorialTwo && turnNumber == 1
                    || tutorialTwo && turnNumber ==3
                    || tutorialTwo && turnNumber == 7
                    || tutorialTwo && turnNumber == 9)
            {
     
            }
            else
            {
                game.PlayController.DrawCards(player.PlayerID, 1, false, true);
            }

            // In the tutorials, the turn-2 resource bonus is given only when P2 holds turn 2.
            if (turnNumber == 2 && player.PlayerID == Player.PLAYER_ID.P2)
            {
                player.ApplyPlayerEffect(CreateResourceChange(1, 0), player, false);
            }
        }

    }

    /// <summary>
    /// Re-raises an applied player effect as the event matching the type of causedBy. A cause that
    /// is none of these types raises nothing. AI copies and blocked contexts return before any
    /// event.
    /// </summary>
    public static void PlayerEffectApplied(Game game, Player.PLAYER_ID playerID, PlayerEffect pe, object causedBy)
    {
        if(!AIExtensions.OkToFireEvents() || game.AI_COPY)          
            return;

        var a = game.PlayerWithID(playerID);
        // Node is tested first, then Creature and Spell. A Hero or Player cause raises only the
        // generic event, which has no effect argument.
        if (causedBy is Node)
        {
            PlayerReceivedEffectFromNodeEvent(a, pe, causedBy as Node);
        }
        else if (causedBy is Creature)
        {
            PlayerReceivedEffectFromCreatureEvent(a, pe, causedBy as Creature);
        }
        else if (causedBy is Spell)
        {
            PlayerReceivedEffectFromSpellEvent(a, pe, causedBy as Spell);
        }
        else if (causedBy is Player || causedBy is Hero)
        {
            PlayerReceivedEffectEvent(a);
        }
    }

    // Because the cost also contains resources from the LoyaltyCost a test needs to be made for playability
    public static bool CanHandCardBePlayed(Game game, Card card, Player.PLAYER_ID player)
    {
        // Card types other than Creature and Spell are never playable here.
        bool cardPlayable = false;

        // Both checks use card.Owner rather than the player argument, and the creature check runs
        // only as a dry run, without a target node.
        if (card is Creature)
        {
            cardPlayable = PlayerDeploysCreature(game, card.Owner, card as Creature, true);
        }
        else if (card is Spell)
        {
            cardPlayable = CanActivateSpell(game, card.Owner, card as Spell);
        }
        return cardPlayable;
    }

    // Return the total resource cost of a card, includes the loyalty cost.
    public static int CardTotalResourceCost(Game game, Card card, Player.PLAYER_ID player)
    {
        // Example: ResourceCost 2 plus a computed loyalty cost of 1 gives a total of 3.
        return card.ResourceCost + CalculateLoyaltyCost(game, card, player);
    }

    /// <summary>
    /// Returns the card's loyalty cost, reduced by the player's cards of the same faction on the
    /// grid plus one if the hero qualifies, and never below 0. Example: loyalty 3, two matching
    /// cards and a same-faction hero give 3 - 3 = 0. Without a game, the printed LoyaltyCost is
    /// returned unchanged.
    /// </summary>
    public static int CalculateLoyaltyCost(Game game, Card card, Player.PLAYER_ID player)
    {
        if (game == null) return card.LoyaltyCost;

 
        Node tile;
      
        // Any diplomat effect on a tile holding one of the player's cards waives the loyalty cost
        // completely, so the scan stops at the first match.
        Node[,] board = game.Grid.Nodes;
        int row;
        int rows = board.GetLength(0);
        for (row = 0; row < rows; row++)
        {
            int column;
            int columns = board.GetLength(1);
            for (column = 0; column < columns; column++)
            {
                tile = board[row, column];
                if (tile.Card != null && tile.Card.Owner == player)
                {
                    foreach (NodeEffect ne in tile.DynNodeEffects)
                    {
                        if (ne.nodeEffectID == NodeEffect.diplomatEffect)
                        {
                            return 0;
                        }
                    }
                }
            }
        }
        // Counts the player's cards on the grid that share the card's faction.
        int resistanceFriends = game.Grid.NumberOfCardsOfFaction(card.Faction, player);
        // A card of the hero's faction, or a Primal, Dominion or Nether hero, reduces the loyalty cost by one
        if (game.PlayerWithID(player).HeroCard.Faction == card.Faction ||
            game.PlayerWithID(player).HeroCard.Faction == GameConstants.Faction.PRIMAL ||
            game.PlayerWithID(player).HeroCard.Faction == GameConstants.Faction.DOMINION ||
            game.PlayerWithID(player).HeroCard.Faction == GameConstants.Faction.NETHER)
        {
            // Qualifying heroes count as one extra friendly card of the faction.
            resistanceFriends += 1;
        }
        // The reduction can go below zero, so the clamp below keeps the cost at 0 or more.
        int loyaltyCost = card.LoyaltyCost;
        loyaltyCost -= (resistanceFriends);
        if (loyaltyCost < 0)
        {
            loyaltyCost = 0;
        }

        return loyaltyCost;
    }



    /// <summary>
    /// Computes the deployment cost and charges it, or only checks it when onlyCheckIfCanDeploy is
    /// true. The cost is resource cost plus loyalty cost, or zero while any free-deploy effect is
    /// active. The return value is whatever ApplyPlayerEffect reports for charging that amount.
    /// </summary>
    public static bool PlayerDeploysCreature(Game game, Player.PLAYER_ID player, Creature critter, bool onlyCheckIfCanDeploy)
    {
        // A null creature or game throws at once, before any cost is calculated.
        if (critter == null) throw new Exception("Critter is null");
        if (game == null) throw new Exception("Game is null");

        

        int cost = critter.ResourceCost;

        int loyaltyCost = CalculateLoyaltyCost(game, critter, player);

        cost += loyaltyCost;

        // Check if any other effects (ambush etc.) allow deployment for free
        if (CanDeployNextToFriendlies(game, player) || CanPlayCardForFree(game,player) || CanDeployUnitForFree(game, player))
        {
            // Any one of the three free-deploy effects waives the whole cost, including the
            // loyalty part.
            cost = 0;
        }

        // A negative additive resource change. Example: cost 3 becomes PlayerStats(-3, 0), which
        // leaves domination unchanged.
        PlayerEffect pe = new PlayerEffect();
        pe.type = PlayerEffect.TYPE.ADDITIVE;
        pe.pEffect = new PlayerStats(-cost, 0);

 

        // The creature is passed as the cause. With onlyCheckIfCanDeploy true, the call is a dry
        // run that only reports whether the player could pay.
        bool success = game.PlayerWithID(player).ApplyPlayerEffect(pe, critter, onlyCheckIfCanDeploy);

        return success;
    }

    /// <summary>
    /// Node-aware version used for an actual tile. It takes the reason flags from CanDeployToNode
    /// and also honors a free-deployment flag on the tile itself.
    /// </summary>
    public static bool PlayerDeploysCreature(Game game, Player.PLAYER_ID player, Creature critter, Node node, bool onlyCheckIfCanDeploy, DEPLOYABLE_REASON reason)
    {


        if (critter == null) throw new Exception("Critter is null");
        if (game == null) throw new Exception("Game is null");



        // The base cost is the same as in the overload without a node, before any waivers.
        int cost = critter.ResourceCost;

        int loyaltyCost = CalculateLoyaltyCost(game, critter, player);

        cost += loyaltyCost;

        // Check if any other effects (ambush etc.) allow deployment for free

        if ((reason & DEPLOYABLE_REASON.DEPLOYMENT_STYLE) != DEPLOYABLE_REASON.DEPLOYMENT_STYLE && (reason & DEPLOYABLE_REASON.DEPLOYMENT_POINT) != DEPLOYABLE_REASON.DEPLOYMENT_POINT)
        {
            // When the tile was allowed by deployment style or a deployment point, only the
            // next-card-free effect below can still waive the cost. The ambush-like effects are
            // ignored for those reasons.
            if (CanDeployNextToFriendlies(game, player) || CanPlayCardForFree(game, player) || CanDeployUnitForFree(game, player))
            {
                cost = 0;
            }

        }

        // A free next card always waives the cost, whatever the reason flags are.
        if (CanPlayCardForFree(game, player))
        {
            cost = 0;
        }

        NodeStats stat = node.GetActiveStats() as NodeStats;

        // A tile's free-deployment grant is single use. It is cleared only on a real deployment,
        // so dry-run checks leave it available.
        if (stat.deployableForFree == true)
        {
            cost = 0;
            if (!onlyCheckIfCanDeploy)
            {
                // Setting it to null, rather than false, clears the flag in the same way the other
                // nullable flags in these stats are unset.
                stat.deployableForFree = null;
            }
        }

        PlayerEffect pe = new PlayerEffect();
        pe.type = PlayerEffect.TYPE.ADDITIVE;
        pe.pEffect = new PlayerStats(-cost, 0);



        // The success value comes from the player effect, so a free deployment (cost 0) normally
        // succeeds whatever the player's resources.
        bool success = game.PlayerWithID(player).ApplyPlayerEffect(pe, critter, onlyCheckIfCanDeploy);

        return success;
    }




    /// <summary>
    /// These counters are active while they are 0 or higher. PlayerMadeMove counts them down to -1,
    /// and null means the effect was never given.
    /// </summary>
    public static bool CanDeployNextToFriendlies(Game game, Player.PLAYER_ID player)
    {
        PlayerStats pStats = game.PlayerWithID(player).GetPlayerStats() as PlayerStats;

        // A null counter means the effect was never granted.
        if (pStats.deployAdjacentFriendlies == null)
            return false;

        // Example: a counter of 1 stays active after one PlayerMadeMove (0) and ends after the
        // second (-1).
        return pStats.deployAdjacentFriendlies >= 0;
    }

    /// <summary>
    /// Same counter rule as CanDeployNextToFriendlies, applied to the next-card-free effect.
    /// </summary>
    public static bool CanPlayCardForFree(Game game, Player.PLAYER_ID player)
    {
        PlayerStats pStats = game.PlayerWithID(player).GetPlayerStats() as PlayerStats;

        if (pStats.nextCardFree == null)
            return false;

        return pStats.nextCardFree >= 0;
    }

    /// <summary>
    /// Same counter rule. PlayerMadeMove does not decrement this counter, so it stays active until
    /// something else changes it.
    /// </summary>
    public static bool CanDeployUnitForFree(Game game, Player.PLAYER_ID player)
    {
        PlayerStats pStats = game.PlayerWithID(player).GetPlayerStats() as PlayerStats;

        if (pStats.deployUnitsForFree == null)
            return false;

        return pStats.deployUnitsForFree >= 0;
    }

    /// <summary>
    /// Counts down the deploy-adjacent and next-card-free counters for both players, stopping at
    /// -1. That value makes the Can... checks above return false.
    /// </summary>
    public static void PlayerMadeMove(Game game)
    {
        // This function is called once after each players turn.

        PlayerStats pStats1 = game.PlayerWithID(Player.PLAYER_ID.P1).GetPlayerStats() as PlayerStats;
        // Both players are updated, whichever one just moved.
        PlayerStats pStats2 = game.PlayerWithID(Player.PLAYER_ID.P2).GetPlayerStats() as PlayerStats;

        // Decrease the effect counter if the turn has expired
        if(pStats1.deployAdjacentFriendlies != null) if(pStats1.deployAdjacentFriendlies>-1) pStats1.deployAdjacentFriendlies = pStats1.deployAdjacentFriendlies-1;
        // The nested ifs skip null counters and stop at -1, so a counter never goes below -1.
        if(pStats1.nextCardFree != null) if(pStats1.nextCardFree>-1) pStats1.nextCardFree = pStats1.nextCardFree -1;

        if(pStats2.deployAdjacentFriendlies != null) if(pStats2.deployAdjacentFriendlies>-1) pStats2.deployAdjacentFriendlies = pStats2.deployAdjacentFriendlies -1;
        if(pStats2.nextCardFree != null) if(pStats2.nextCardFree>-1) pStats2.nextCardFree = pStats2.nextCardFree -1;
    }

    


    // Determines if a given target is a legal target for effects which target units
    //   (e.g. stasis, corruption, exhaustion, ...).
    public static bool CanCreatureBeTargeted(CreatureVariables critterVars)
    {
        // Only an explicit true allows targeting, so a null canBeTargeted counts as untargetable.
        CreatureStats critter = critterVars as CreatureStats;
        return critter.canBeTargeted == true;
    }

    /// <summary>
    /// Same rule for receiving effects: null counts as false.
    /// </summary>
    public static bool CanCreatureReceiveEffect(CreatureVariables critterVars)
    {
        CreatureStats critter = critterVars as CreatureStats;
        return critter.canReceiveEffects == true;
    }

    /// <summary>
    /// Only spells are restricted by this flag, and abilities from other card types always pass.
    /// For a spell, a null or false flag rejects the target.
    /// </summary>
    public static bool CanCreatureBeTargetedBySpells(Creature target, Card card)
    {
        if (card is Spell)
            if ((target.GetActiveStats() as CreatureStats).canBeTargetedBySpells != true)
                return false;
        return true;
    }

    
    /// <summary>
    /// Exhausts the user only when its ability exhausts and it is a live creature on a host node.
    /// Heroes, spells and destroyed or off-board cards are left unchanged.
    /// </summary>
    public static void PlayerUsesCardAbility(Card card)
    {
        // This expects card.Ability to be non-null, because Ability.exhausts is read first.
        if (card.Ability.exhausts && card is Creature && (!card.IsDestroyed) && (card as Creature).HostNode != null)
        {
            CreatureStats cStats = (card as Creature).GetPersistentStats() as CreatureStats;
            cStats.exhausted = true;
            (card as Creature).HostNode.NeedsUpdate = true;
        }


    }



    // Checks whether the player can pay the cost for card/ability resources and domination cost.
    // Please call this function BEFORE AbilityActivationCost.
    public static bool CanPlayerPay(Game game, Player.PLAYER_ID playerID, int resources, int domination)
    {
        // Both costs become negative changes in a single effect, so resources and domination are
        // checked together.
        PlayerEffect pe = CreateResourceChange(-resources, -domination);
        // With no cause and the check-only flag true, nothing is charged. Only whether the player
        // could pay is returned.
        bool success = game.PlayerWithID(playerID).ApplyPlayerEffect(pe, null, true);

        return success;

    }


    /// <summary>
    /// Checks that the targeted player's discard pile holds at least as many cards as the ability
    /// removes. The target player is the owner or the opponent, depending on whether the ability
    /// targets PLAYER or OPPONENT.
    /// </summary>
    public static bool CanRemoveCardsFromDiscard(Card card)
    {
        // This is meant for abilities targeting PLAYER or OPPONENT. Other target types leave this
        // variable null.
        Player targetPlayer = null;
        if (card.Ability.targetType == Ability.TARGET.PLAYER)
        {
            targetPlayer = card.Game.PlayerWithID(card.Owner);
        }
        else if (card.Ability.targetType == Ability.TARGET.OPPONENT)
        {
            targetPlayer = card.Game.PlayerWithID((Game.OpponentOfPlayerID(card.Owner)));
        }

        // Example: removing 3 cards from a graveyard of 2 gives 3 > 2, so the card cannot be used.
        if (card.Ability.pEffect.removeDiscardedCards > targetPlayer.GraveyardSize)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Same rule as CanRemoveCardsFromDiscard, but for the shuffle-back-into-deck count.
    /// </summary>
    public static bool CanRemoveCardsFromDiscardWithShuffle(Card card)
    {
        Player targetPlayer = null;
        if (card.Ability.targetType == Ability.TARGET.PLAYER)
        {
            targetPlayer = card.Game.PlayerWithID(card.Owner);
        }
        else if (card.Ability.targetType == Ability.TARGET.OPPONENT)
        {
            targetPlayer = card.Game.PlayerWithID((Game.OpponentOfPlayerID(card.Owner)));
        }

        if (card.Ability.pEffect.shuffleDiscardedCardsToDeck > targetPlayer.GraveyardSize)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Also requires the targeted player's hand to be below the maximum size, so the drawn cards
    /// have room.
    /// </summary>
    public static bool CanDrawDiscardedCards(Card card)
    {
        
        Player targetPlayer = null;
        if (card.Ability.targetType == Ability.TARGET.PLAYER)
        {
            targetPlayer = card.Game.PlayerWithID(card.Owner);
        }
        else if (card.Ability.targetType == Ability.TARGET.OPPONENT)
        {
            targetPlayer = card.Game.PlayerWithID((Game.OpponentOfPlayerID(card.Owner)));
        }
        
        
        // There must be enough cards in the graveyard to draw from.
        if (card.Ability.pEffect.drawDiscardedCards > targetPlayer.GraveyardSize)
        {
            return false;
        }
        
        // The check is against the current hand size only. It does not add the number of cards
        // being drawn.
        if (targetPlayer.HandSize >= GameConstants.MAX_HAND_SIZE)
        {
            return false;
        }
        
        return true;
    }

    /// <summary>
    /// True when the chosen player's graveyard has a creature on top. With selectPlayer false, the
    /// owner's graveyard is always used.
    /// </summary>
    public static bool CanGetTopCreatureOfGraveyard(Card card, bool selectPlayer)
    {
       Player targetPlayer = null;
        // The owner is chosen for the players-discard target type, or whenever selectPlayer is
        // false. The opponent is used only for the opponents-discard type.
        if ((card.Ability.targetType == Ability.TARGET.TOP_CREATURE_IN_PLAYERS_DISCARD) || (!selectPlayer))
        {
            targetPlayer = card.Game.PlayerWithID(card.Owner);
        }
        else if (card.Ability.targetType == Ability.TARGET.TOP_CREATURE_IN_OPPONENTS_DISCARD)
        {
            targetPlayer = card.Game.PlayerWithID((Game.OpponentOfPlayerID(card.Owner)));
        }
        
        // The graveyard lookup returns null when there is no creature to take.
        Creature returnedCreature = targetPlayer.GetTopCreatureFromGraveyard();
        
        if(returnedCreature == null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Checks creature-side conditions for using its ability: the ability can be used, the creature
    /// is not exhausted when the ability exhausts it, the once-per-game and once-per-turn limits,
    /// discard pile requirements, graveyard targets, damaged targets, and one class rule. The first
    /// discard rule that applies returns its result directly, which skips the checks after it.
    /// </summary>
    public static bool CreatureCanActivateAbility(Creature critter)
    {
        Ability ability = critter.Ability;

        // `== false` means a null canUseAbility still allows the ability.
        if ((critter.GetActiveStats() as CreatureStats).canUseAbility == false)
            return false;


        // Only abilities that exhaust their user are blocked by exhaustion. Other abilities stay
        // usable while exhausted.
        if (ability.exhausts)
        {
            if ((critter.GetActiveStats() as CreatureStats).exhausted == true)
                return false;
        }


        // Each limit applies only when its flag is set on the ability.
        if (ability.oncePerGame)
        {
            if (ability.usedThisGame == true)
                return false;
        }
        if (ability.oncePerTurn)
        {
            if (ability.usedThisTurn == true)
                return false;
        }

        // Only one discard rule is checked, in the order remove, shuffle, draw. Its result is
        // returned at once, so the checks further down are skipped for these abilities.
        if (ability.pEffect != null)
        {
            PlayerEffect pe = ability.pEffect;

            // Each discard helper is given the creature as the card, and uses its Ability and
            // Owner.
            if (pe.removeDiscardedCards > 0)
            {
                return CanRemoveCardsFromDiscard(critter);
            }
            else if (pe.shuffleDiscardedCardsToDeck > 0)
            {
                return CanRemoveCardsFromDiscardWithShuffle(critter);
            }
            else if (pe.drawDiscardedCards > 0)
            {
                return CanDrawDiscardedCards(critter);
            }

        }

        // These two ability types both read the owner's graveyard, whatever their target type
        // says.
        if (ability is Ability_DeployToConqueredNode)
        {
            return CanGetTopCreatureOfGraveyard(critter, false);
        }
        
        if (ability is Ability_AnimatedPortal)
        {
            return CanGetTopCreatureOfGraveyard(critter, false);
        }
        
        
        // Graveyard-targeting abilities pick the graveyard from the target type.
        if (ability.targetType == Ability.TARGET.TOP_CREATURE_IN_PLAYERS_DISCARD ||
            ability.targetType == Ability.TARGET.TOP_CREATURE_IN_OPPONENTS_DISCARD)
        {
            return CanGetTopCreatureOfGraveyard(critter, true);
        }



        // There must be at least one damaged creature anywhere on the grid, from either side.
        if (ability.targetType == Ability.TARGET.ANY_DAMAGED_CREATURE)
        {
            List<Creature> creatures = critter.Game.Grid.GetAllCreaturesWithCondition(creature => creature.DamageTaken > 0);

            if (creatures.Count == 0)
            {
                return false;
            }
        }

        // For cards whose class equals this value, the player with the turn must hold at least one
        // card in hand.
        if (critter.CardClass == 160)
        {
           if (critter.Game.PlayerWithTurn().HandSize == 0)
            return false;
        }
        
        return true;

    }

    /// <summary>
    /// A hero can use its ability when it has one and has not hit its once-per-game or
    /// once-per-turn limit. Heroes have no exhaustion check here.
    /// </summary>
    public static bool HeroCanActivateAbility(Hero hero)
    {
        // Do not use abilities that don't exist
        if (hero.Ability == null)
            return false;

        // Only set limits are enforced, so an ability with neither flag is always usable.
        if (hero.Ability.oncePerGame)
        {
            if (hero.Ability.usedThisGame == true)
                return false;
        }
        if (hero.Ability.oncePerTurn)
        {
            if (hero.Ability.usedThisTurn == true)
                return false;
        }
        return true;
    }

    // Checks whether a card (creature, spell, weapon, hero) can activate its ability.
    public static bool CanActivateAbility(Game game, Player.PLAYER_ID playerID, Card card)
    {
        // Checks run from cheapest to most expensive: the ability exists, the owner and turn
        // match, and no forced deployment is pending. After that, payment, targets, sacrifices,
        // card-type rules, discard size and damaged targets all have to pass.
        if (card.Ability == null)
            return false;

        // Only the owner can activate the card, and only during that owner's own turn.
        if (card.Owner != playerID)
            return false;

        // Checked on every activation, so a player can never activate cards during the opponent's
        // turn.
        if (game.PlayerIDWithTurn != playerID)
            return false;

        PlayerStats pStats = game.PlayerWithID(playerID).GetPlayerStats() as PlayerStats;




        // A pending forced deployment blocks all abilities until it is resolved.
        if (pStats.nonOptionalDeployment != null)
            if (pStats.nonOptionalDeployment > 0)
            {
                return false;
            }

        bool playerCanPay;
        // Payment is checked for the card's owner, which the checks above have already made equal
        // to playerID.
        playerCanPay = CanPlayerPay(game, card.Owner, card.Ability.TotalResourceCost(), card.Ability.dominationCost);
        // A free next card covers any spell, even one the player could not otherwise pay for.
        if (card is Spell)
            if (CanPlayCardForFree(game, playerID))
            {
                playerCanPay = true;
            }
        // True e.g. if no targets for ability exist
        bool targetExists = true;

        // Target search runs only for spells that need a target and are not sacrifice-based.
        // Creature, hero and sacrifice abilities keep targetExists true.
        if (card is Spell && card.Ability.RequiresTargeting() && !card.Ability.requiresSacrifice)
        {
            // For node target types, the grid is scanned until the first valid node is found.
            if (card.Ability.targetType == Ability.TARGET.ANY_NODE ||
                card.Ability.targetType == Ability.TARGET.ENEMY_NODE ||
                card.Ability.targetType == Ability.TARGET.FRIENDLY_NODE ||
                card.Ability.targetType == Ability.TARGET.NEUTRAL_NODE ||
                card.Ability.targetType == Ability.TARGET.ALL_FRIENDLY_NODES_INCLUDING_STRONGHOLD)
            {
                Node node;
                bool targetFound = false;
                // Stays false unless the scan finds a valid node.
                targetExists = false;

                Node[,] clan = game.Grid.Nodes;
                int height;
                int rows = clan.GetLength(0);
                // The !targetFound condition in both loops stops the scan at the first valid node.
                for (height = 0; height < rows && !targetFound; height++)
                {
                    for (int column = 0; column < clan.GetLength(1) && !targetFound; column++)
                    {
                        node = clan[height, column];
                        if (ValidateAbilityTarget(game, playerID, card, node))
                        {
                            targetExists = true;
                            targetFound = true;
                        }
                    }
                }
            }
            else
            {
                // Other target types count cards on the grid that pass ValidateAbilityTarget, and
                // at least one is needed.
                int cardTargets = game.Grid.NumberOfCardsWithCondition(nodeCard => ValidateAbilityTarget(game, playerID, card, nodeCard));
                if (cardTargets < 1)
                {
                    targetExists = false;
                }
            }
        }

        bool validSacrificeExists = true;
        // At least one creature on the grid must pass ValidateSacrificeTarget for this card.
        if (card.Ability.requiresSacrifice)
        {
            int validSacrifices = game.Grid.NumberOfCardsWithCondition(nodeCard => ValidateSacrificeTarget(game, card, nodeCard));

            if (validSacrifices < 1)
            {
                validSacrificeExists = false;
            }
        }


        // Spells skip these card-type checks. Heroes and creatures use their own helpers, and a
        // failure there blocks activation.
        bool servantLess = false;
        if (card is Hero)
        {
            servantLess = !HeroCanActivateAbility(card as Hero);
        }
        else if (card is Creature)
        {
            servantLess = !CreatureCanActivateAbility(card as Creature);
        }

        // Checked for every card type, including spells, which never reach
        // CreatureCanActivateAbility.
        if (card.Ability.pEffect != null
            && card.Ability.pEffect.removeDiscardedCards > 0
            && !CanRemoveCardsFromDiscard(card))
        {
            return false;
        }
        
        // Same damaged-creature requirement as in CreatureCanActivateAbility, applied here to
        // every card type.
        if (card.Ability.targetType == Ability.TARGET.ANY_DAMAGED_CREATURE)
        {
            List<Creature> creatures = card.Game.Grid.GetAllCreaturesWithCondition(creature => creature.DamageTaken > 0);

            if (creatures.Count == 0)
            {
                return false;
            }
        }

        // Payment, card-type checks, sacrifice and target results are combined only at the end.
        // Each was computed independently above.
        if (playerCanPay && !servantLess && validSacrificeExists && targetExists)
        {
            return true;
        }

        return false;


    }

    // Checks whether a casted spell can be played.
    // (Spell versions of creatures' CanActivateAbility().)
    public static bool CanActivateSpell(Game game, Player.PLAYER_ID playerID, Spell spell)
    {
        // Loyalty is computed for the spell's owner, so it matches the player who will pay.
        int loyaltyCost = CalculateLoyaltyCost(game, spell, spell.Owner);
        int totalCost = spell.ResourceCost + loyaltyCost;
        // This writes the full cost into the ability before CanActivateAbility reads
        // TotalResourceCost. The assignment stays on the ability after this call returns.
        spell.Ability.resourceCost = totalCost;

        // Validation is then the same as for any other ability.
        return CanActivateAbility(game, playerID, spell);
    }

    // Called after the player has paid with resources & domination for an actived ability/spell
    // to apply the costs.
    public static bool AbilityActivationCost(Game game, Card card, Player.PLAYER_ID playerID)
    {
        PlayerEffect pe;
      
        // Costs are built as negative changes, the same way CanPlayerPay builds them, so the check
        // and the real charge use matching amounts.
        pe = CreateResourceChange(-(card.Ability.TotalResourceCost()),
                                                    -card.Ability.dominationCost);
        // The free-card counter is read from the player whose turn it is, not from the playerID
        // argument.
        PlayerStats pStats = game.PlayerWithTurn().GetPlayerStats() as PlayerStats;

        // A free spell only waives resources. Domination is still charged.
        if ((card is Spell) )
        {
            if (pStats.nextCardFree != null)
                if (pStats.nextCardFree >= 0)
                {
                    // This gets reverted upon load so its one less pain
                    (pe.pEffect as PlayerStats).resources = 0;
                }
        }

        // Check-only is false here, so the cost is really deducted, with the card as the cause.
        bool success = game.PlayerWithID(playerID).ApplyPlayerEffect(pe, card, false);
        return success;
    }

    // Convenient helper function for creating PlayerEffects directly.
    public static PlayerEffect CreateResourceChange(int resources, int domination = 0)
    {
        // Additive, so the values are added to the player's current stats. Negative amounts pay
        // costs, and positive amounts grant resources.
        PlayerEffect pe = new PlayerEffect();
        pe.type = PlayerEffect.TYPE.ADDITIVE;
        pe.pEffect = new PlayerStats(resources, domination);
        return pe;
    }


    // Returns true if all the target requirements for an ability can be fulfilled, otherwise false.
    // Called by the AI when deciding if playing/activating abilities.
    // Also called by clientgame when deciding if cards can be played
    public static bool ValidateAbilityTarget(Game game, Player.PLAYER_ID playerID, Card card, object target)
    {
        // The target player comes from the ability. A null value means the ability names no single
        // player.
        System.Nullable<Player.PLAYER_ID> targetPlayerId = card.Ability.GetTargetPlayer();
        Creature targetCreature = target as Creature;
        CreatureStats targetCreatureStats = null;
        Node targetNode = target as Node;

        // Get the sacrifice creature
        Creature sacrificeCreature = card.Ability.chosenSacrifice as Creature;

        // Reused by several cases. Each case that checks adjacency fills it from the grid before
        // testing it.
        int distance = 0;

        // Creature stats are loaded only when the target is a creature. Cases that read them
        // without a null check expect a creature target.
        if (targetCreature != null)
        {
            targetCreatureStats = targetCreature.GetActiveStats() as CreatureStats;
        }
        // Each case checks its own target type's rules and breaks on success. Multi-target and
        // player target types return false, and unlisted types return true.
        switch (card.Ability.targetType)
        {
            // Adjacent single-unit targets must be targetable, pass the spell rule, meet the
            // minimum strength, be at distance 1 from the casting creature, and belong to the
            // ability's target player.
            case Ability.TARGET.SINGLE_ADJACENT_FRIENDLY:
            case Ability.TARGET.SINGLE_ADJACENT_ENEMY:
                // Common checks
                if (targetCreatureStats.canBeTargeted == false)
                    return false;

                if (!CanCreatureBeTargetedBySpells(target as Creature, card))
                    return false;

                distance = game.Grid.GetDistanceBetweenNodes((card as Creature).HostNode,
                                                                 targetCreature.HostNode);

                // A null strength skips the minimum-strength test.
                int? strength = targetCreatureStats.strength;
                if (strength != null)
                    if (card.Ability.cEffect.minimumStrength > strength)
                        return false;

                // Distance is measured from the card's host node, so this case expects the card to
                // be a creature.
                if (distance != 1)
                    return false;
                // Yes, this check fails both if the target is friendly AND the target is neutral
                if (targetCreature.Owner != targetPlayerId || targetPlayerId == null)
                    return false;
                break;
            // Like the single-adjacent case, but with no spell-targeting or ownership checks, so
            // units from either side qualify.
            case Ability.TARGET.ANY_ADJACENT_UNIT:
                if (targetCreatureStats.canBeTargeted == false)
                    return false;
                
                distance = game.Grid.GetDistanceBetweenNodes((card as Creature).HostNode,
                                                                 targetCreature.HostNode);

                int? str = targetCreatureStats.strength;
                if (str != null)
                    if (card.Ability.cEffect.minimumStrength > str)
                        return false;

                if (distance != 1)
                    return false;
                break;
            
            // The target must be an empty node whose active owner is the target player. A target
            // player is expected, because .Value is read.
            case Ability.TARGET.FRIENDLY_NODE:
            case Ability.TARGET.ALL_FRIENDLY_NODES_INCLUDING_STRONGHOLD:
                if (targetNode == null)
                    return false;

                // Compared through int, so a neutral node is rejected unless its value happens to
                // equal the player's.
                if ((int)NodeOwner(targetNode) != (int)targetPlayerId.Value)
                    return false;

                // Only empty nodes qualify.
                if (targetNode.Card != null)
                    return false;
                break;

            // Strongholds are excluded. Occupied nodes are excluded only when the node effect
            // requires empty nodes, and the owner must match the target player.
            case Ability.TARGET.NEUTRAL_NODE:
            case Ability.TARGET.ENEMY_NODE:
                if (targetNode == null)
                    return false;

                if (targetNode is Stronghold)
                    return false;

                // The emptiness rule comes from the ability's node effect, not from the target
                // type.
                if (card.Ability.nEffect.onlyEmptyNodes)
                {
                    if (targetNode.Card != null)
                        return false;
                }

                // For the neutral type, the target player from the ability must match the neutral
                // owner's integer value.
                if ((int)NodeOwner(targetNode) != (int)targetPlayerId.Value)
                    return false;

                break;
            // Like ANY_NODE, plus the node must be at distance 1 from the casting creature.
            case Ability.TARGET.ANY_ADJACENT_NODE:
                if (targetNode == null)
                    return false;

                if (targetNode is Stronghold)
                    return false;

                if (card.Ability.nEffect.onlyEmptyNodes)
                {
                    if (targetNode.Card != null)
                        return false;
                }

                distance = game.Grid.GetDistanceBetweenNodes((card as Creature).HostNode,
                                                                 targetNode);
                
                if (distance != 1)
                    return false;

                break;

            // Any non-stronghold node, with emptiness required only when the node effect asks for
            // it. Ownership is not checked.
            case Ability.TARGET.ANY_NODE:

                if (targetNode == null)
                    return false;

                if (targetNode is Stronghold)
                    return false;

                if (card.Ability.nEffect.onlyEmptyNodes)
                {
                    if (targetNode.Card != null)
                        return false;
                }

                break;
            // The creature checks run in order: stronghold protection, minimum strength, maximum
            // strength, minimum damage, targetability, spell targeting, owner, lethal-damage
            // avoidance, damaged-only, base-cost cap, and ability-specific needs.
            case Ability.TARGET.FRIENDLY_CREATURE:
            case Ability.TARGET.ENEMY_CREATURE:
            case Ability.TARGET.ANY_CREATURE:
            case Ability.TARGET.ANY_DAMAGED_CREATURE:
                if (targetCreature == null)
                    return false;

                // A creature in a stronghold can be targeted only when the effect explicitly
                // allows it.
                if (targetCreature.HostNode is Stronghold)
                    if (!card.Ability.cEffect.okIfInStronghold)
                        return false;

                // This needs to be applied before checking a spell can be targeted specifically only by spells
                int? stre = targetCreatureStats.strength;

                if (stre != null)
                    if (card.Ability.cEffect.minimumStrength > stre)
                        return false;

                // A maximum strength of 0 or less means there is no upper limit. Example: a
                // maximum of 2 rejects a strength 3 target.
                if (card.Ability.cEffect.maximumStrength > 0)
                {
                    int? strMax = targetCreatureStats.strength;
                    if (strMax != null)
                        if (card.Ability.cEffect.maximumStrength < strMax)
                            return false;
                }

                // A null damageTaken skips the minimum-damage test.
                int? damageTaken = targetCreatureStats.damageTaken;

                if (damageTaken != null)
                    if (card.Ability.cEffect.minimumDamageTaken > damageTaken)
                        return false;

                if (targetCreatureStats.canBeTargeted == false)
                    return false;

                if (!CanCreatureBeTargetedBySpells(target as Creature, card))
                    return false;

                // The owner is checked only when the ability names a target player. Otherwise
                // creatures of either side qualify.
                if (targetPlayerId != null)
                {
                    if (targetCreature.Owner != targetPlayerId || targetPlayerId == null)
                        return false;
                }
                // Card will be destroyed instead of having the effect
                if (card.Ability.cEffect.damageTakenIfNotDestroyed)
                {
                    // Targets this damage would destroy are rejected, so the effect is only aimed
                    // at creatures that survive it.
                    CreatureStats modifier = card.Ability.cEffect.effect as CreatureStats;
                    if (modifier.damageTaken != null)
                    {
                        if (targetCreature.IsDestroyedIfTookDamage((int)modifier.damageTaken))
                            return false;
                    }
                }

                if (card.Ability.targetType == Ability.TARGET.ANY_DAMAGED_CREATURE)
                {
                    if (targetCreature.DamageTaken == 0)
                        return false;
                }

                // A maximum base cost of 0 or less means there is no cost cap. The target's
                // ResourceCost is compared, not its total cost.
                if (card.Ability.cEffect.maximumBaseCost > 0)
                {
                    if (targetCreature.ResourceCost > card.Ability.cEffect.maximumBaseCost)
                        return false;
                }

                // A replacement needs a creature on top of the target owner's graveyard.
                if (card.Ability is Ability_ReplaceTargetUnitWithDiscardedUnit)
                {
                    if (game.PlayerWithID(targetCreature.Owner).GetTopCreatureFromGraveyard() == null)
                        return false;
                }

                // Changing an ability's cost needs a target that has an ability.
                if (card.Ability is Ability_ChangeAbilityResourceCost)
                {
                    if (targetCreature.Ability == null)
                        return false;
                }



                break;
            // A sacrifice must already be chosen. The spawn tile must be an empty non-stronghold
            // tile next to the sacrificed creature.
            case Ability.TARGET.SINGLE_SACRIFICE_ADJACENT_NODE:
                if (sacrificeCreature == null) return false;

                // Select tile to spawn from the cathedral must be exhausted
                if (card.Ability.targetType == Ability.TARGET.SINGLE_SACRIFICE_ADJACENT_NODE)
                {
                    // Only an exhausted sacrifice is accepted, and a null exhausted flag passes
                    // this test.
                    if ((sacrificeCreature.GetActiveStats() as CreatureStats).exhausted == false)
                        return false;
                }

                if (targetNode is Stronghold)
                {
                    return false;
                }

                if (targetNode.Card != null)
                {
                    return false;
                }

                // Adjacency is measured from the sacrifice's tile, not from the caster's.
                if (!game.Grid.AdjacentNodesTo(sacrificeCreature.HostNode).Contains(targetNode))
                {
                    return false;
                }

                break;

            // A targetable creature, owned by the target player if one is named, whose tile type
            // is NORMAL. A null or any other tile type is rejected.
            case Ability.TARGET.ANY_FRIENDLY_CREATURE_NOT_ON_LOCATION:
                if (targetCreature == null) return false;

                if (targetCreatureStats.canBeTargeted == false)
                    return false;

                if (!CanCreatureBeTargetedBySpells(target as Creature, card))
                    return false;

                if (targetPlayerId != null)
                {
                    if (targetCreature.Owner != targetPlayerId || targetPlayerId == null)
                        return false;
                }

                // The type comes from the host tile's active stats, so effects that change a
                // tile's type count here.
                NodeStats t = targetCreature.HostNode.GetActiveStats() as NodeStats;

                NodeStats.NODE_TYPE? type = t.type;

                // Only NORMAL tiles are accepted. A null type or any other value is rejected.
                if (type != NodeStats.NODE_TYPE.NORMAL || type == null)
                    return false;

                break;

            // The same checks as the single-adjacent case except the owner check. The strength of
            // exactly one is enforced in ValidateSacrificeTarget, not here.
            case Ability.TARGET.ANY_ADJACENT_CREATURE_WITH_POWER_OF_ONE:
                 if (targetCreatureStats.canBeTargeted == false)
                    return false;

                if (!CanCreatureBeTargetedBySpells(target as Creature, card))
                    return false;

                distance = game.Grid.GetDistanceBetweenNodes((card as Creature).HostNode,
                                                                 targetCreature.HostNode);

                int? s = targetCreatureStats.strength;
                if (s != null)
                    if (card.Ability.cEffect.minimumStrength > s)
                        return false;

                if (distance != 1)
                    return false;
                break;

            // Example: for the enemy type, a tile holding the caster's own card gives true !=
            // false, so it is rejected. An empty tile, or one holding an opponent's card, passes
            // to the distance check.
            case Ability.TARGET.ADJACENT_NODE_OR_ENEMY_CREATURE:
            case Ability.TARGET.ADJACENT_NODE_OR_FRIENDLY_CREATURE:
                // A creature target is resolved to its tile. The tile must be adjacent, must not
                // be a stronghold, and must not hold a card of the side the type leaves out (the
                // caster's own for the enemy type, the opponent's for the friendly type).
                if (targetCreature != null)
                    targetNode = targetCreature.HostNode;
                
                // Combined No card & Stronghold checks
                if (targetNode == null)
                    return false;
                if (targetNode is Stronghold)
                    return false;
                // An empty tile skips the ownership comparison.
                if (targetNode.Card != null && (targetNode.Card.Owner == card.Owner) != (card.Ability.targetType == Ability.TARGET.ADJACENT_NODE_OR_FRIENDLY_CREATURE))
                    return false;

                distance = game.Grid.GetDistanceBetweenNodes((card as Creature).HostNode,
                                                                 targetNode);

                if (distance != 1)
                    return false;
                break;

            // Like the two cases above, but cards from either side are allowed on the tile.
            case Ability.TARGET.ADJACENT_NODE_OR_ANY_CREATURE:
                if (targetCreature != null)
                    targetNode = targetCreature.HostNode;
                
                // Combined No card & Stronghold checks
                if (targetNode == null)
                    return false;
                if (targetNode is Stronghold)
                    return false;

                distance = game.Grid.GetDistanceBetweenNodes((card as Creature).HostNode,
                                                                 targetNode);

                if (distance != 1)
                    return false;
                break;
            // Abilities which target a player, opponent, a group of units etc. are not valid
            // for a single target.
            case Ability.TARGET.PLAYER:
            // All of these group or player target types return false, so they never count as
            // single targets in the grid scans of CanActivateAbility.
            case Ability.TARGET.OPPONENT:
            case Ability.TARGET.ADJACENT_FRIENDLIES:
            case Ability.TARGET.ADJACENT_ENEMIES:
            case Ability.TARGET.ALL_FRIENDLIES:
            case Ability.TARGET.ALL_ENEMIES:
            case Ability.TARGET.ALL_CREATURES:
            case Ability.TARGET.PREVIOUS_DEPLOYED_UNIT:
            case Ability.TARGET.ALL_ADJACENT_UNITS:
            case Ability.TARGET.SACRIFICE_ADJACENT_UNITS:
            case Ability.TARGET.THIS_UNIT_AND_ALL_ADJACENT_UNITS:
                return false;



            // Target types not listed are accepted without checks.
            default:
                return true;
        }
        // Reached after any case that breaks, meaning all of that case's checks passed.
        return true;
    }


    // Returns true if all the sacrifice requirements for an ability can be fulfilled, otherwise false.
    public static bool ValidateAbilitySacrifice(Game game, Card card)
    {
        // Abilities that need no sacrifice always pass.
        if (!card.Ability.requiresSacrifice)
            return true;

        // A sacrifice ability with nothing chosen yet fails, and the choice is then validated like
        // any grid candidate.
        if (card.Ability.chosenSacrifice == null)
            return false;

        // The same check CanActivateAbility uses when counting candidate sacrifices.
        return ValidateSacrificeTarget(game, card, card.Ability.chosenSacrifice);
    }


    /// <summary>
    /// Rejects the card itself, untargetable creatures and spell-protected creatures. After that
    /// the rule depends on the ability: the exhausted-only flag, an adjacent strength-1 creature,
    /// or any creature the caster's owner has on the grid. The target is expected to be a Creature,
    /// because it is cast and dereferenced.
    /// </summary>
    public static bool ValidateSacrificeTarget(Game game, Card card, Card target)
    {
        // Can't sacrifice self.
        if (card == target)
            return false;

        // Allow only sacrificing of targetable cards
        if (!CanCreatureBeTargeted((target as Creature).GetActiveStats()))
            return false;

        if (!CanCreatureBeTargetedBySpells(target as Creature, card))
            return false;

        // With this flag set, only exhaustion decides the result, and the owner and position
        // checks below are skipped.
        if (card.Ability.babaYagaHack)
        {
            // Check if the creature is exhausted
            Creature creature = target as Creature;
            bool result = (creature.GetActiveStats() as CreatureStats).exhausted == true;
            return (result == true);
        }

        // For this target type, the sacrifice must stand next to the casting creature and have
        // strength exactly 1.
        if (card.Ability.targetType == Ability.TARGET.ANY_ADJACENT_CREATURE_WITH_POWER_OF_ONE)
        {

            // The preallocated list is replaced by the grid's own list on the next line.
            List<Node> adjacentNodes = new List<Node>(4);
            adjacentNodes = card.Game.Grid.AdjacentNodesTo((card as Creature).HostNode);

            // A creature that is not adjacent falls through to the final return false.
            if (adjacentNodes.Contains((target as Creature).HostNode))
            {
                // A null strength is not equal to 1, so it is rejected.
                int? power = ((target as Creature).GetActiveStats() as CreatureStats).strength;
                if (power == 1)
                    return true;
                else
                    return false;
            }
                
        }
        else
        {
            // Check if the target is in correct place
            List<Creature> sacrificeableCreatures = game.Grid.GetCreaturesForPlayer(card.Owner);

            // Matching is by CardID, so the target must be one of the caster owner's creatures on
            // the grid.
            foreach (Creature s in sacrificeableCreatures)
            {
                // Check that the target is the one
                if (s.CardID == target.CardID)
                {
                    return true;
                }
            }
        }
        // Reached when no rule above accepted the target.
        return false;
    }

    // Convenience function called by AbilityExt
    public static void FireFightEvent(Creature attacker, FightEventHelper attackerDamageWithToughness, Creature defender, FightEventHelper defenderDamageWithToughness)
    {
        // This raises the event directly, without the OkToFireEvents check that ResolveFight
        // applies, so the caller decides whether events are allowed.
        FightEvent(attacker, attackerDamageWithToughness, defender, defenderDamageWithToughness);
    }

}
}
