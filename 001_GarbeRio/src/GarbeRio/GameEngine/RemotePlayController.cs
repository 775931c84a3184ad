namespace GarbeRio.GameEngine
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using GarbeRio.Extraordinaries;
	using GarbeRio.Extraordinaries.Server;
	#region RemotePlayController for SPX
	/// <summary>
	///     Controls the state of a game played over the network with SPX
	/// </summary>
	public class RemotePlayController : PlayController
	{
		// Whether discard pile has been updated on the server and client
		private bool discardPileUpdateInProgress;
		// Whether cards has been updated on the server and client
		private bool cardUpdateInProgress;
		/// <summary>
		/// Listeners default to an empty delegate, so raising these events never needs a null
		/// check.
		/// </summary>
		public event Action< Player.PLAYER_ID > UpdatingDiscardPile = delegate { };
		public event Action< Player.PLAYER_ID > UpdatingCards = delegate { };
		public event Action< Player.PLAYER_ID > DiscardPileUpdated = delegate { };
		public event Action< Player.PLAYER_ID > CardsUpdated = delegate { };

		public RemotePlayController( Game game ): base( game )
		{
		}

		/// <summary>
		///     Check that server and client agree if we try to play a card and update discard pile if neccessary afterwards
		/// </summary>
		public override bool DeployCreature( Player.PLAYER_ID playerID, Creature critter, Node toNode )
		{
			// If update is in progress don't allow to play a card so client is in sync with the server
			if( cardUpdateInProgress || discardPileUpdateInProgress )
			{
				// While either sync flag is set, every local move is refused until the server's
				// hand or discard data has arrived and cleared it.
				return false;
			}

			if( !base.DeployCreature( playerID, critter, toNode ) )
			{
				return false;
			}

			// The grid index (row, column) is what gets sent, because the server cannot resolve a
			// local Node reference.
			KeyValuePair< int, int > index = toNode.Grid.GetIndexFromReference( toNode );
			// The server is told only after the local rules accept the deploy; a rejection comes
			// back through ServerRejectedOperation and throws.
			MessageCreator._DeployCreature( ServerRejectedOperation, critter.CardID, critter.CardClass, index.Key, index.Value );

			return true;
		}

		/// <summary>
		///     Just call base class function so we can call it from the children
		/// </summary>
		public override bool DeployCreature( Creature critter, Node toNode, Player.PLAYER_ID playerID, Customization.DEPLOYABLE_REASON reason )
		{
			return base.DeployCreature( critter, toNode, playerID, reason );
		}

		public override bool MoveCreature( Player.PLAYER_ID playerID, Creature critter, Node toNode )
		{
			if( cardUpdateInProgress || discardPileUpdateInProgress )
			{
				return false;
			}

			if( !base.MoveCreature( playerID, critter, toNode ) )
			{
				return false;
			}

			// Only the local player's deck order is unknown here, so only our own deck-discarding
			// trigger waits for a server discard-pile refresh.
			if( critter.Owner == this.game.LocalPlayerID )
			{
				if( critter.TriggeredAbility != null && critter.TriggeredAbility.pEffect != null && critter.TriggeredAbility.pEffect.discardFromDeck > 0 )
				{
					// Nothing in this class sends the discard-pile request; the flag stays set
					// until ReceivedDiscardPileCardsFromServer clears it.
					discardPileUpdateInProgress = true;
				}
			}

			KeyValuePair< int, int > index = toNode.Grid.GetIndexFromReference( toNode );
			MessageCreator._MoveCreature( ServerRejectedOperation, critter.CardID, index.Key, index.Value );

			return true;
		}

		/// <summary>
		///     End turn
		/// </summary>
		public override bool EndTurn( Player.PLAYER_ID playerID )
		{
			if( !base.EndTurn( playerID ) )
			{
				return false;
			}

			// End turn is not blocked by the sync flags, unlike deploy, move and ability
			// activation.
			MessageCreator._EndTurn( ServerRejectedOperation );

			return true;
		}

		/// <summary>
		///     Forfeit
		/// </summary>
		public override void Forfeit( Player.PLAYER_ID player )
		{
			base.Forfeit( player );
			MessageCreator._Forfeit( ServerRejectedOperation );
		}

		/// <summary>
		///     Activate card ability
		/// </summary>
		public override bool ActivateAbility( Player.PLAYER_ID player, Card card )
		{
			// If update is in progress don't allow ability so client is in sync with the server
			if( cardUpdateInProgress || discardPileUpdateInProgress )
			{
				return false;
			}

			// The sacrifice is read before the base call, which may consume the card and clear
			// chosenSacrifice; 0 is sent when there is none.
			int sacrificeID = 0;
			if( card.Ability.chosenSacrifice != null )
			{
				sacrificeID = card.Ability.chosenSacrifice.CardID;
			}

			if( !base.ActivateAbility( player, card ) )
			{
				return false;
			}

			MessageCreator._ActivateAbility( ServerRejectedOperation, card.CardID, card.CardClass, sacrificeID );

			return true;
		}

		/// <summary>
		///     Activate card ability with target node
		/// </summary>
		public override bool ActivateAbilityWithTargetNode( Player.PLAYER_ID playerID, Card card, Node target )
		{
			if( cardUpdateInProgress || discardPileUpdateInProgress )
			{
				return false;
			}

			int sacrificeID = 0;
			if( card.Ability.chosenSacrifice != null )
			{
				sacrificeID = card.Ability.chosenSacrifice.CardID;
			}

			if( !base.ActivateAbilityWithTargetNode( playerID, card, target ) )
			{
				return false;
			}

			KeyValuePair< int, int > index = target.Grid.GetIndexFromReference( target );
			MessageCreator._ActivateAbilityTargetNode( ServerRejectedOperation, card.CardID, card.CardClass, index.Key, index.Value, sacrificeID );

			return true;
		}

		/// <summary>
		///     Activate card ability with target creature
		/// </summary>
		public override bool ActivateAbilityWithTargetCreature( Player.PLAYER_ID playerID, Card card, Creature target )
		{
			if( cardUpdateInProgress || discardPileUpdateInProgress )
			{
				return false;
			}

			int sacrificeID = 0;
			if( card.Ability.chosenSacrifice != null )
			{
				sacrificeID = card.Ability.chosenSacrifice.CardID;
			}

			if( !base.ActivateAbilityWithTargetCreature( playerID, card, target ) )
			{
				return false;
			}

			MessageCreator._ActivateAbilityTargetCreature( ServerRejectedOperation, card.CardID, card.CardClass, target.CardID, sacrificeID );

			return true;
		}

		/// <summary>
		///     Draw n cards
		/// </summary>
		public override bool DrawCards( Player.PLAYER_ID playerID, int howMany, bool abilityRelated = false, bool normalDraw = true )
		{
			// An empty deck still reports success, so callers treat drawing from nothing as a
			// no-op rather than a failure.
			if( this.game.PlayerWithID( playerID ).DeckSize < 1 )
			{
				return true;
			}

			// The draw is simulated locally with abilityRelated forced to false. Our own cards are
			// requested too since we don't know SPX secret deck order: the server's hand then
			// replaces the cards drawn from our deck.
			base.DrawCards( playerID, howMany, false, normalDraw );

			// Ability-driven draws of our own skip the server refresh; the ability has already put
			// the known card on top of the deck.
			if( playerID == this.game.LocalPlayerID && !abilityRelated )
			{
				UpdateCards();
			}

			return true;
		}

		/// <summary>
		///     Discard the top n cards
		/// </summary>
		public override bool DiscardCards( Player.PLAYER_ID playerID, int howMany )
		{
			if( cardUpdateInProgress || discardPileUpdateInProgress )
			{
				return false;
			}

			// Can't discard to our own graveyard because we don't know SPX secret deck order, need to update from server instead
			if( playerID == this.game.LocalPlayerID )
			{
				// Our own discard changes our hand from the deck, so the hand must also be
				// refreshed, in addition to the discard pile.
				cardUpdateInProgress = true;
			}

			discardPileUpdateInProgress = true;

			// Only discard to the opposite player's graveyard since we can directly update it from server
			if( playerID != this.game.LocalPlayerID )
			{
				base.DiscardCards( playerID, howMany );
			}

			return true;
		}

		/// <summary>
		///     Discard the top n cards from deck
		/// </summary>
		public override bool DiscardFromDeck( Player.PLAYER_ID playerID, int howMany )
		{
			// Unlike the other actions, discarding from the deck is not blocked by the sync flags.
			if( this.game.PlayerWithID( playerID ).DeckSize < 1 )
			{
				return true;
			}

			base.DiscardFromDeck( playerID, howMany );

			return true;
		}

		/// <summary>
		///     Remove the top n cards from graveyard
		/// </summary>
		public override bool RemoveCardsFromGraveyard( Player.PLAYER_ID playerID, int howMany )
		{
			if( cardUpdateInProgress || discardPileUpdateInProgress )
			{
				return false;
			}

			if( this.game.PlayerWithID( playerID ).GraveyardSize < 1 )
			{
				return true;
			}

			// Since we don't know SPX secret deck order we can't remove the card directly,
			// instead we need to request it from the server after the removal is finished
			base.RemoveCardsFromGraveyard( playerID, howMany );
			// Both flags are set after the local removal, so further play waits until the hand and
			// piles are refreshed from the server.
			cardUpdateInProgress = true;
			discardPileUpdateInProgress = true;

			return true;
		}

		/// <summary>
		///     Request hand cards from the server
		/// </summary>
		public void UpdateCards()
		{
			// Set before sending the request, so no move can slip in before the reply arrives.
			cardUpdateInProgress = true;
			NotifyUpdatingCards( this.game.LocalPlayerID );
			MessageCreator._CurrentHand( ReceivedCardsFromServer );
		}

		/// <summary>
		///     Update our hand cards with data retrieved from the server.
		/// </summary>
		public void ReceivedCardsFromServer( string error, CardData[] receivedCardData )
		{
			if( error == null )
			{
				Player player = this.game.LocalPlayer;
				// A copy is used so matched cards can be struck off, leaving only the cards the
				// server does not list. Matching by CardID one-for-one handles duplicates: two
				// server copies need two local copies.
				List< Card > handCardsCopy = new List< Card >( player.HandCards.cards );
				List< Deck.CardInfo > cardsAdded = new List< Deck.CardInfo >();

				// Check if the server has a card we don't have in hand
				// If so, discard it from deck to hand so we don't have to do the discarding later
				foreach( CardData receivedCard in receivedCardData )
				{
					bool foundCard = false;
					foreach( Card card in handCardsCopy )
					{
						if( receivedCard.id == card.CardID )
						{
							foundCard = true;
							handCardsCopy.Remove( card );
							break;
						}
					}

					if( foundCard )
					{
						continue;
					}

					Deck.CardInfo cardInfo;
					cardInfo.CardID = receivedCard.id;
					cardInfo.CardClass = receivedCard.cardClass;
					// Unmatched server cards are collected and later drawn through the deck, so
					// the normal draw path and its events run.
					cardsAdded.Add( cardInfo );
				}

				// Check if we have a card in hand that the server doesn't have, remove it from hand
				foreach( Card card in handCardsCopy )
				{
					player.RemoveCardFromHand( card );
				}

				player.AddCardsToDeck( cardsAdded );
				// normalDraw is false so this correction does not count as the turn's draw. For
				// example, three missing cards are pushed onto the deck and then three are drawn.
				base.DrawCards( player.PlayerID, cardsAdded.Count, false, false );

				NotifyCardsUpdated( this.game.LocalPlayerID );
				cardUpdateInProgress = false;
			}
			else
			{
				// A failed refresh throws and leaves cardUpdateInProgress set, which keeps play
				// blocked.
				throw new Exception( "Error receiving cards from server." );
			}
		}

		/// <summary>
		///     Update graveyard cards with data retrieved from the server.
		/// </summary>
		public void ReceivedDiscardPileCardsFromServer( string error, CardData[] p1cards, CardData[] p2cards )
		{
			if( error == null )
			{
				UpdateDiscardPile( Player.PLAYER_ID.P1, p1cards );
				UpdateDiscardPile( Player.PLAYER_ID.P2, p2cards );
				// Cleared only after both players' piles are rebuilt, so play never resumes with
				// one pile still out of step.
				discardPileUpdateInProgress = false;
			}
			else
			{
				throw new Exception( "Error updating discard pile from server." );
			}
		}

		/// <summary>
		///     Update a player's discard pile with data retrieved from the server and make sure the server and client agree on the order.
		/// </summary>
		private void UpdateDiscardPile( Player.PLAYER_ID playerID, CardData[] serverCards )
		{
			Player player                = this.game.PlayerWithID( playerID );
			var cardsInGraveyard         = player.Graveyard.cards;
			// Syncing runs in four stages: drop local-only cards, add server-only cards, remove
			// extra duplicates, then reorder to match the server.
			var cardsNotInServer         = new List< Card >();
			var missingCardsFromClient   = new List< Deck.CardInfo >();

			// Check cards in the client graveyard, if one is not in server, add it to the removal list
			foreach( Card card in cardsInGraveyard )
			{
				bool found = false;
				foreach( var serverCard in serverCards )
				{
					if( serverCard.id == card.CardID )
					{
						found = true;
						break;
					}
				}

				if( !found )
				{
					// Removals are collected first and applied afterwards, because changing the
					// graveyard while iterating over it would break the enumeration.
					cardsNotInServer.Add( card );
				}
			}

			// Remove the cards in the removal list
			foreach( Card card in cardsNotInServer )
			{
				player.RemoveCardFromGraveyard( card );
			}

			// Check if cards in the server that are not in the client
			foreach( var card in serverCards )
			{
				bool found = false;
				// Matching is by id presence only; counts are corrected later by the duplicate
				// pass.
				foreach( var graveCard in cardsInGraveyard )
				{
					if( graveCard.CardID == card.id )
					{
						found = true;
						break;
					}
				}

				if( !found )
				{
					Deck.CardInfo missingCard;
					missingCard.CardID    = card.id;
					missingCard.CardClass = card.cardClass;
					// Insert the cards at the bottom of discard so we don't have to remove them later
					missingCardsFromClient.Insert( 0, missingCard );
				}
			}

			// Add the ones missing in the client from the server
			player.AddCardsToGraveyard( missingCardsFromClient );

			// Check for duplicates
			// (if one card is in hand and two copies in graveyard and server only has one copy,
			// we need to make sure we remove the correct one, not the one in the hand that appears first)
			var removalList = new List< Card >();
			// Removes one extra copy per pass and rescans from the start, because the list changes
			// under the iteration. For example, ids [5, 7, 5] become [5, 7], keeping the first
			// occurrence.
			for( ; ; )
			{
				bool returnCheck = false;
				foreach( Card card1 in cardsInGraveyard )
				{
					bool foundCard1 = false;
					foreach( Card card2 in cardsInGraveyard )
					{
						if( card2.CardID == card1.CardID )
						{
							if( !foundCard1 )
							{
								// Don't remove the first card
								foundCard1 = true;
							}
							else
							{
								// We've found the nth duplicate, remove it
								returnCheck = true;
								removalList.Insert( 0, card1 );
								break;
							}
						}
					}

					if( returnCheck )
					{
						break;
					}
				}

				if( returnCheck )
				{
					player.NotifyCardRemovedFromGraveyard( playerID, removalList[ 0 ] );
					player.NotifyCardCountChanged();
					// The events fire before the actual removal, while the card is still in the
					// pile.
					cardsInGraveyard.RemoveAt( cardsInGraveyard.IndexOf( removalList[ 0 ] ) );
					removalList.Clear();
				}
				else
				{
					break;
				}
			}

			// Reorder the discard pile in the order the server expects
			int i = 0;
			// i is the server position. Each server card's first local match not already at index
			// i is moved to i, so the pile ends up in server order.
			foreach ( CardData card in serverCards )
			{
				foreach( Card card2 in cardsInGraveyard )
				{
					if( card.id == card2.CardID && i!= cardsInGraveyard.IndexOf( card2 ) )
					{
						cardsInGraveyard.RemoveAt( cardsInGraveyard.IndexOf( card2 ) );
						cardsInGraveyard.Insert( i, card2 );
						break;
					}
				}
				i++;
			}

			player.NotifyDiscardPileUpdated( playerID );
			NotifyDiscardPileUpdated( playerID );
		}

		/// <summary>
		/// Same one-for-one id test as the inline loops; it returns on the first match.
		/// </summary>
		bool FindCard( int cardId, List< Card > cardPile )
		{
			bool foundCard = false;
			foreach( Card card in cardPile )
			{
				if( cardId == card.CardID )
				{
					foundCard = true;
					break;
				}
			}
			return foundCard;
		}

		/// <summary>
		///     The client and the server reached a state that is different from each other
		/// </summary>
		public void ServerRejectedOperation( string message )
		{
			// A null message means the server accepted the action. Any other message is treated as
			// a desync and aborts with an exception.
			if( message != null )
			{
				throw new InvalidOperationException( "Client and server desynchronized: " + message );
			}
		}

		public void NotifyUpdatingDiscardPile( Player.PLAYER_ID playerID )
		{
			// Events are raised only when OkToFireEvents allows it.
			if( AIExtensions.OkToFireEvents() )
			{
				UpdatingDiscardPile( playerID );
			}
		}

		public void NotifyUpdatingCards( Player.PLAYER_ID playerID )
		{
			if( AIExtensions.OkToFireEvents() )
			{
				UpdatingCards( playerID );
			}
		}

		public void NotifyDiscardPileUpdated( Player.PLAYER_ID playerID )
		{
			if( AIExtensions.OkToFireEvents() )
			{
				DiscardPileUpdated( playerID );
			}
		}

		public void NotifyCardsUpdated( Player.PLAYER_ID playerID )
		{
			if( AIExtensions.OkToFireEvents() )
			{
				CardsUpdated( playerID );
			}
		}
	}
	#endregion
}
