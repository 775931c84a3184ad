/*
 * Holds game-wide constants: deck limits, the win threshold, hand size, time limits, matchmaking
 * settings, colour tags and faction display names. It also holds enums for AI names, factions,
 * rarities and effect triggers. Two static helpers read from these. IsVersionOK checks a version
 * string against VersionNumber.VERSION_NUMBER one part at a time, and GetNameForFaction maps a
 * Faction to one of the full or short name constants. Nothing here holds mutable state, so members
 * can be used in any order.
 */
using UnityEngine;

namespace GarbeRio.GameEngine {
    public class GameConstants {
        /// <summary>
        /// The values are not in declaration order, but they cover 0 through 9 with no gaps or
        /// repeats. NAME_COUNT therefore equals the number of names and works as an exclusive upper
        /// bound for them.
        /// </summary>
        public enum AI_NAMES {
            Player25486847 = 0,
            Player48876321 = 1,
            Player48762211 = 2,
            Player02154788 = 7,
            Player30004477 = 8,
            Player82254755 = 4,
            Player92487562 = 3,
            Player10048652 = 6,
            Player33211548 = 5,
            Player73194851 = 9,
            NAME_COUNT = 10,
        }

        public const int DEFAULT_RETRYCOUNT = 5;

        public const string WEB_SHOP_URL = "https://www.cardshop.example/SRPoints/buypoints.php";
        public const string IAH_SHOP_URL = "https://www.cardshop.example/SRPoints/iah/iah.php";
        public const string LEVELUP_SHOP_URL = "https://www.cardshop.example/SRPoints/levelup/levelup.php";

        /// <summary>
        /// GetNameForFaction returns these full names when shortName is false and the Short set
        /// below otherwise. For Primal, Dominion and Nether the two forms are the same text.
        /// </summary>
        public const string NameAlchemists = "Order of Zahir";
        public const string NameMystics = "Bearclaw Brotherhood";
        public const string NameCovenant = "Danann Covenant";
        public const string NameUbermen = "The Vril Society";
        public const string NamePrimal = "Primal";
        public const string NameDominion = "Dominion";
        public const string NameOsiris = "Sons of Osiris";
        public const string NameDragon = "Dragon Enclave";
        public const string NameNether = "Nether";

        public const string NameAlchemistsShort = "Zahir";
        public const string NameMysticsShort = "Bearclaw";
        public const string NameCovenantShort = "Danann";
        public const string NameUbermenShort = "Vril";
        public const string NamePrimalShort = "Primal";
        public const string NameDominionShort = "Dominion";
        public const string NameOsirisShort = "Osiris";
        public const string NameDragonShort = "Dragon";
        public const string NameNetherShort = "Nether";

        /// <summary>
        /// Numbering starts at 1, so default(Faction), which is 0, is not a named member. Only the
        /// first nine members have display names, and GetNameForFaction throws for NEUTRAL, MALICE,
        /// NOSTALGIA, ARCANE or any unnamed value.
        /// </summary>
        public enum Faction {
            ALCHEMISTS = 1,
            MYSTICS = 2,
            COVENANT = 3,
            UBERMEN = 4,
            DOMINION = 5,
            PRIMAL = 6,
            OSIRIS = 7,
            DRAGON = 8,
            NETHER = 9,
            NEUTRAL = 10,
            MALICE = 11, NOSTALGIA = 12, ARCANE = 13
        };
        public enum CardRarity { COMMON = 0, UNCOMMON = 1, RARE = 2 }
        /// <summary>
        /// Values run from 1 to 32 with no gaps. Many come in player-specific pairs that differ by
        /// 1, such as the P1/P2 deployed, lost, discarded, used-action and spell-used triggers.
        /// </summary>
        public enum Trigger {
            DEPLOYED = 1,
            DESTROYED = 2,
            ATTACKED = 3,
            ATTACKS = 4,
            MOVED = 5,
            START_OF_TURN_P1_EARLY = 6,
            START_OF_TURN_P2_EARLY = 7,
            START_OF_TURN_P1_LATE = 8,
            START_OF_TURN_P2_LATE = 9,
            FIGHT_OVER = 10,

            P1_DEPLOYED_UNIT = 11,
            P2_DEPLOYED_UNIT = 12,
            P1_LOST_UNIT = 13,
            P2_LOST_UNIT = 14,
            CONQUERED = 15,

            PRIMARY_ABILITY_USED = 16,
            TOOK_1PT_OF_DAMAGE = 17,
            KILLED_ENEMY = 18,
            REMOVED = 19,
            END_TURN = 20,

            BEFORE_PRIMARY_ABILITY_USED = 21,

            AFTER_FIGHT = 22,

            P1_DISCARDED = 23,
            P2_DISCARDED = 24,

            P1_USED_ACTION = 25,
            P2_USED_ACTION = 26,
            SPELL_USED_BY_P1 = 27, SPELL_USED_BY_P2 = 28,
            ALLIED_UNIT_WAS_DEPLOYED = 29, ENEMY_UNIT_WAS_DEPLOYED = 30,
            MY_DISCARD_PILE = 31, ENEMY_DISCARD_PILE = 32

        };

