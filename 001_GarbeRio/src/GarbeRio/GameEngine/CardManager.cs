/*
 * Loads the game's card data from one XML file into static lookup tables, then serves reference
 * cards, fresh copies, filtered card lists, elite and normal class mappings and fixed deck lists
 * from those tables. Initialize clears every table and calls ReadCardsFromXML, which scans the
 * file three times. The first pass builds cards, creatures, spells, heroes, abilities, effects and
 * maps. The second pass links abilities to effects and node effects to creature-effect stats, and
 * attaches node effects and passive abilities; the third copies each normal card element's shared
 * fields onto its creature, spell or hero. The results are merged into cardTable, an elite clone
 * is added for every normal card, and several lookup and copy methods throw until Initialize has
 * completed once.
 */
using System;
using System.Collections.Generic;
using GarbeRio.GameEngine;

namespace GarbeRio.GameEngine
{
	/// <summary>
	/// This class imports cards, heroes and abilities from an .xml file.
	/// Static class for reading the card XML file to Card classes
	/// </summary>
	public class CardManager
	{
		/// <summary>
		/// Holds every creature, spell and hero keyed by card class, plus the elite clones added by
		/// CreateEliteVersions; reference lookups, copies and the rarity and predicate filters all
		/// read this table. Like every property below, the getter hands out the live dictionary.
		/// Initialize clears and refills these dictionaries in place rather than replacing them, so
		/// a reference taken before a reload sees the new contents afterwards, and anything a
		/// caller adds or removes changes what the lookups return.
		/// </summary>
		public static Dictionary<Int32, Card> CardTable
		{
			get
			{
				return cardTable;
			}
		}

		/// <summary>
		/// Holder cards built from card elements, keyed by idCard, carrying the fields every card
		/// kind shares. The third pass removes elite entries, so after loading only normal card
		/// classes remain here.
		/// </summary>
		public static Dictionary<Int32, Card> Cards
		{
			get 
			{ 
				return cards; 
			}
		}

		/// <summary>
		/// Keyed by the creature element's Card_idCard value, not by idCreature. Only normal
		/// versions are stored, because elite clones live in CardTable alone.
		/// </summary>
		public static Dictionary<Int32, Creature> Creatures
		{
			get 
			{ 
				return creatures; 
			}
		}

		/// <summary>
		/// Keyed by the hero element's Card_idCard value; HeroID keeps the separate idHero number.
		/// </summary>
		public static Dictionary<Int32, Hero> Heroes 
		{
			get 
			{ 
				return heros; 
			}
		}
        /// <summary>
        /// Keyed by idAbility. When an ability element names a hardcoded ability, the stored object
        /// is the HardcodedAbilities instance with the parsed fields copied onto it, not the
        /// Ability built while parsing.
        /// </summary>
        public static Dictionary<Int32, Ability> Abilities
        {
            get
            {
                return abilities;
            }
        }
        /// <summary>
        /// Keyed by idCreatureEffect; node effects that name a creature effect end up holding the
        /// CreatureStats object inside these entries.
        /// </summary>
        public static Dictionary<Int32, CreatureEffect> CreatureEffects 
		{
			get 
			{ 
				return creatureEffects;
			}
		}
        /// <summary>
        /// Keyed by idNodeEffect; creatures receive entries from this table through
        /// creature_has_nodeeffect rows.
        /// </summary>
        public static Dictionary<Int32, NodeEffect> NodeEffects
        {
            get
            {
                return nodeEffects;
            }
        }
        /// <summary>
        /// Keyed by idPlayerEffect; abilities point at these entries once the second pass has
        /// linked them.
        /// </summary>
        public static Dictionary<Int32, PlayerEffect> PlayerEffects
        {
            get
            {
                return playerEffects;
            }
        }

        /// <summary>
        /// Map definition strings keyed by idMap, handed unchanged to NodeGrid.SetLayouts when the
        /// cards are gathered.
        /// </summary>
        public static Dictionary<Int32, String> Maps
        {
            get
            {
                return maps;
            }
        }

        /// <summary>
        /// Keyed by the spell element's Card_idCard value; SpellID keeps the separate idSpell
        /// number.
        /// </summary>
        public static Dictionary<Int32, Spell> Spells 
		{
			get 
			{ 
				return spells;
			}
		}

        /// <summary>
        /// Key: elite card class, Value: corresponding normal card class
        /// </summary>
        public static Dictionary<Int32, Int32> EliteToNormal
        {
            get
            {
                return eliteToNormal;
            }
        }

        /// <summary>
        /// Key: normal card class, Value: corresponding elite card class
        /// </summary>
        public static Dictionary<Int32, Int32> NormalToElite
        {
            get
            {
                return normalToElite;
            }
        }

        /// <summary>
        /// Set only at the end of Initialize and never cleared in this class; the guarded methods
        /// test only this flag, not whether the tables hold anything.
        /// </summary>
        static bool initialized = false;

        static Dictionary<Int32, Card> cardTable = new Dictionary<Int32, Card>(); 
        static Dictionary<Int32, Card> cards = new Dictionary<Int32, Card>();
		static Dictionary<Int32, Creature> creatures = new Dictionary<Int32, Creature>();
        static Dictionary<Int32, Hero> heros = new Dictionary<Int32, Hero>();
		static Dictionary<Int32, Spell> spells = new Dictionary<Int32, Spell>();
        static Dictionary<Int32, Ability> abilities = new Dictionary<Int32, Ability>();

        static Dictionary<Int32, CreatureEffect> creatureEffects = new Dictionary<Int32, CreatureEffect>();
        static Dictionary<Int32, PlayerEffect> playerEffects = new Dictionary<Int32, PlayerEffect>();
        static Dictionary<Int32, NodeEffect> nodeEffects = new Dictionary<Int32, NodeEffect>();

        static Dictionary<Int32, String> maps = new Dictionary<Int32, String>();
        
        /// <summary>
        /// Both maps are filled together in ReadCard from EliteVersionOf_idCard, so each is the
        /// inverse of the other; IsElite and the two version methods read them.
        /// </summary>
        static Dictionary<Int32, Int32> eliteToNormal = new Dictionary<Int32, Int32>();
        static Dictionary<Int32, Int32> normalToElite = new Dictionary<Int32, Int32>();
        
        /// <summary>
        /// Private and empty, so the class is used only through its static members.
        /// </summary>
        private CardManager()
        {
        }

		/// <summary>
		/// Clearing first matters because every reader stores with Dictionary.Add, which throws
		/// ArgumentException on a key already present; without it a second Initialize would fail on
		/// the first repeated id. Clearing, rather than assigning new dictionaries, keeps the
		/// instances handed out by the properties valid.
		/// </summary>
		public static void Initialize(String xmlFile)
		{
			// First clear the old data

			cards.Clear();
			creatures.Clear();
			heros.Clear();
			spells.Clear();
            abilities.Clear();
            creatureEffects.Clear();
            nodeEffects.Clear();
            playerEffects.Clear();
            maps.Clear();
            cardTable.Clear();
            eliteToNormal.Clear();
            normalToElite.Clear();

            // Read new data

			ReadCardsFromXML(xmlFile);
            
            // Reached only when reading finished without an exception, so a throwing load does not
            // set the flag on a first call.
            initialized = true;
		}

		/// <summary>
		/// The call order is required. The second ReadClasses pass looks objects up by id in tables
		/// the first pass fills, so it can follow references to elements later in the file.
		/// CombineCardSubclasses comes after it so the holder cards already carry their passive
		/// abilities when handed to CopyAbilitiesFrom. GatherResultsToCardTable needs the combined
		/// creatures, spells and heroes, and CreateEliteVersions clones entries already in
		/// cardTable.
		/// </summary>
		public static void ReadCardsFromXML(String xmlFile)
		{
            // The first pass only creates objects; the second, with firstPhase false, only links
            // ids to objects the first pass created.
            ReadClasses(xmlFile, true);
            ReadClasses(xmlFile, false);
            // A separate full scan, so every card_has_passiveability row in the second pass has
            // run before any card is combined, wherever those rows sit in the file.
            CombineCardSubclasses(xmlFile);
            GatherResultsToCardTable();
            // Runs last because it clones finished entries of cardTable; anything changed on a
            // normal card after this point is not reflected in its elite clone.
            CreateEliteVersions();
		}

