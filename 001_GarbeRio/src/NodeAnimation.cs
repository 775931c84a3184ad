/*
 * Shows floating "resource" and "domination" tokens above one node when a player effect comes from
 * that node or from a creature hosted on it, and plays the node's own sprite during tutorial
 * prompts. The effect handlers start DelayedNodeAnimation, which waits out any fight and then
 * filters by node. CreateItems then fills the shared token lists and starts ShowAnimation, which
 * reveals the tokens one after another. Overlapping ShowAnimation runs share the lists, and
 * animationCount decides which run hides the node sprite and clears them. Tutorial events are
 * subscribed in Start and removed in OnDisable.
 */
using System.Collections;
using System.Collections.Generic;
using GarbeRio.GameEngine;
using UnityEngine;

public class NodeAnimation : MonoBehaviour {
	public GameObject gainedPrefab;
	private List<GameObject> listResources;
	private List<GameObject> listDomination;
	/// <summary>
	/// The node this animation belongs to, found on a sibling IfNode; it is null until InitNodeAnim
	/// has run.
	/// </summary>
	private Node node;
	private NodeStats ns;
	private PackedSprite nodeAnim;
	/// <summary>
	/// Number of ShowAnimation runs still in progress; only the run that brings it back to zero
	/// fades the object out and clears the lists.
	/// </summary>
	private int animationCount = 0;
	

	void Start () {
		RegisterEventHandlers();
		InitNodeAnim();
	}
	
	public void RegisterEventHandlers() {
		TutorialUIController.StartNodeAnimationEvent += StartNodeAnimationHandler;
		TutorialUIController.StopNodeAnimationEvent += StopNodeAnimationHandler;
	}
	
	private void OnDisable() {
		TutorialUIController.StartNodeAnimationEvent -= StartNodeAnimationHandler;
		TutorialUIController.StopNodeAnimationEvent -= StopNodeAnimationHandler;
	}

	void InitNodeAnim() {
		// Looks upward to the parent and then down its children, so the IfNode may sit on any
		// sibling object.
		node = transform.parent.GetComponentInChildren<IfNode>().node;
		nodeAnim = gameObject.transform.GetComponentInChildren<PackedSprite>();
		nodeAnim.Hide(true);
	}
	
	private void HandlePlayerEffectFromCreature(Player player, PlayerEffect pe, Creature critter) {
		StartCoroutine(DelayedNodeAnimation(critter, pe));
	}
	
	private void HandlePlayerEffectFromNode(Player player, PlayerEffect pe, Node node) {
		StartCoroutine(DelayedNodeAnimation(node, pe));	
	}
	
	private void HandlePlayerEffectFromSpell(Player player, PlayerEffect pe, Spell spell) {
		HandlePlayerEffectFromNode(player, pe, null);
	}
	
	private void HandlePlayerReceivedEffectEvent(Player player) {
		HandlePlayerEffectFromNode(player, null, null);
	}
	
	private void HandleTurnChangedEvent(Player.PLAYER_ID playerID) {
		if (node == null) {
			InitNodeAnim();	
		}
	}
	
	/// <summary>
	/// Polls every 0.1s until no fight is ongoing. For a creature, the creature's host node is what
	/// is compared. Any other cause, including null, creates nothing.
	/// </summary>
	private IEnumerator DelayedNodeAnimation(object causedBy, PlayerEffect pe) {
		while(MainGameUIController.Instance.OngoingFight) {
			yield return new WaitForSeconds(0.1f);	
		}
		if(causedBy is Node) {
			Node cause = causedBy as Node;
			if(cause == node) {
				CreateItems(causedBy, pe);	
			}
		}
		else if(causedBy is Creature) {
			Node cause = (causedBy as Creature).HostNode;
			if(cause == node) {
				CreateItems(causedBy, pe);	
			}
		}	
	}
	
	/// <summary>
	/// Lists are created lazily here because this can run before any earlier call has set them up.
	/// </summary>
	public void CreateItems(object causedBy, PlayerEffect pe) {
		if (node == null) {
			InitNodeAnim();	
		}
		if(ReferenceEquals(listResources,null)) {
			listResources = new List<GameObject>();	
		}
		if(ReferenceEquals(listDomination,null)) {
			listDomination = new List<GameObject>();	
		}
		if(causedBy is Node) {
			CausedByNode(causedBy as Node, pe);
		}
		if(causedBy is Creature) {
			CausedByCreature(causedBy as Creature, pe);
		}
		StartCoroutine(ShowAnimation());
	}
	
