using System;
using GarbeRio.GameEngine;

namespace GarbeRio.GameEngine {
    /// <summary>
    /// PlayerStats contains players current stat values for thing such as resource and domination
    /// amounts.
    /// </summary>
    public class PlayerStats : PlayerVariables {

        #region member vars
        /// <summary>
        /// Null means "not set": ApplyReplacing copies only non-null fields, so a partial stats
        /// object can overwrite just the values it carries.
        /// </summary>
        public Int32? resources = null;
        public Int32? domination = null;

        /// <summary>
        /// These flags are copied by ApplyReplacing; ApplyAdditive sums only deployUnitsForFree and
        /// nonOptionalDeployment, leaving these two untouched.
        /// </summary>
        public Int32? deployAdjacentFriendlies = null;
        public Int32? nextCardFree = null;
        public Int32? deployUnitsForFree = null;
        public Int32? nonOptionalDeployment = null;
        #endregion

        #region ctor & clone
        /// <summary>
        /// default ctor
        /// </summary>
        public PlayerStats() : base(null) {
        }
        /// <summary>
        /// ctor with player
        /// </summary>
        /// <param name="owner"></param>
        public PlayerStats(Player owner) : base(owner) {
        }
        /// <summary>
        /// Constructs stats with specified values, can still be applied over
        /// with ApplyReplacing or ApplyAdditive normally
        /// </summary>
        /// <param name="aResources">amount of resources</param>
        /// <param name="aDomination">amount of domination points</param>
        public PlayerStats(int aResources, int aDomination, Player owner) : base(owner) {
            resources = aResources;
            domination = aDomination;
        }
        /// <summary>
        /// Constructs stats with specified values, can still be applied over
        /// with ApplyReplacing or ApplyAdditive normally
        /// </summary>
        /// <param name="aResources">amount of resources</param>
        /// <param name="aDomination">amount of domination points</param>
        public PlayerStats(int aResources, int aDomination) : this(aResources, aDomination, null) {
        }

        /// <summary>
        /// Same values as MakeCopy but bound to the given player, since MakeCopy builds its result
        /// with no owner.
        /// </summary>
        public PlayerStats MakeAICopy(Player player) {
            PlayerStats retVal = MakeCopy() as PlayerStats;
            retVal.player = player;
            return retVal;
        }
        /// <summary>
        /// create a new PlayerStats with exact same values, NO references are reused
        /// (so the new one can be changed at will)
        /// </summary>
        /// <returns></returns>
        public override PlayerVariables MakeCopy() {
            // Starting from all-null stats and replacing copies every non-null field; fields are
            // value-type nullables, so nothing is shared with the source.
            PlayerStats retVal = new PlayerStats();
            retVal.ApplyReplacing(this);
            return retVal;
        }
        #endregion

        #region PlayerVariables members

        public override void ApplyReplacing(PlayerVariables newData) {
            // Exact runtime type match is required, so a subclass of PlayerStats is rejected as
            // well.
            if (GetType() != newData.GetType())
                throw new InvalidOperationException("Wrong type of EffectVariables applied to Player.");
            PlayerStats phs = newData as PlayerStats;

            if (phs.resources != null)
                resources = phs.resources;
            if (phs.domination != null)
                domination = phs.domination;

            if (phs.deployAdjacentFriendlies != null)
                deployAdjacentFriendlies = phs.deployAdjacentFriendlies;
            if (phs.nextCardFree != null)
                nextCardFree = phs.nextCardFree;
            if (phs.deployUnitsForFree != null)
                deployUnitsForFree = phs.deployUnitsForFree;
            if (phs.nonOptionalDeployment != null)
                nonOptionalDeployment = phs.nonOptionalDeployment;
        }
        /// <summary>
        /// With test set, nothing is changed; the call only reports whether resources and
        /// domination would stay non-negative, e.g. 3 resources plus -5 gives false.
        /// </summary>
        public override bool ApplyAdditive(PlayerVariables newData, bool test) {
            if (GetType() != newData.GetType()) {
                throw new InvalidOperationException();
            }
            PlayerStats phs = (newData as PlayerStats);

            // add data
            if (test) {
                if (phs.resources != null) {
                    // Lifted addition: if the current value is null the sum is null, and null < 0
                    // is false, so the check passes.
                    Int32? res = resources + phs.resources;
                    if (res < 0) {
                        return false;
                    }
                }
                if (test) {
                    if (phs.domination != null) {
                        Int32? res = domination + phs.domination;
                        if (res < 0) {
                            return false;
                        }
                    }
                }
            }

            // A dry run stops here so the real update below only runs when test is false.
            if (test) {
                return true;
            }

            if (phs.resources != null) {
                // Unlike the dry run, a real apply never fails: a negative result is clamped to 0,
                // e.g. 3 + -5 becomes 0.
                resources = resources + phs.resources;
                if (resources < 0)
                    resources = 0;
            }
            if (phs.domination != null) {
                domination = domination + phs.domination;
                if (domination < 0)
                    domination = 0;
            }

            if (phs.deployUnitsForFree != null) {
                // A missing counter counts as 0, and a result of 0 or less clears it back to null
                // so "not set" and "used up" look the same.
                deployUnitsForFree = (deployUnitsForFree ?? 0) + phs.deployUnitsForFree;
                if (deployUnitsForFree <= 0)
                    deployUnitsForFree = null;
            }

            if (phs.nonOptionalDeployment != null) {
                nonOptionalDeployment = (nonOptionalDeployment ?? 0) + phs.nonOptionalDeployment;
                if (nonOptionalDeployment <= 0)
                    nonOptionalDeployment = null;
            }

            return true;
        }
        #endregion

        #region overrides
        /// <summary>
        /// Only resources and domination are printed; the deployment fields are left out.
        /// </summary>
        public override string ToString() {
            string retVal = string.Empty;
            retVal += "resources: " + resources + "\n";
            retVal += "domination: " + domination + "\n";

            return retVal;
        }
        #endregion
    }
}