        /// <summary>
        /// Opens a fresh reader on the file and dispatches on opening tag names. The non-empty
        /// handlers consume their element's child tags through Read with the element name. An
        /// element with an empty handler, or none for the current phase, is not consumed, so this
        /// loop goes on over its child tags, and only a child whose name matched one in this list
        /// would trigger anything.
        /// </summary>
        public static void ReadClasses(String xmlFile, Boolean firstPhase)
        {
            TinyXmlReader reader = new TinyXmlReader(xmlFile);

            while (reader.Read())
            {
                // Closing tags and text are skipped; dispatch happens only on opening tags.
                if (reader.isOpeningTag)
                {
                    if (reader.tagName.Equals("card"))
                    {
                        // card elements are parsed only in the first pass here; their second look
                        // happens in CombineCardSubclasses.
                        if (firstPhase)
                        {
                            ReadCard(reader);
                        }
                    }
                    else if (reader.tagName.Equals("creature"))
                    {
                        if (firstPhase)
                        {
                            ReadCreature(reader);
                        }
                        else
                        {
                            ReadCreatureConnections(reader);
                        }
                    }
                    else if (reader.tagName.Equals("spell"))
                    {
                        if (firstPhase)
                        {
                            ReadSpell(reader);
                        }
                        else
                        {
                            ReadSpellConnections(reader);
                        }
                    }
                    else if (reader.tagName.Equals("hero"))
                    {
                        if (firstPhase)
                        {
                            ReadHero(reader);
                        }
                        else
                        {
                            ReadHeroConnections(reader);
                        }
                    }
                    else if (reader.tagName.Equals("ability"))
                    {
                        if (firstPhase)
                        {
                            ReadAbility(reader);
                        }
                        else
                        {
                            ReadAbilityConnections(reader);
                        }
                    }
                    else if (reader.tagName.Equals("creatureeffect"))
                    {
                        if (firstPhase)
                        {
                            ReadCreatureEffect(reader);
                        }
                        else
                        {
                            ReadCreatureEffectConnections(reader);
                        }
                    }
                    else if (reader.tagName.Equals("nodeeffect"))
                    {
                        if (firstPhase)
                        {
                            ReadNodeEffect(reader);
                        }
                        else
                        {
                            ReadNodeEffectConnections(reader);
                        }
                    }
                    else if (reader.tagName.Equals("playereffect"))
                    {
                        if (firstPhase)
                        {
                            ReadPlayerEffect(reader);
                        }
                        else
                        {
                            ReadPlayerEffectConnections(reader);
                        }
                    }
                    else if (reader.tagName.Equals("creature_has_nodeeffect"))
                    {
                        // Linking rows refer to creatures and node effects by id, so they wait for
                        // the second pass, when every creature and node effect in the file exists.
                        if (!firstPhase)
                        {
                            ReadCreatureHasNodeEffectConnections(reader);
                        }
                    }
                    else if (reader.tagName.Equals("card_has_passiveability"))
                    {
                        // Attaches to the holder in cards, which the third pass then hands to
                        // CopyAbilitiesFrom, so this must run before CombineCardSubclasses.
                        if (!firstPhase) ReadCardHasPassiveAbility(reader);
                    }
                    else if (reader.tagName.Equals("maps"))
                    {
                        // Each maps element yields one entry in the maps table.
                        if (firstPhase) ReadMaps(reader);
                    }
                }
            }
        }

        /// <summary>
        /// Reads only card elements, each through ReadCardConnections, which needs abilities,
        /// creatures, spells and heroes from the first pass and the passive abilities attached in
        /// the second.
        /// </summary>
        public static void CombineCardSubclasses(String xmlFile)
        {
            TinyXmlReader reader = new TinyXmlReader(xmlFile);

            while (reader.Read())
            {
                // Every other tag, including the children of non-card elements, is ignored in this
                // pass.
                if (reader.isOpeningTag && reader.tagName.Equals("card"))
                {
                    ReadCardConnections(reader);
                }
            }
        }

        /// <summary>
        /// Keys are collected first because adding to cardTable while enumerating its Keys would
        /// make the enumerator throw InvalidOperationException. For each normal class the elite
        /// class comes from normalToElite, so a normal card with no EliteVersionOf_idCard mapping
        /// throws KeyNotFoundException here. Add throws ArgumentException if cardTable already
        /// holds that elite class.
        /// </summary>
        public static void CreateEliteVersions()
        {
            List<Int32> keys = new List<Int32>(cardTable.Count);

            foreach (Int32 key in cardTable.Keys)
            {
                // Elite classes are skipped because they are the targets of cloning, not sources.
                if (!IsElite(key))
                {
                    keys.Add(key);
                }
            }

            // Sorting makes clones be added in ascending order of normal class, independent of the
            // dictionary's enumeration order.
            keys.Sort();

            foreach (Int32 key in keys)
            {
                // Example: a normal card with LoyaltyCost 3 yields an elite clone with LoyaltyCost
                // 2; a cost of 0 becomes -1, since nothing clamps it.
                Card eliteCard = cardTable[key].Clone() as Card;
                eliteCard.LoyaltyCost = eliteCard.LoyaltyCost - 1;
                eliteCard.IsElite = true;
                eliteCard.CardClass = EliteVersionOf(key);
                // OriginalCardClass is set to the elite class as well, so the clone does not carry
                // its normal class; NormalVersionOf provides that mapping instead.
                eliteCard.OriginalCardClass = eliteCard.CardClass;
                cardTable.Add(EliteVersionOf(key), eliteCard);
            }
        }

        /// <summary>
        /// A card class present in more than one of creatures, spells and heroes makes Add throw
        /// ArgumentException, so each class must belong to exactly one kind. The holder cards in
        /// cards are never added here; only the combined subclasses reach cardTable.
        /// </summary>
        static void GatherResultsToCardTable()
        {
            foreach (KeyValuePair<Int32, Creature> data in creatures)
            {
                cardTable.Add(data.Key, data.Value);
            }
            foreach (KeyValuePair<Int32, Spell> data in spells)
            {
                cardTable.Add(data.Key, data.Value);
            }
            foreach (KeyValuePair<Int32, Hero> data in heros)
            {
                cardTable.Add(data.Key, data.Value);
            }

            // Map definitions are passed on here because the first pass has read every maps
            // element by now.
            NodeGrid.SetLayouts(maps);
        }

		/// <summary>
		/// Returns the stored reference instance itself, not a copy, so changing it alters what
		/// later lookups return and what GetCopyOfCard clones start from. An unknown class throws
		/// KeyNotFoundException.
		/// </summary>
		public static Card GetReferenceCard(Int32 cardClass)
		{
            if (!initialized) throw new Exception("CardManager not initialized.");

            return cardTable[cardClass];
		}

        /// <summary>
        /// Builds a new list whose elements are the stored Creature objects themselves. It reads
        /// creatures rather than cardTable, so elite clones are never included.
        /// </summary>
        public static List<Creature> GetCreatureCards()
        {
            if (!initialized) throw new Exception("CardManager not initialized.");

            // Indexing creatures by c.Key returns the same object as c.Value.
            List<Creature> retVal = new List<Creature>();

            foreach (KeyValuePair<int, Creature> c in creatures)
            {
                retVal.Add(creatures[c.Key]);
            }

            return retVal;
        }

        /// <summary>
        /// Same pattern as GetCreatureCards over spells: a new list of the stored Spell objects,
        /// normal classes only.
        /// </summary>
        public static List<Spell> GetSpellCards()
        {
            if (!initialized)
                throw new Exception("CardManager not initialized.");

            List<Spell> retVal = new List<Spell>();

            foreach (KeyValuePair<Int32, Spell> c in spells)
            {
                retVal.Add(spells[c.Key]);
            }

            return retVal;
        }

