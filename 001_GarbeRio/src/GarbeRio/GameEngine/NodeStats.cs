/*
 * Holds a board node's nullable deployment, targeting and control flags, plus its NODE_TYPE.
 * ApplyReplacing overwrites fields with the incoming non-null values, and additive application
 * leaves the node unchanged. SwapOwner mirrors the player-specific fields between P1 and P2.
 * MakeCopy duplicates all ten values into a new instance with no owning Node.
 */
using System;
using GarbeRio.GameEngine;

namespace GarbeRio.GameEngine{
	public class NodeStats : NodeVariables
	{
		public enum NODE_TYPE{ STRONGHOLD, NORMAL, DEPLOY, 
			RESOURCE_1, RESOURCE_2, DOMINATION_1, DOMINATION_2, 
			CARDS_1, CARDS_2, ATTACK_POWER_1, ATTACK_POWER_2, 
			TOUGHNESS_1, TOUGHNESS_2};
		
		public bool? deployableForP1;
		public bool? deployableForP2;
		public bool? deployableForOwner;
		public bool? deployableForOwnerButExhausts;
		public bool? deployableForFree;
		public bool? canTarget;
		public bool? inactive;
		public bool? outOfGame;
		public Node.NodeOwner? controlledBy;
		public NODE_TYPE? type;
		
		public NodeStats() : base(null){}
		public NodeStats( Node owner) : base (owner){}
		
		/// <summary>
		/// Exchanges the P1 and P2 deployment flags and flips control to the other player. A null
		/// or NEUTRAL controller is left as it is.
		/// </summary>
		public override void SwapOwner(){
			bool? tempBool;
			
			tempBool = deployableForP1;
			deployableForP1 = deployableForP2;
			deployableForP2 = tempBool;
			
			if ( controlledBy != null){
				if ( (Node.NodeOwner)controlledBy != Node.NodeOwner.NEUTRAL)
				{ 
					// P1 becomes P2; any other non-neutral owner becomes P1.
					controlledBy = (controlledBy == Node.NodeOwner.P1?Node.NodeOwner.P2:Node.NodeOwner.P1);
				}
			}				
		}

		/// <summary>
		/// The copy gets no owning Node; fields are assigned directly, so nulls are kept.
		/// </summary>
		public override NodeVariables MakeCopy(){
			NodeStats ns = new NodeStats();
			ns.deployableForP1 = this.deployableForP1;
			ns.deployableForP2 = this.deployableForP2;
			ns.deployableForOwner = this.deployableForOwner;
			ns.deployableForOwnerButExhausts = this.deployableForOwnerButExhausts;			
			ns.deployableForFree = this.deployableForFree;
			ns.canTarget = this.canTarget;
			ns.inactive = this.inactive;			
			ns.outOfGame = this.outOfGame;
			ns.controlledBy = this.controlledBy;
			ns.type = this.type;			
			return ns;
		}
		
		/// <summary>
		/// Throws unless newData has exactly the same runtime type. A null field in newData leaves
		/// the matching field unchanged.
		/// </summary>
		public override void ApplyReplacing( NodeVariables newData){
			if ( this.GetType() != newData.GetType()){
				throw new InvalidOperationException();
			}
			
			NodeStats nd = newData as NodeStats;
			
			if ( nd.deployableForP1 != null){
				deployableForP1 = nd.deployableForP1;
			}
			if ( nd.deployableForP2 != null){
				deployableForP2 = nd.deployableForP2;
			}
			if ( nd.deployableForOwner != null){
				deployableForOwner = nd.deployableForOwner;
			}
			if ( nd.deployableForOwnerButExhausts != null){
				deployableForOwnerButExhausts = nd.deployableForOwnerButExhausts;
			}
			if ( nd.deployableForFree != null)
				deployableForFree = nd.deployableForFree;
			if ( nd.canTarget != null)
				canTarget = nd.canTarget;
			if ( nd.inactive != null)
				inactive = nd.inactive;
			if ( nd.outOfGame != null)
				outOfGame = nd.outOfGame;
			if ( nd.controlledBy != null)
				controlledBy = nd.controlledBy;
			if ( nd.type != null)
				type = nd.type;
		}
		
		/// <summary>
		/// Nodes have no fields that accumulate, so only ApplyReplacing changes node stats.
		/// </summary>
		public override void ApplyAdditive( NodeVariables newData){
			//do nothing			
		}

		/// <summary>
		/// Lists nine of the fields, one per line, without type. A null value shows as nothing
		/// after the colon.
		/// </summary>
		public override string ToString(){
			string s = string.Empty;

			s += "deployableForP1: " + deployableForP1 + "\n" ;
			s += "deployableForP2: " + deployableForP2 + "\n" ;
			s += "deployableForOwner: " + deployableForOwner + "\n" ;
			s += "deployableForOwnerButExhausts: " + deployableForOwnerButExhausts + "\n" ;
			s += "deployableForFree: " + deployableForFree + "\n" ;
			s += "controlled by: " + controlledBy + "\n" ;
			s += "canTarget: " + canTarget + "\n" ;
			s += "inactive: " + inactive + "\n" ;
			s += "outOfGame: " + outOfGame + "\n" ;
			return s;			
		}
	}
}