        public const int MIN_NUMBER_OF_CARDS_IN_DECK = 30;
        /// <summary>
        /// Set to int.MaxValue, so a card count held in an int can never exceed it.
        /// </summary>
        public const int MAX_NUMBER_OF_CARDS_IN_DECK = int.MaxValue;
        public const int MAX_NUMBER_OF_SAME_CARD_IN_DECK = 3;
        public const int MAX_NUMBER_OF_SAME_CARD_IN_DECK_FACTIONHERO = 2;

        public const int CARDS_FOR_ELITE = 10;

        public const int DOMINATION_POINTS_TO_WIN = 60;

        public const int MAX_HAND_SIZE = 8;

        public const float TURN_TIME_LIMIT = 180.0f;
        public const float TURN_TIME_LIMIT_WARNING_START = 15.0f;
        public const float IDLE_TIME_LIMIT = 90.0f;
        public const float IDLE_TIME_LIMIT_WARNING_START = 12.0f;
        public const int AI_MATCH_WAIT_TIME = 10; // Seconds Player must wait in matchmaking before being matched with an AI opponent
        public const bool USE_AI_IN_MULTIPLAYER = true;         // Allow AI opponent in multiplayer games

        public const int MULTIPLAYER_LEVEL_LIMIT = 3;           // Number of levels +- from player to match in Multiplayer

        public const float DOUBLE_CLICK_TIME = 0.3f;

        public const float MINI_CARD_SIDE_LENGTH = 3.5f;

        public const float TABLE_CARD_DRAG_LIMIT_TOP = 15.25f;
        public const float TABLE_CARD_DRAG_LIMIT_BOTTOM = -7.25f;

        public const string SHOP_CANT_AFFORD_COLOR = "[#dc3a29]";
        public const string DECK_EDITOR_CARD_COUNT_COLOR = "[#ffe9bb]";

        /// <summary>
        /// Splits both strings on '.' and compares the parts left to right as integers. At the
        /// first part where the given version is higher it returns true, and where it is lower it
        /// returns false; equal parts move on, and if all parts are equal it returns true. A
        /// different number of parts returns false, and a non-numeric part makes int.Parse throw.
        /// With own version 1.2.3, "1.3.0" is accepted at the second part, "1.2.2" is rejected at
        /// the third, and "1.2" is rejected by length.
        /// </summary>
        public static bool IsVersionOK(string version) {
            // null check
            if (version == null) {
                return false;
            }

            // compare versions
            string[] myVersion = VersionNumber.VERSION_NUMBER.Split(new string[] { "." }, System.StringSplitOptions.None);
            string[] otherVersion = version.Split(new string[] { "." }, System.StringSplitOptions.None);

            if (otherVersion.Length != myVersion.Length)
                return false;
            for (int i = 0; i < myVersion.Length; i++) {
                int myVersionPart = int.Parse(myVersion[i]);
                int otherVersionPart = int.Parse(otherVersion[i]);

                if (otherVersionPart < myVersionPart) {
                    return false;
                }
                else if (otherVersionPart == myVersionPart) {
                    continue;
                }
                else {
                    return true;
                }
            }

            return true;
        }

        /// <summary>
        /// Picks the short or full name table. An unlisted faction falls out of either switch
        /// through default to the exception, so it fails loudly instead of returning null or an
        /// empty string.
        /// </summary>
        public static string GetNameForFaction(Faction faction, bool shortName) {
            if (shortName) {
                switch (faction) {
                    case Faction.ALCHEMISTS:
                        return NameAlchemistsShort;
                    case Faction.COVENANT:
                        return NameCovenantShort;
                    case Faction.MYSTICS:
                        return NameMysticsShort;
                    case Faction.UBERMEN:
                        return NameUbermenShort;
                    case Faction.PRIMAL:
                        return NamePrimalShort;
                    case Faction.DOMINION:
                        return NameDominionShort;
                    case Faction.OSIRIS:
                        return NameOsirisShort;
                    case Faction.DRAGON:
                        return NameDragonShort;
                    case Faction.NETHER:
                        return NameNetherShort;
                    default: break;
                }
            }
            else {
                switch (faction) {
                    case Faction.ALCHEMISTS:
                        return NameAlchemists;
                    case Faction.COVENANT:
                        return NameCovenant;
                    case Faction.MYSTICS:
                        return NameMystics;
                    case Faction.UBERMEN:
                        return NameUbermen;
                    case Faction.PRIMAL:
                        return NamePrimal;
                    case Faction.DOMINION:
                        return NameDominion;
                    case Faction.OSIRIS:
                        return NameOsiris;
                    case Faction.DRAGON:
                        return NameDragon;
                    case Faction.NETHER:
                        return NameNether;
                    default: break;
                }
            }

            throw new System.NotSupportedException("Unknown faction");
        }
    }
}