        /// <summary>
        /// A new list of the stored Ability objects, including the hardcoded instances that
        /// replaced parsed ones.
        /// </summary>
        public static List<Ability> GetAbilities()
        {
            if (!initialized)
                throw new Exception("CardManager not initialized.");

            List<Ability> retVal = new List<Ability>();

            foreach (KeyValuePair<Int32, Ability> c in abilities)
            {
                retVal.Add(abilities[c.Key]);
            }

            return retVal;
        }

        /// <summary>
        /// Unlike the other lookups this returns null for an unknown id instead of throwing, so
        /// callers must check the result.
        /// </summary>
        public static Ability GetReferenceAbility(Int32 abilityID)
        {
            if (!initialized)
                throw new Exception("CardManager not initialized.");
            if (abilities.ContainsKey(abilityID))
                return abilities[abilityID];
            else return null;
        }

        /// <summary>
        /// An unknown id throws KeyNotFoundException; the result is the stored NodeEffect shared
        /// with every ability and creature that links to it.
        /// </summary>
        public static NodeEffect GetReferenceNodeEffect(Int32 nodeEffectID)
        {
            if (!initialized)
                throw new Exception("CardManager not initialized.");

            return NodeEffects[nodeEffectID];
        }

        /// <summary>
        /// Same guard and same KeyNotFoundException for an unknown class as GetReferenceCard; elite
        /// classes work too because their clones are in cardTable.
        /// </summary>
        public static Card GetCopyOfCard(Int32 cardClass)
        {
            if (!initialized)
                throw new Exception("CardManager not initialized.");

            Card referenceCard = cardTable[cardClass];
            // The result is whatever Card.Clone returns for the reference; this method adds
            // nothing to the copy.
            return referenceCard.Clone() as Card;
        }

        /// <summary>
        /// This overload and the ones below skip the initialization check themselves but reach it
        /// through the single-argument overload.
        /// </summary>
        public static Card GetCopyOfCard(Game game, Int32 cardClass)
        {
            Card newCard = GetCopyOfCard(cardClass);
            newCard.Game = game;
            return newCard;
        }

        /// <summary>
        /// Delegates with AI_copy false.
        /// </summary>
        public static Card GetCopyOfCard(Game game, Int32 cardClass, Int32 cardID, Player.PLAYER_ID playerID)
        {
            return GetCopyOfCard(game, cardClass, cardID, playerID, false);
        }

        /// <summary>
        /// Adds to the game overload: NewOwner is called with the player, that player is also
        /// recorded as OriginalOwner, and the cardID given by the caller is stored as is, while
        /// cardClass only chooses the template.
        /// </summary>
        public static Card GetCopyOfCard(Game game, Int32 cardClass, Int32 cardID, Player.PLAYER_ID playerID, bool AI_copy)
        {
            Card newCard = GetCopyOfCard(game, cardClass);
            newCard.NewOwner(playerID);
            newCard.OriginalOwner = playerID;
            newCard.CardID = cardID;
            newCard.AI_COPY = AI_copy;
            return newCard;
        }

        /// <summary>
        /// No faction filter and no ignore list.
        /// </summary>
        public static List<Card> GetCardsByRarity(Int32 rarity, Boolean includeElite)
        {
            return GetCardsByRarity(rarity, null, null, includeElite);
        }

        /// <summary>
        /// No faction filter; cards whose CardClass is in ignoreCards are left out.
        /// </summary>
        public static List<Card> GetCardsByRarity(Int32 rarity, List<Int32> ignoreCards, Boolean includeElite)
        {
            return GetCardsByRarity(rarity, null, ignoreCards, includeElite);
        }

        /// <summary>
        /// Only cards whose Faction is in ofFactions; no ignore list.
        /// </summary>
        public static List<Card> GetCardsByRarity(Int32 rarity, List<GameConstants.Faction> ofFactions, Boolean includeElite)
        {
            return GetCardsByRarity(rarity, ofFactions, null, includeElite);
        }