	/// <summary>
	/// Each point of gained resources or domination becomes one instantiated token, left paused and
	/// hidden until ShowAnimation reveals it. The frame argument is the controlling player value
	/// minus one, so a value of 1 gives 0.
	/// </summary>
	private void CausedByNode(Node node, PlayerEffect pe) {
		ns = node.GetActiveStats() as NodeStats;
		PlayerStats ps = pe.pEffect as PlayerStats;
		if(ps.resources.Value > 0) {
			for(int i = 0; i < ps.resources.Value; ++i) {
				GameObject go = Instantiate(gainedPrefab) as GameObject;
				go.transform.GetComponentInChildren<PackedSprite>().PlayAnim("resource", (int)ns.controlledBy.Value - 1);
				go.transform.GetComponentInChildren<PackedSprite>().PauseAnim();
				go.transform.GetComponentInChildren<PackedSprite>().Hide(true);
				// Parenting to this object makes tokens move and fade together with it.
				go.transform.parent = this.transform;
				listResources.Add(go);
			}
		}
		if(ps.domination.Value > 0) {
			for(int i = 0; i < ps.domination.Value; ++i) {
				GameObject go = Instantiate(gainedPrefab) as GameObject;
				go.transform.GetComponentInChildren<PackedSprite>().PlayAnim("domination", (int)ns.controlledBy.Value - 1);
				go.transform.GetComponentInChildren<PackedSprite>().PauseAnim();
				go.transform.GetComponentInChildren<PackedSprite>().Hide(true);
				go.transform.parent = this.transform;
				listDomination.Add(go);
			}
		}
		
	}
	
	/// <summary>
	/// Same as CausedByNode, but colors by the creature's owner and handles domination first. The
	/// counts are checked against null before use.
	/// </summary>
	private void CausedByCreature(Creature creature, PlayerEffect pe) {
		PlayerStats ps = pe.pEffect as PlayerStats;
		if(ps.domination != null && ps.domination > 0) {
			for(int i = 0; ps.domination != null && i < ps.domination; ++i) {
				GameObject go = Instantiate(gainedPrefab) as GameObject;
				go.transform.GetComponentInChildren<PackedSprite>().PlayAnim("domination", (int)creature.Owner - 1);
				go.transform.GetComponentInChildren<PackedSprite>().PauseAnim();
				go.transform.GetComponentInChildren<PackedSprite>().Hide(true);
				go.transform.parent = this.transform;
				listDomination.Add(go);
			}
		}
		
		if(ps.resources != null && ps.resources > 0) {
			for(int i = 0; ps.resources != null && i < ps.resources; ++i) {
				GameObject go = Instantiate(gainedPrefab) as GameObject;
				go.transform.GetComponentInChildren<PackedSprite>().PlayAnim("resource", (int)creature.Owner - 1);
				go.transform.GetComponentInChildren<PackedSprite>().PauseAnim();
				go.transform.GetComponentInChildren<PackedSprite>().Hide(true);
				go.transform.parent = this.transform;
				// Resources are inserted at the front, so they are shown before tokens already
				// queued.
				listResources.Insert(0,go);
			}
		}
	}
	
	/// <summary>
	/// The node sprite gets a total of 1.5s of waiting, less 0.6s for each token shown, floored at
	/// zero. With one token it waits 0.9s more; with three the sum is -0.3, so it waits 0. Each
	/// token starts at the same local point, rises 6 units over 10s, becomes visible after 0.05s
	/// and fades 1.2s later. The next token follows 0.6s after that. A later run also walks tokens
	/// from earlier runs that are still listed; destroyed ones compare equal to null and are
	/// skipped.
	/// </summary>
	private IEnumerator ShowAnimation() {
		animationCount++;
		yield return new WaitForSeconds(0.1f);
		iTweenHelper.FadeInGameObject(gameObject,0.3f,0.0f,1f,false);
		nodeAnim.PlayAnim ("play");
		nodeAnim.Hide(false);
		float totalWaitTime = 1.5f;
		for(int i = 0; i < listResources.Count; i++) {
			if (listResources[i] != null) {
				totalWaitTime -= 0.6f;
				
				listResources[i].transform.localPosition = new Vector3(0.7f,-2.3f,-0.1f);
				iTweenHelper.FadeInGameObject(listResources[i],0.5f,0f);
				iTween.MoveBy(listResources[i],new Vector3(0,6,0),10f);
				yield return new WaitForSeconds(0.05f);
				// The token may have been destroyed during the 0.05s wait.
				if (listResources[i] != null) {
					listResources[i].transform.GetComponentInChildren<PackedSprite>().Hide(false);
					StartCoroutine(DelayedFade(listResources[i],1.2f));
				}
				yield return new WaitForSeconds(0.6f);
			}
		}
		for(int i = 0; i < listDomination.Count; i++) {
			if (listDomination[i] != null) {
				totalWaitTime -= 0.6f;
			
				listDomination[i].transform.localPosition = new Vector3(0.7f,-2.3f,-0.1f);
				iTweenHelper.FadeInGameObject(listDomination[i],0.5f,0f);
				iTween.MoveBy(listDomination[i],new Vector3(0,6,0),10f);
				yield return new WaitForSeconds(0.05f);
				if (listDomination[i] != null) {
					listDomination[i].transform.GetComponentInChildren<PackedSprite>().Hide(false);
					StartCoroutine(DelayedFade(listDomination[i],1.2f));
				}
				yield return new WaitForSeconds(0.6f);
			}
		}

		if(totalWaitTime < 0) {
			totalWaitTime = 0;
		}

		yield return new WaitForSeconds(totalWaitTime);
		animationCount--;
		if(animationCount == 0) {
			iTweenHelper.FadeOutGameObject(gameObject,1.0f,0.0f,0.0f,false);
			yield return new WaitForSeconds(0.5f);
		}
		RemoveOldGOs();
	}
	
	/// <summary>
	/// Destroy waits 0.6s, which lets the 0.5s fade finish first.
	/// </summary>
	private IEnumerator DelayedFade(GameObject go, float waitTime) {
		yield return new WaitForSeconds(waitTime);
		if (go != null) {
			iTweenHelper.FadeOutGameObject(go, 0.5f, 0.0f);
			Destroy(go,0.6f);
		}
	}
	
	/// <summary>
	/// Clearing only drops the references. Each token destroys itself through DelayedFade.
	/// </summary>
	private void RemoveOldGOs() {
		if(animationCount == 0) {
			nodeAnim.Hide(true);
			listResources.Clear();
			listDomination.Clear();
		}
	}
	
	#region TUTORIAL
	
	/// <summary>
	/// Plays the node sprite when this node's type matches the requested type, then stops it after
	/// about three seconds. A stronghold deployable for player one is skipped in the listed
	/// tutorial stages, each only on its own turn.
	/// </summary>
	private void StartNodeAnimationHandler(NodeStats.NODE_TYPE type) {
		const bool TRUE = true;
		ns = node.GetActiveStats () as NodeStats;
		if (ns.type.GetValueOrDefault() == type && ns.type != null) {
			if (ns.type.GetValueOrDefault() == NodeStats.NODE_TYPE.STRONGHOLD && ns.type != null) {
				if(TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_1 && Game.Instance.TurnNumber == 5
					|| TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_2 && Game.Instance.TurnNumber == 11
					|| TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_3 && Game.Instance.TurnNumber == 7) {
					if (ns.deployableForP1.GetValueOrDefault() == TRUE && ns.deployableForP1 != null) {
						return;
					}
				}
			}
			nodeAnim.PlayAnim ("play");
			nodeAnim.Hide(false);
			StartCoroutine(DelayedStopAnim());
		}
	}
	
	private void StopNodeAnimationHandler(NodeStats.NODE_TYPE type) {
		// Only nodes of the requested type stop and hide their sprite.
		ns = node.GetActiveStats () as NodeStats;
		if (ns.type.GetValueOrDefault() == type && ns.type != null) {
			nodeAnim.StopAnim();
			nodeAnim.Hide(true);
		}
	}
	
	/// <summary>
	/// Waits 2s, fades the object out over 1s, then stops and hides the sprite.
	/// </summary>
	private IEnumerator DelayedStopAnim() {
		yield return new WaitForSeconds(2.0f);
		iTweenHelper.FadeOutGameObject(gameObject,1.0f,0.0f,0.0f,false);
		yield return new WaitForSeconds(1.0f);
		nodeAnim.StopAnim();
		nodeAnim.Hide(true);
	}
	#endregion
}