        /// <summary>
        /// A negative rarity matches every rarity. A null ofFactions matches every faction, while
        /// an empty list matches none, because Contains is then always false. Elite clones are kept
        /// only when includeElite is true. Example: rarity 2, ofFactions null, ignoreCards {11} and
        /// includeElite false return every normal card of rarity 2 except class 11. Unlike the
        /// single lookups this method has no initialization guard, so it returns an empty list
        /// before Initialize; the result follows cardTable's enumeration order and holds the shared
        /// reference cards.
        /// </summary>
        public static List<Card> GetCardsByRarity(Int32 rarity, List<GameConstants.Faction> ofFactions, List<Int32> ignoreCards, Boolean includeElite)
        {
            List<Card> retVal = new List<Card>(32);
            foreach (Int32 cardId in cardTable.Keys)
            {
                Card tempCard = cardTable[cardId];
                Boolean correctRarity = (rarity < 0 || tempCard.Rarity == rarity);
                Boolean correctFaction = ofFactions != null && ofFactions.Contains(tempCard.Faction);
                Boolean factionIrrelevant = ofFactions == null;
                // An elite clone's CardClass is its elite class, so this is true exactly for the
                // entries CreateEliteVersions added.
                Boolean isElite = IsElite(tempCard.CardClass);
                if (correctRarity && (correctFaction || factionIrrelevant) && (includeElite || !isElite))
                {
                    Boolean ignore = false;
                    // Jos ollaan sellaisessa tilantessa että halutaan ignoroida jotain kaavoja, ignoreCards
                    // ei ole null.
                    if (ignoreCards != null)
                    {
                        // ignoreCards is compared with CardClass of the reference cards in cardTable,
                        // not with their CardID.
                        ignore = ignoreCards.Exists(delegate(Int32 cardID)
                        {
                            // Exists stops at the first matching class, so duplicates in
                            // ignoreCards change nothing.
                            return cardID == tempCard.CardClass;
                        });
                    }
                    if (!ignore)
                    {
                        retVal.Add(tempCard);
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Runs pred over every entry of cardTable, elite clones included, and has no
        /// initialization guard, so it returns an empty list before Initialize. The list holds the
        /// shared reference cards, not copies.
        /// </summary>
        public static List<Card> GetCardsMatching(Predicate<Card> pred)
        {
            List<Card> retVal = new List<Card>();
            foreach (Card card in cardTable.Values)
            {
                if (pred(card))
                {
                    retVal.Add(card);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Only classes named as elites by some card's EliteVersionOf_idCard count; any other
        /// class, including one that does not exist, reports false.
        /// </summary>
        public static Boolean IsElite(Int32 cardClass)
        {
            return eliteToNormal.ContainsKey(cardClass);
        }

        /// <summary>
        /// Elite classes map to themselves; a normal class must have an entry in normalToElite or
        /// KeyNotFoundException is thrown. Example: with eliteToNormal holding 70 mapped to 11,
        /// both EliteVersionOf(11) and EliteVersionOf(70) return 70.
        /// </summary>
        public static Int32 EliteVersionOf(Int32 cardClass)
        {
            return IsElite(cardClass) ? cardClass : normalToElite[cardClass];
        }

        /// <summary>
        /// Mirror of EliteVersionOf, except that a normal or unknown class comes back unchanged
        /// without any lookup, so it never throws for those.
        /// </summary>
        public static Int32 NormalVersionOf(Int32 cardClass)
        {
            return !IsElite(cardClass) ? cardClass : eliteToNormal[cardClass];
        }

        #region predefined decks

        /// <summary>
        /// A new list of the stored Hero objects, normal versions only; no initialization guard, so
        /// it is empty before Initialize.
        /// </summary>
        public static List<Hero> GetAllHeroes()
        {
            return new List<Hero>(heros.Values);
        }

        /// <summary>
        /// Gets a predefined deck by id
        /// </summary>
        /// <param name="deckId"></param>
        /// <param name="heroId"></param>
        /// <returns></returns>
        public static List<Deck.CardInfo> GetDeck(Int32 deckId, out Int32 heroId)
        {
            // Each branch sets heroId and fills the list from an id and count array through
            // AddCards; an unmatched deckId throws NotImplementedException. Repeated ids become
            // separate CardInfo entries, so deck 1's counts add up to 25 entries in the returned
            // list.
            List<Deck.CardInfo> retVal = new List<Deck.CardInfo>();

            if (deckId == 1)
            {
                heroId = 62;
                AddCards(retVal, new Int32[]{  11,2, 15,2, 16,2, 32,2, 33,1, 34,3, 35,1, 36,2, 37,1, 46,1, 48,1, 51,2, 55,1, 58,2, 59,1, 63,1 });
            }
            else if (deckId == 2)
            {
                heroId = 13;
                AddCards(retVal, new Int32[]{ 7,2, 9,1, 11,2, 12,2, 15,2, 16,2, 31,2, 32,1, 34,2, 36,1, 46,2, 51,1, 55,1, 58,1, 59,1, 63,1 });
            }
            else if (deckId == 3)
            {
                heroId = 50;
                AddCards(retVal, new Int32[]{ 19,3, 20,1, 22,1, 25,2, 26,1, 27,1, 38,1, 39,2, 40,2, 42,3, 43,1, 45,1, 49,2, 53,2, 57,1, 60,1, 61,1 });
            }
            else if (deckId == 4)
            {
                heroId = 47;
                AddCards(retVal, new Int32[]{ 19,2, 22,2, 25,1, 26,1, 27,1, 38,1, 39,3, 40,1, 41,2, 42,1, 43,1, 44,2, 45,1, 49,1, 52,2, 53,1, 57,1, 60,1, 61,2 });
            }
            else if (deckId == 99996)
            {
                heroId = 151;
                // Four ids with five copies each, giving 20 entries.
                AddCards(retVal, new Int32[] { 54, 5, 138, 5, 107, 5, 147, 5 });
            }
            else if (deckId == 99997)
            {
                heroId = 142;
                AddCards(retVal, new Int32[] { 107, 5, 106, 5, 147, 5, 46, 5 });
            }
            else if (deckId == 99998)
            {
                heroId = 102;
                // Seven ids whose counts add up to 12 entries.
                AddCards(retVal, new Int32[] { 4, 1, 74, 1, 90, 1, 91, 1, 24, 2, 16, 3, 66, 3  });
            }
            else if (deckId == 99999)
            {
                heroId = 101;
                // Seven ids whose counts add up to 15 entries.
                AddCards(retVal, new Int32[] { 12,2, 6,2, 100,1, 64,2, 11,2, 16,3, 66,3  });
            }
            else
                throw new NotImplementedException("Decks 1-4 are in use, tried to get "+deckId);

            return retVal;
        }

        /// <summary>
        /// Adds cards to the given list
        /// </summary>
        /// <param name="cards">list where cards are added</param>
        /// <param name="list">card info of cards to add to the list: first the cardid and then the number of them</param>
        static void AddCards(List<Deck.CardInfo> cards, params Int32[] list)
        {
            // Reads the array in pairs: an even index sets the id and the following odd index adds
            // that many CardInfo entries for it. Example: {11,2,15,1} adds 11, 11 and 15 in that
            // order. A count of zero or less adds nothing, and a trailing id with no count after
            // it is read but never added.
            Int32 cardId = 0;
            Int32 number = 0;

            for (Int32 i = 0; i < list.Length; i++)
            {
                if (i % 2 == 0)
                {
                    // even index, cardid
                    cardId = list[i];
                }
                else
                {
                    number = list[i];
                    // Each CardInfo gets only the id; nothing here checks that the id exists in
                    // the card tables.
                    for (Int32 n = 0; n < number; n++)
                    {
                        cards.Add(new Deck.CardInfo(cardId));
                    }
                }
            }
        }

        public static List<Deck.CardInfo> GetSingleplayerAIDeck(Int32 deckId, Int32 starRating)
        {
            // Passes deckId and starRating through to SinglePlayerDecks unchanged.
            return SinglePlayerDecks.GetSingleplayerAIDeck(deckId, starRating);
        }
        #endregion

        #region xml reading methods

        /// <summary>
        /// Reads a creature from XML and puts it on the creature list.
        /// </summary>
        /// <param name="reader"></param>
        public static void ReadCreature(TinyXmlReader reader)
        {
            // Attributes
            List<NodeEffect> onCardEffects = new List<NodeEffect>();
            // Defaults is called before parsing so any stat tag absent from the creature element
            // keeps the value Defaults gave it. The onCardEffects list starts empty; node effects
            // arrive in the second pass through AddOrigNodeEffect.
            CreatureStats stats = new CreatureStats();
            stats.Defaults();

            // cardClass stays -1 if the element has no Card_idCard, and the creature is then
            // stored under -1, so a second such element makes Add throw.
            Int32 cardClass = -1;
            String specialFeatureDescription = null;
            Int32 specialFeatureDescriptionKey = 0;
            Int32 creatureID = -1;

            Creature.DEPLOYMENT_STYLE deploymentStyle = Creature.DEPLOYMENT_STYLE.NORMAL;

            // Read what will follow
            while (reader.Read("creature"))
            {
                // Numeric content goes through Int32.Parse, which throws FormatException for text
                // that is not an integer. Flag tags are integers, and Convert.ToBoolean turns any
                // non-zero value into true.
                if (reader.isOpeningTag)
                {
                    if (reader.tagName.Equals("idCreature"))
                    {
                        creatureID = Int32.Parse(reader.content);
                    }

                    if (reader.tagName.Equals("Card_idCard"))
                    {
                        cardClass = Int32.Parse(reader.content);
                    }

                    // At most one stat tag matches per opening tag, so the else-if chain stops at
                    // the first match. Casting an integer to an enum, as for DeploymentStyle,
                    // accepts values that have no named member.
                    if (reader.tagName.Equals("MovementPoints")) stats.movementPoints = Int32.Parse(reader.content);
                    else if (reader.tagName.Equals("Strength")) stats.strength = Int32.Parse(reader.content);
                    else if (reader.tagName.Equals("Stamina")) stats.stamina = Int32.Parse(reader.content);
                    else if (reader.tagName.Equals("Toughness")) stats.toughness = Int32.Parse(reader.content);
                    else if (reader.tagName.Equals("AttackBonus")) stats.attackBonus = Int32.Parse(reader.content);
                    else if (reader.tagName.Equals("DefenseBonus")) stats.defenseBonus = Int32.Parse(reader.content);
                    else if (reader.tagName.Equals("CanConquer")) stats.canConquer = Convert.ToBoolean(Int32.Parse(reader.content));
                    else if (reader.tagName.Equals("DeploymentStyle")) deploymentStyle = (Creature.DEPLOYMENT_STYLE)Int32.Parse(reader.content);
                    else if (reader.tagName.Equals("AlwaysDestroys")) stats.alwaysDestroys = Convert.ToBoolean(Int32.Parse(reader.content));
                    else if (reader.tagName.Equals("QuickStrikeWhenAttacking")) stats.actsFirstWhenAttacking = Convert.ToBoolean(Int32.Parse(reader.content));
                    else if (reader.tagName.Equals("SlowStrikeWhenAttacking")) stats.actsLastWhenAttacking = Convert.ToBoolean(Int32.Parse(reader.content));
                    else if (reader.tagName.Equals("QuickStrikeWhenDefending")) stats.actsFirstWhenDefending = Convert.ToBoolean(Int32.Parse(reader.content));
                    else if (reader.tagName.Equals("SlowStrikeWhenDefending")) stats.actsLastWhenDefending = Convert.ToBoolean(Int32.Parse(reader.content));

                    else if (reader.tagName.Equals("CanMoveWhileDamaged")) stats.canMoveWhileDamaged = Convert.ToBoolean(Int32.Parse(reader.content));
                    else if (reader.tagName.Equals("CanBeTargeted")) stats.canBeTargeted = Convert.ToBoolean(Int32.Parse(reader.content));
                    else if (reader.tagName.Equals("CanReceiveEffects")) stats.canReceiveEffects = Convert.ToBoolean(Int32.Parse(reader.content));
                    else if (reader.tagName.Equals("CanBeTargetedBySpells")) stats.canBeTargetedBySpells = Convert.ToBoolean(Int32.Parse(reader.content));
                    else if (reader.tagName.Equals("CanAttack")) stats.canAttack = Convert.ToBoolean(Int32.Parse(reader.content));

                    else if (reader.tagName.Equals("SpecialFeatureDescription")) specialFeatureDescription = reader.content;
                    else if (reader.tagName.Equals("SpecialFeatureDescriptionKey")) specialFeatureDescriptionKey = Int32.Parse(reader.content);

                }
            }

            // New card
            Creature newCard = new Creature(stats, onCardEffects);
            // The creature is keyed by its card class; CreatureID keeps the separate idCreature
            // value.
            newCard.CreatureID = creatureID;
            newCard.CardClass = cardClass;
            newCard.OriginalCardClass = cardClass;
            newCard.SpecialFeatureDescription = specialFeatureDescription;
            newCard.SpecialFeatureDescriptionKey = specialFeatureDescriptionKey;
            // Once these are set, stats is linked back to the creature and the creature is added
            // under its card class; Add throws if that class was already read.
            newCard.deployment = deploymentStyle;

            // Connect the creature stats to the creautre
            stats.SetCreature(newCard);
            // Add the new card to the list so that we could read it later
            creatures.Add(cardClass, newCard);
        }

        /// <summary>
        /// Reads a complete spell from the XML and places it in a card list.
        /// </summary>
        /// <param name="reader"></param>
        public static void ReadSpell(TinyXmlReader reader)
        {
            // Only the two ids are read here; name, costs, faction and the other shared fields
            // arrive in the third pass from the card element with the same class.
            Spell newSpell = new Spell();

            Int32 cardClass = -1;

            while (reader.Read("spell"))
            {
                if (reader.isOpeningTag)
                {
                    if (reader.tagName.Equals("Card_idCard"))
                    {
                        cardClass = Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("idSpell"))
                    {
                        newSpell.SpellID = Int32.Parse(reader.content);
                    }
                }
            }

            // Keyed by Card_idCard, falling back to -1 when the tag is missing.
            newSpell.CardClass = cardClass;
            newSpell.OriginalCardClass = cardClass;

            // Add the new card to the list so that we could read t later
            spells.Add(cardClass, newSpell);
        }

        /// <summary>
        /// Reads a complete card from the XML and places it in a card list.
        /// </summary>
        /// <param name="reader"></param>
        public static void ReadCard(TinyXmlReader reader)
        {
            // A Spell serves as the holder for the fields every card kind shares. It never reaches
            // cardTable itself: ReadCardConnections copies its values onto the creature, spell or
            // hero with the same class.
            Card newCard = new Spell();

            Int32 cardClass = -1;

            while (reader.Read("card"))
            {
                if (reader.isOpeningTag)
                {
                    if (reader.tagName.Equals("idCard"))
                    {
                        cardClass = Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("Faction_idFaction"))
                    {
                        newCard.Faction = (GameConstants.Faction)Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("Description"))
                    {
                        // TinyXmlReader does not expand entities, so &quot; has to be replaced by
                        // hand, as in ReadAbility.
                        newCard.Description = reader.content.Replace("&quot;", "\"");
                    }
                    if (reader.tagName.Equals("DescriptionKey"))
                    {
                        newCard.DescriptionKey = Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("Name"))
                    {
                        newCard.Name = reader.content;
                    }
                    if (reader.tagName.Equals("NameKey"))
                    {
                        newCard.NameKey = Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("ResourceCost"))
                    {
                        newCard.ResourceCost = Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("LoyaltyCost"))
                    {
                        newCard.LoyaltyCost = Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("Rarity"))
                    {
                        newCard.Rarity = Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("isPartOfPromoted"))
                    {
                        newCard.IsPartOfPromoted = Convert.ToBoolean(Int32.Parse(reader.content));
                    }
                    if (reader.tagName.Equals("AI_AbilityEstimate"))
                    {
                        newCard.AI_AbilityEstimate = Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("EliteVersionOf_idCard"))
                    {
                        // cardClass must already be known, so idCard has to come before
                        // EliteVersionOf_idCard inside the element, or the pair is recorded for
                        // -1. A repeated elite or normal class makes Add throw ArgumentException,
                        // so each class can take part in only one pairing.
                        Int32 normalCardClass = Int32.Parse(reader.content);
                        eliteToNormal.Add(cardClass, normalCardClass);
                        normalToElite.Add(normalCardClass, cardClass);
                    }
                }
            }

            // Add the new card to the list so that we could read it later
            cards.Add(cardClass, newCard);
        }

        /// <summary>
        /// Reads a complete hero from the XML and places it in a card list.
        /// </summary>
        /// <param name="reader"></param>
        public static void ReadHero(TinyXmlReader reader)
        {
            // The hero's Description tag fills HeroAbilityDescription, separate from the card
            // Description that the third pass copies from the card element.
            Hero newHero = new Hero();

            Int32 cardClass = -1;
            String description = null;
            Int32 descriptionKey = 0;

            while (reader.Read("hero"))
            {
                if (reader.isOpeningTag)
                {

                    if (reader.tagName.Equals("idHero"))
                    {
                        newHero.HeroID = Int32.Parse(reader.content);
                    }

                    if (reader.tagName.Equals("Card_idCard"))
                    {
                        cardClass = Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("Description"))
                    {
                        description = reader.content;
                    }
                    if (reader.tagName.Equals("DescriptionKey"))
                    {
                        descriptionKey = Int32.Parse(reader.content);
                    }
                }
            }
            // Keyed by Card_idCard; HeroID keeps the idHero value read above.
            newHero.CardClass = cardClass;
            newHero.OriginalCardClass = cardClass;
            newHero.HeroAbilityDescription = description;
            newHero.HeroAbilityDescriptionKey = descriptionKey;

            // Add the new card to the list so that we could read it later
            heros.Add(cardClass, newHero);
        }

        /// <summary>
        /// Reads a complete ability from the XML and places it in an ability list.
        /// </summary>
        /// <param name="reader"></param>
        public static void ReadAbility(TinyXmlReader reader)
        {
            // Parsed values are collected on a plain Ability first, because whether the stored
            // object is this one or a hardcoded instance is only known once the whole element has
            // been read.
            Ability newAbility = new Ability(new Spell());

            Int32 abilityID = -1;
            // None means the ability is described by its data fields alone and no hardcoded
            // instance is looked up.
            HardcodedAbilities.idHardcodedAbility hardcodedAbilityId = HardcodedAbilities.idHardcodedAbility.None;

            while (reader.Read("ability"))
            {
                if (reader.isOpeningTag)
                {

                    if (reader.tagName.Equals("idAbility"))
                    {
                        abilityID = Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("idHardcodedAbility"))
                    {
                        hardcodedAbilityId = (HardcodedAbilities.idHardcodedAbility)Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("Description"))
                    {
                        // we must sanitize the &quot; entity because we are using TinyXmlReader instead of Microsoft's XmlReader and
                        // it does not support entities.
                        // other entities are not used in xml and are not necessary here
                        newAbility.description = reader.content.Replace("&quot;", "\"");
                    }
                    if (reader.tagName.Equals("DescriptionKey"))
                    {
                        newAbility.descriptionKey = Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("ResourceCost"))
                    {
                        newAbility.resourceCost = Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("DominationCost"))
                    {
                        newAbility.dominationCost = Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("Exhausts"))
                    {
                        newAbility.exhausts = Convert.ToBoolean(Int32.Parse(reader.content));
                    }
                    if (reader.tagName.Equals("Discards"))
                    {
                        newAbility.discards = Convert.ToBoolean(Int32.Parse(reader.content));
                    }
                    if (reader.tagName.Equals("OncePerTurn"))
                    {
                        newAbility.oncePerTurn = Convert.ToBoolean(Int32.Parse(reader.content));
                    }
                    if (reader.tagName.Equals("OncePerGame"))
                    {
                        newAbility.oncePerGame = Convert.ToBoolean(Int32.Parse(reader.content));
                    }
                    if (reader.tagName.Equals("RequiresSacrifice"))
                    {
                        newAbility.requiresSacrifice = Convert.ToBoolean(Int32.Parse(reader.content));
                    }
                    if (reader.tagName.Equals("TargetType_idTargetType"))
                    {
                        newAbility.targetType = (Ability.TARGET)Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("RecommendedTargetType"))
                    {
                        newAbility.recommendedTargetType = (Ability.TARGET)Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("Trigger_idTrigger"))
                    {
                        newAbility.trigger = (GameConstants.Trigger)Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("DominationGain"))
                    {
                        newAbility.dominationGain = Int32.Parse(reader.content);
                    }
                }
            }

            newAbility.abilityID = abilityID;

            // connect the hardcoded abilities to the ability.
            if (hardcodedAbilityId != HardcodedAbilities.idHardcodedAbility.None)
            {
                // Every parsed field is copied onto the hardcoded instance so its data-driven
                // values match the XML. A field added to the parsing loop must also be added to
                // this list, or abilities backed by a hardcoded instance will not get it.
                Ability hardcodedAbility = HardcodedAbilities.GetAbilityWithID(hardcodedAbilityId);

                // An id with no hardcoded counterpart stops loading with an exception naming the
                // ability.
                if (hardcodedAbility == null)
                {
                    throw new Exception("Invalid hardcoded ability id - abilityID: " + abilityID);
                }
                // hardCodedAbilityID is set only on this path, recording which hardcoded entry
                // backs the ability.
                hardcodedAbility.hardCodedAbilityID = (Int32)hardcodedAbilityId;
                hardcodedAbility.abilityID = newAbility.abilityID;
                hardcodedAbility.description = newAbility.description;
                hardcodedAbility.descriptionKey = newAbility.descriptionKey;
                hardcodedAbility.resourceCost = newAbility.resourceCost;
                hardcodedAbility.dominationCost = newAbility.dominationCost;
                hardcodedAbility.exhausts = newAbility.exhausts;
                hardcodedAbility.discards = newAbility.discards;
                hardcodedAbility.oncePerTurn = newAbility.oncePerTurn;
                hardcodedAbility.oncePerGame = newAbility.oncePerGame;
                hardcodedAbility.requiresSacrifice = newAbility.requiresSacrifice;
                hardcodedAbility.targetType = newAbility.targetType;
                hardcodedAbility.recommendedTargetType = newAbility.recommendedTargetType;
                hardcodedAbility.trigger = newAbility.trigger;
                hardcodedAbility.dominationGain = newAbility.dominationGain;

                // From here the hardcoded instance replaces the parsed one, and that instance is
                // what the abilities table stores.
                newAbility = hardcodedAbility;
            }
            // Keyed by idAbility; a missing tag stores under -1, and a repeated id throws.
            abilities.Add(abilityID, newAbility);
        }

        /// <summary>
        /// Reads a complete player effect from the XML and places it in a player effect list.
        /// </summary>
        /// <param name="reader"></param>
        public static void ReadPlayerEffect(TinyXmlReader reader)
        {
            // Counts such as drawCards go onto the PlayerEffect itself, while domination,
            // resources and the deployment flags go onto a PlayerStats that is attached as pEffect
            // after the loop.
            PlayerEffect newPlayerEffect = new PlayerEffect();
            PlayerStats effects = new PlayerStats();

            Int32 peffectClass = -1;

            while (reader.Read("playereffect"))
            {
                if (reader.isOpeningTag)
                {
                    if (reader.tagName.Equals("idPlayerEffect"))
                    {
                        peffectClass = Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("EffectType_idEffectType"))
                    {
                        newPlayerEffect.type = (PlayerEffect.TYPE)Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("DrawCards"))
                    {
                        newPlayerEffect.drawCards = Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("DrawDiscardedCards"))
                    {
                        newPlayerEffect.drawDiscardedCards = Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("DiscardCards"))
                    {
                        newPlayerEffect.discardCards = Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("RemoveDiscardedCards"))
                    {
                        newPlayerEffect.removeDiscardedCards = Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("MoveDiscardedCardsToDeck"))
                    {
                        newPlayerEffect.moveDiscardedCardsToDeck = Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("ShuffleDiscardedCardsToDeck"))
                    {
                        newPlayerEffect.shuffleDiscardedCardsToDeck = Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("DiscardCardsFromDeck"))
                    {
                        newPlayerEffect.discardFromDeck = Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("Domination"))
                    {
                        effects.domination = Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("Resources"))
                    {
                        effects.resources = Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("DeployNextToFriendlies"))
                    {
                        // this is boolean and not -1 or 1
                        Boolean deployNextToFriendlies = Convert.ToBoolean(Int32.Parse(reader.content));
                        // false becomes -1, not 0: content "1" gives 1 and "0" gives -1.
                        effects.deployAdjacentFriendlies = deployNextToFriendlies ? 1 : -1;
                    }
                    if (reader.tagName.Equals("NextAbilityFree"))
                    {
                        // this is boolean and not -1 or 1
                        Boolean freebie = Convert.ToBoolean(Int32.Parse(reader.content));
                        // Same mapping as above: non-zero content gives 1 and zero gives -1.
                        effects.nextCardFree = freebie ? 1 : -1;
                    }
                    if (reader.tagName.Equals("DeployUnitsForFree"))
                    {
                        effects.deployUnitsForFree = Int32.Parse(reader.content);
                    }
                }
            }

            // Attached only after the loop, so every tag of the element has been applied to
            // effects by then.
            newPlayerEffect.pEffect = effects;
            // Add the new card to the list so that we could read it later
            playerEffects.Add(peffectClass, newPlayerEffect);

        }

        /// <summary>
        /// Reads a complete node effect from the XML and places it in a node effect list.
        /// </summary>
        /// <param name="reader"></param>
        public static void ReadNodeEffect(TinyXmlReader reader)
        {
            // The creature effect is kept here only as an id in creatureEffectID; the
            // CreatureStats it names is linked in the second pass, because that creature effect
            // may come later in the file.
            NodeEffect newNodeEffect = new NodeEffect();
            NodeStats effects = new NodeStats();

            // A missing idNodeEffect stores the effect under -1; a repeated id makes Add throw.
            Int32 neffectClass = -1;

            while (reader.Read("nodeeffect"))
            {
                if (reader.isOpeningTag)
                {
                    if (reader.tagName.Equals("idNodeEffect"))
                    {
                        neffectClass = Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("CreatureEffect_idCreatureEffect"))
                    {
                        newNodeEffect.creatureEffectID = Int32.Parse(reader.content);

                    }
                    if (reader.tagName.Equals("EffectType_idEffectType"))
                    {
                        newNodeEffect.type = (NodeEffect.NODE_EFFECT_TYPE)Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("LimitedToFriendliesOrEnemies_idFriendliesEnemies"))
                    {
                        newNodeEffect.neLimitedTo = (NodeEffect.TARGET)Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("CreatureEffectLimitedTo_idFriendliesEnemies"))
                    {
                        newNodeEffect.ceLimitedTo = (NodeEffect.TARGET)Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("NodeEffectArea_idNodeEffectArea"))
                    {
                        newNodeEffect.area = (NodeEffect.AREA)Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("LimitedToFaction"))
                    {
                        newNodeEffect.limitedToFaction = (GameConstants.Faction)Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("DeployableForP1"))
                    {
                        effects.deployableForP1 = Convert.ToBoolean(Int32.Parse(reader.content));
                    }
                    if (reader.tagName.Equals("DeployableForP2"))
                    {
                        effects.deployableForP2 = Convert.ToBoolean(Int32.Parse(reader.content));
                    }
                    if (reader.tagName.Equals("DeployableForOwner"))
                    {
                        effects.deployableForOwner = Convert.ToBoolean(Int32.Parse(reader.content));
                    }
                    if (reader.tagName.Equals("OnlyEmpty"))
                    {
                        newNodeEffect.onlyEmptyNodes = Convert.ToBoolean(Int32.Parse(reader.content));
                    }
                    if (reader.tagName.Equals("CanTarget"))
                    {
                        effects.canTarget = Convert.ToBoolean(Int32.Parse(reader.content));
                    }
                    if (reader.tagName.Equals("ControlledBy"))
                    {
                        effects.controlledBy = (Node.NodeOwner)Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("DeployableForOwner"))
                    {
                        effects.deployableForOwner = Convert.ToBoolean(Int32.Parse(reader.content));
                    }
                    if (reader.tagName.Equals("ApplyCreatureEffectOnce"))
                    {
                        newNodeEffect.applyCreatureEffectOnce = Convert.ToBoolean(Int32.Parse(reader.content));
                    }
                    if (reader.tagName.Equals("IsPersistentCreatureEffect"))
                    {
                        newNodeEffect.isPersistentCreatureEffect = Convert.ToBoolean(Int32.Parse(reader.content));
                    }
                }
            }

            // nodeEffectID on the stored object is set later, when a creature_has_nodeeffect row
            // references this node effect.
            newNodeEffect.nodeEffect = effects;

            // Add the new card to the list so that we could read it later
            nodeEffects.Add(neffectClass, newNodeEffect);
        }

        /// <summary>
        /// Reads a complete creature effect from the XML and places it in a creature effect list.
        /// </summary>
        /// <param name="reader"></param>
        public static void ReadCreatureEffect(TinyXmlReader reader)
        {
            // Stat changes go onto a CreatureStats that becomes the effect field, while fields
            // such as minimumStrength, maximumStrength, lengthInTurns, destroysTarget and
            // removesTarget are set on the CreatureEffect itself.
            CreatureEffect newCreatureEffect = new CreatureEffect();
            // Unlike ReadCreature there is no Defaults call here, so tags absent from the element
            // leave whatever the CreatureStats constructor sets.
            CreatureStats effects = new CreatureStats();

            Int32 ceffectClass = -1;

            while (reader.Read("creatureeffect"))
            {
                if (reader.isOpeningTag)
                {
                    if (reader.tagName.Equals("idCreatureEffect"))
                    {
                        ceffectClass = Int32.Parse(reader.content);
                    }

                    if (reader.tagName.Equals("EffectType_idEffectType"))
                    {
                        newCreatureEffect.type = (CreatureEffect.TYPE)Int32.Parse(reader.content);
                    }

                    // A few tags use Convert.ToInt32 instead of Int32.Parse; for non-numeric text
                    // both throw FormatException.
                    if (reader.tagName.Equals("MovementPoints")) effects.movementPoints = Int32.Parse(reader.content);
                    else if (reader.tagName.Equals("Strength")) effects.strength = Int32.Parse(reader.content);
                    else if (reader.tagName.Equals("Stamina")) effects.stamina = Int32.Parse(reader.content);
                    else if (reader.tagName.Equals("Toughness")) effects.toughness = Int32.Parse(reader.content);
                    else if (reader.tagName.Equals("AttackBonus")) effects.attackBonus = Int32.Parse(reader.content);
                    else if (reader.tagName.Equals("DefenseBonus")) effects.defenseBonus = Int32.Parse(reader.content);
                    else if (reader.tagName.Equals("CanConquer")) effects.canConquer = Convert.ToBoolean(Int32.Parse(reader.content));
                    else if (reader.tagName.Equals("Exhausted")) effects.exhausted = Convert.ToBoolean(Int32.Parse(reader.content));
                    else if (reader.tagName.Equals("DamageTaken")) effects.damageTaken = Int32.Parse(reader.content);
                    else if (reader.tagName.Equals("DamageTakenIfNotDestroyed")) newCreatureEffect.damageTakenIfNotDestroyed = Convert.ToBoolean(Int32.Parse(reader.content));
                    else if (reader.tagName.Equals("DestroyedEndOfTurn")) effects.destroyedEndOfTurn = Convert.ToInt32(reader.content);
                    else if (reader.tagName.Equals("IsDestroyed")) newCreatureEffect.destroysTarget = Convert.ToBoolean(Int32.Parse(reader.content));
                    else if (reader.tagName.Equals("IsRemoved")) newCreatureEffect.removesTarget = Convert.ToBoolean(Int32.Parse(reader.content));
                    else if (reader.tagName.Equals("RemoveWhenDestroyed")) effects.removeWhenDestroyed = Convert.ToBoolean(Int32.Parse(reader.content));
                    else if (reader.tagName.Equals("okIfInStronghold")) newCreatureEffect.okIfInStronghold = Convert.ToBoolean(Int32.Parse(reader.content));
                    else if (reader.tagName.Equals("MinimumStrength")) newCreatureEffect.minimumStrength = Int32.Parse(reader.content);
                    else if (reader.tagName.Equals("MaximumStrength")) newCreatureEffect.maximumStrength = Int32.Parse(reader.content);
                    else if (reader.tagName.Equals("LengthInTurns")) newCreatureEffect.lengthInTurns = Int32.Parse(reader.content);
                    else if (reader.tagName.Equals("CanBeTargeted")) effects.canBeTargeted = Convert.ToBoolean(Int32.Parse(reader.content));
                    else if (reader.tagName.Equals("CanBeTargetedBySpells")) effects.canBeTargetedBySpells = Convert.ToBoolean(Int32.Parse(reader.content));
                    else if (reader.tagName.Equals("CanAttack")) effects.canAttack = Convert.ToBoolean(Int32.Parse(reader.content));
                    else if (reader.tagName.Equals("CanUseAbility")) effects.canUseAbility = Convert.ToBoolean(Int32.Parse(reader.content));
                    else if (reader.tagName.Equals("QuickStrikeWhenAttacking")) effects.actsFirstWhenAttacking = Convert.ToBoolean(Int32.Parse(reader.content));
                    else if (reader.tagName.Equals("QuickStrikeWhenDefending")) effects.actsFirstWhenDefending = Convert.ToBoolean(Int32.Parse(reader.content));
                    else if (reader.tagName.Equals("SlowStrikeWhenAttacking")) effects.actsLastWhenAttacking = Convert.ToBoolean(Int32.Parse(reader.content));
                    else if (reader.tagName.Equals("SlowStrikeWhenDefending")) effects.actsLastWhenDefending = Convert.ToBoolean(Int32.Parse(reader.content));
                    else if (reader.tagName.Equals("CannotDealDamageForTurns")) effects.cannotDealDamageForTurns = Convert.ToInt32(reader.content);
                    else if (reader.tagName.Equals("MaximumBaseCost")) newCreatureEffect.maximumBaseCost = Convert.ToInt32(reader.content);
                    else if (reader.tagName.Equals("DrawCardsWhenDestroyed")) effects.drawCardsWhenDestroyed = Convert.ToInt32(reader.content);
                    else if (reader.tagName.Equals("MinimumDamageTaken")) newCreatureEffect.minimumDamageTaken = Convert.ToInt32(reader.content);

                }
            }

            // This same CreatureStats object is later handed to any node effect that names this
            // creature effect.
            newCreatureEffect.effect = effects;
            // Add the new card to the list so that we could read it later
            creatureEffects.Add(ceffectClass, newCreatureEffect);
        }

        /// <summary>
        /// Read map information
        /// </summary>
        /// <param name="reader"></param>
        public static void ReadMaps(TinyXmlReader reader)
        {
            // One map per maps element: id stays -1 and definition null when their tags are
            // missing, and a repeated idMap throws on Add.
            Int32 id = -1;
            String definition = null;

            while (reader.Read("maps"))
            {
                if (reader.isOpeningTag)
                {

                    if (reader.tagName.Equals("idMap"))
                    {
                        id = Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("Definition"))
                    {
                        definition = reader.content;
                    }
                }
            }
            maps.Add(id, definition);
        }
        #endregion

        #region cardXMLconnections

        /// <summary>
        /// Runs in the third pass and reads only idCard and Ability_idAbility again; every other
        /// field comes from the holder built in the first pass.
        /// </summary>
        public static void ReadCardConnections(TinyXmlReader reader)
        {
            Int32 cardClass = -1;
            Int32 abilityID = -1;

            while (reader.Read("card"))
            {
                if (reader.isOpeningTag)
                {
                    if (reader.tagName.Equals("idCard"))
                    {
                        cardClass = Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("Ability_idAbility"))
                    {
                        abilityID = Int32.Parse(reader.content);
                    }
                }
            }

            // Elite card elements are dropped from cards and get no subclass. Their playable form
            // is the clone CreateEliteVersions makes from the normal card, so fields written on an
            // elite card element, other than its pairing, do not reach cardTable.
            if (IsElite(cardClass))
            {
                cards.Remove(cardClass);
                return;
            }

            Ability ability = null;

            // Ability_idAbility is optional; an unknown id is rethrown with the id in the message
            // instead of a bare KeyNotFoundException.
            if (abilityID != -1)
            {
                try
                {
                    ability = abilities[abilityID];
                }
                catch (Exception)
                {
                    throw new Exception("Ability not found: " + abilityID);
                }
            }

            if (ability != null)
            {
                try
                {
                    // The ability is set on the holder, and that holder is the object passed to
                    // CopyAbilitiesFrom below.
                    cards[cardClass].Ability = ability;
                }
                catch (Exception)
                {
                    throw new Exception("Card not found: " + cardClass);
                }
            }

            Card connectedCard;

            // The subclass is searched in creatures, then spells, then heroes; a class found in
            // none of them throws, so every normal card element needs a matching creature, spell
            // or hero element.
            if (creatures.ContainsKey(cardClass)) connectedCard = creatures[cardClass];
            else if (spells.ContainsKey(cardClass)) connectedCard = spells[cardClass];
            else if (heros.ContainsKey(cardClass)) connectedCard = heros[cardClass];
            else throw new Exception("Encountered unknown card id " + cardClass);

            // Field-by-field copy from the holder: a new shared field parsed in ReadCard must be
            // added here too, or the card in cardTable will not get it.
            connectedCard.CopyAbilitiesFrom(cards[cardClass]);
            connectedCard.Description = cards[cardClass].Description;
            connectedCard.DescriptionKey = cards[cardClass].DescriptionKey;
            connectedCard.Faction = cards[cardClass].Faction;
            connectedCard.Name = cards[cardClass].Name;
            connectedCard.NameKey = cards[cardClass].NameKey;
            connectedCard.ResourceCost = cards[cardClass].ResourceCost;
            connectedCard.LoyaltyCost = cards[cardClass].LoyaltyCost;
            connectedCard.Rarity = cards[cardClass].Rarity;
            connectedCard.AI_AbilityEstimate = cards[cardClass].AI_AbilityEstimate;
            connectedCard.IsPartOfPromoted = cards[cardClass].IsPartOfPromoted;
        }

        /// <summary>
        /// Called in the second pass for each creature element; it reads nothing, so ReadClasses
        /// goes on over that element's child tags.
        /// </summary>
        public static void ReadCreatureConnections(TinyXmlReader reader)
        {
        }

        /// <summary>
        /// Called in the second pass for each spell element; it consumes no tags, leaving the outer
        /// loop to walk the element's children.
        /// </summary>
        public static void ReadSpellConnections(TinyXmlReader reader)
        {
        }

        /// <summary>
        /// Called in the second pass for each hero element; it consumes no tags, so the outer loop
        /// continues inside the element.
        /// </summary>
        public static void ReadHeroConnections(TinyXmlReader reader)
        {
        }

        #endregion

        #region creatureXMLconnections

        /// <summary>
        /// -1 marks an absent link, and any id that is present must exist in its table, or the
        /// indexer throws KeyNotFoundException. The ability is looked up by idAbility, so if
        /// ReadAbility replaced it with a hardcoded instance, the links go onto that instance.
        /// </summary>
        public static void ReadAbilityConnections(TinyXmlReader reader)
        {
            Int32 abilityID = -1;
            Int32 nodeEffectID = -1;
            Int32 creatureEffectID = -1;
            Int32 playerEffectID = -1;

            while (reader.Read("ability"))
            {
                if (reader.isOpeningTag)
                {
                    if (reader.tagName.Equals("idAbility"))
                    {
                        abilityID = Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("NodeEffect_idNodeEffect"))
                    {
                        nodeEffectID = Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("CreatureEffect_idCreatureEffect"))
                    {
                        creatureEffectID = Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("PlayerEffect_idPlayerEffect"))
                    {
                        playerEffectID = Int32.Parse(reader.content);
                    }
                }
            }
            // Connects those which are not -1
            Ability ability = abilities[abilityID];
            if (nodeEffectID != -1) ability.nEffect = nodeEffects[nodeEffectID];
            if (creatureEffectID != -1) ability.cEffect = creatureEffects[creatureEffectID];
            if (playerEffectID != -1) ability.pEffect = playerEffects[playerEffectID];
        }

        /// <summary>
        /// Called in the second pass for each playereffect element; it reads nothing, so
        /// ReadClasses walks the element's child tags itself.
        /// </summary>
        public static void ReadPlayerEffectConnections(TinyXmlReader reader)
        {
        }

        /// <summary>
        /// Bind the creature effect to the node effect
        /// </summary>
        /// <param name="reader"></param>
        public static void ReadNodeEffectConnections(TinyXmlReader reader)
        {
            // Reads idNodeEffect and CreatureEffect_idCreatureEffect again; without a creature
            // effect id nothing is linked.
            Int32 neffectClass = -1;
            Int32 ceffectID = -1;

            while (reader.Read("nodeeffect"))
            {
                if (reader.isOpeningTag)
                {
                    if (reader.tagName.Equals("idNodeEffect"))
                    {
                        neffectClass = Int32.Parse(reader.content);
                    }
                    if (reader.tagName.Equals("CreatureEffect_idCreatureEffect"))
                    {
                        ceffectID = Int32.Parse(reader.content);
                    }
                }
            }

            if (ceffectID != -1)
            {
                NodeEffect ne = nodeEffects[neffectClass];
                CreatureEffect ce = creatureEffects[ceffectID];

                // The node effect receives the creature effect's CreatureStats object itself, so
                // both refer to the same instance, and a change made through either is seen by the
                // other.
                CreatureStats stats = ce.effect as CreatureStats;

                ne.creatureEffect = stats;
            }
        }

        /// <summary>
        /// Called in the second pass for each creatureeffect element; it consumes no tags, so the
        /// outer loop continues inside the element.
        /// </summary>
        public static void ReadCreatureEffectConnections(TinyXmlReader reader)
        {
        }

        /// <summary>
        /// Each element links one node effect to one creature, so several elements for the same
        /// creature add several node effects. Creature_Card_idCard holds a card class, which is the
        /// key used for creatures.
        /// </summary>
        public static void ReadCreatureHasNodeEffectConnections(TinyXmlReader reader)
        {
            Int32 creatureID = -1;
            Int32 nodeEffectId = -1;

            while (reader.Read("creature_has_nodeeffect"))
            {
                if (reader.isOpeningTag)
                {

                    if (reader.tagName.Equals("Creature_Card_idCard"))
                    {
                        creatureID = Int32.Parse(reader.content);
                    }
                    else if (reader.tagName.Equals("NodeEffect_idNodeEffect"))
                    {
                        nodeEffectId = Int32.Parse(reader.content);
                        // The stored node effect learns its own id only here, so a node effect
                        // that no creature references keeps whatever nodeEffectID its constructor
                        // gave it.
                        nodeEffects[nodeEffectId].nodeEffectID = nodeEffectId;
                    }
                }
            }
            // Both lookups use the indexer, so a missing or unknown id throws
            // KeyNotFoundException.
            Creature cre = creatures[creatureID];
            cre.AddOrigNodeEffect(nodeEffects[nodeEffectId]);
        }

        /// <summary>
        /// The id is looked up in cards, the holder table, not in creatures, so the ability goes
        /// onto the holder; the third pass then hands that holder to CopyAbilitiesFrom, which is
        /// why this link must run before CombineCardSubclasses.
        /// </summary>
        public static void ReadCardHasPassiveAbility(TinyXmlReader reader)
        {
            Int32 creatureID = -1;
            Int32 abilityId = -1;

            while (reader.Read("card_has_passiveability"))
            {
                if (reader.isOpeningTag)
                {
                    if (reader.tagName.Equals("Creature_Card_idCard"))
                    {
                        creatureID = Int32.Parse(reader.content);
                    }
                    else if (reader.tagName.Equals("Ability_idAbility"))
                    {
                        abilityId = Int32.Parse(reader.content);
                    }
                }
            }
            // An unknown card class or ability id throws KeyNotFoundException through the indexer.
            Card card = cards[creatureID];
            Ability passive = abilities[abilityId];
            card.AddTriggeredAbility(passive);
        }
        #endregion
    }
}
