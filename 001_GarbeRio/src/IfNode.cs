/*
 * Drives the visuals and input of one board node. SetNode caches the child sprites and targeting
 * components and must run before Start, because Start tints baseImage and every later handler uses
 * those cached children. Start subscribes to UI mode changes, to the match intro and, in the
 * tutorial, to the particle events; OnDisable removes those subscriptions. Every FixedUpdate
 * redraws the base sprite and resource indicator from the node's active stats, and each UI mode
 * change switches the targeting highlights. Drops and clicks on the node are passed to
 * MainGameUIController and PlayController.
 */
using UnityEngine;
using System.Collections.Generic;

using GarbeRio.GameEngine;

/// <summary>
/// Node visuals controller.
/// </summary>
public class IfNode : MonoBehaviour
{
    /// <summary>
    /// The node instance.
    /// </summary>
    public Node node;

    /// <summary>
    /// Test effect, if you need to test something or have a good laugh.
    /// </summary>
    public GameObject testEffect;

    /// <summary>
    /// The intro first shifts the node back by this offset, then tweens it forward by the same
    /// amount, so it ends where it started.
    /// </summary>
    public Vector3 startMotionDistance;
    /// <summary>
    /// Duration in seconds of the intro move tween.
    /// </summary>
    public float startMotionTime;
    /// <summary>
    /// Fade-in duration shared by the base image, shadow and resource number.
    /// </summary>
    public float startFadeInTime;

    /// <summary>
    /// This and the next five references stay null until SetNode finds them among the node's
    /// children.
    /// </summary>
    private PackedSprite baseImage;
    private IfTargeting movementTargeting;
    private PackedSprite resourceNumber;
    private PackedSprite shadow;
    private IfTargeting spellTargeting;
    private IfUnitChosen unitChosen;

    /// <summary>
    /// Records whether Start subscribed to the tutorial particle events, so OnDisable removes only
    /// subscriptions that were added.
    /// </summary>
    private bool isTutorial;

    /// <summary>
    /// Initialize this instance.
    /// </summary>
    private void Start()
    {
        // The tutorial state is read once, here, so a node only gets the particle handlers if the
        // tutorial is running when it starts.
        if (TutorialManager.GameStarted)
        {
            TutorialUIController.ShowTutorialParticlesEvent += ShowTutorialParticlesHandler;
            TutorialUIController.HideTutorialParticlesEvent += HideTutorialParticlesHandler;
            isTutorial = true;
        }

        // These are static events, so they are removed in OnDisable to stop them calling into a
        // disabled node.
        MainGameUIController.UIModeChanged += HandleUIModeChanged;
        MatchIntroView.matchIntroViewShown += GameStartAnimation;

        // The base image starts fully transparent; GameStartAnimation fades it in when the match
        // intro is shown.
        baseImage.SetColor(Color.clear);
    }

    /// <summary>
    /// Called when game object gets disabled
    /// </summary>
    private void OnDisable()
    {
        // Only unsubscribes from the tutorial events that Start added, then clears the flag.
        if (isTutorial)
        {
            TutorialUIController.ShowTutorialParticlesEvent -= ShowTutorialParticlesHandler;
            TutorialUIController.HideTutorialParticlesEvent -= HideTutorialParticlesHandler;
            isTutorial = false;
        }

        MainGameUIController.UIModeChanged -= HandleUIModeChanged;
        MatchIntroView.matchIntroViewShown -= GameStartAnimation;
    }

    /// <summary>
    /// Handles a card dropped on this node. If the dropped creature is the chosen sacrifice of the
    /// selected card's ability, that ability is fired at this node. Any other creature is deployed
    /// here. A spell fires its own ability at this node. Other card types do nothing.
    /// </summary>
    public void OnEZDragDrop(EZDragDropParams parms)
    {
        if (parms.evt == EZDragDropEvent.Dropped)
        {
            IfCard card = parms.dragObj.gameObject.GetComponent<IfCard>();

            if (card != null)
            {
                // Set to true only when the play succeeds; nothing is marked handled otherwise.
                bool f = false;
                Card c = card.Card;

                //kreature
                if (c is Creature)
                {
                    if(MainGameUIController.Instance.SelectedCard() != null && 
                        MainGameUIController.Instance.SelectedCard().Ability != null &&
                        MainGameUIController.Instance.SelectedCard().Ability.chosenSacrifice != null &&
                        c == MainGameUIController.Instance.SelectedCard().Ability.chosenSacrifice)
                    {
                        List<Node> path = new List<Node>();
                        path.Add(node);

                        // The ability fired here belongs to the selected card, not to the dragged
                        // creature c.
                        f = PlayController.Instance.ActivateAbilityWithTargetNode(Game.Instance.LocalPlayerID, MainGameUIController.Instance.SelectedCard(), node);
                    }
                    else
                    {
                        f = MainGameUIController.Instance.PlayCreatureTo(node);
                    }
                }
                else if (c is Spell)
                {
                    f = PlayController.Instance.ActivateAbilityWithTargetNode(Game.Instance.LocalPlayerID, c, node);
                }

                if (f == true)
                {
                    // Marks the drop as consumed and then clears every selection, but only after a
                    // successful play.
                    parms.dragObj.DropHandled = true;

                    MainGameUIController.Instance.DeselectAll();
                }
            }
        }
    }

    /// <summary>
    /// Starts the intro wave. The delay is 0.2 s times the node's distance to the nearer
    /// stronghold. Example: 3 steps from P1's stronghold and 5 from P2's gives dist 3 and a 0.6 s
    /// delay, so nodes next to either stronghold appear first.
    /// </summary>
    private void GameStartAnimation()
    {
        Vector3 startMovement = startMotionDistance;
        // Negating the offset moves the node back; the MoveBy below then adds startMotionDistance
        // to return it.
        startMovement.Scale(new Vector3(-1, -1, -1));
        this.gameObject.transform.Translate(startMovement);

        int p1Dist = node.Grid.GetDistanceBetweenNodes(node, Game.Instance.Players[0].Stronghold);
        int p2Dist = node.Grid.GetDistanceBetweenNodes(node, Game.Instance.Players[1].Stronghold);
        
        // Keeps the smaller of the two distances.
        int dist = p1Dist;

        if (p2Dist < p1Dist)
        {
            dist = p2Dist;
        }

        // All three sprites use the same delay as the move, so the fade and the motion begin
        // together.
        iTweenHelper.FadeInGameObject(baseImage.gameObject, startFadeInTime, dist * 0.2f);
        iTweenHelper.FadeInGameObject(shadow.gameObject, startFadeInTime, dist * 0.2f);
        iTweenHelper.FadeInGameObject(resourceNumber.gameObject, startFadeInTime, dist * 0.2f);

        //Motion animation
        iTween.MoveBy(this.gameObject, iTween.Hash("amount", startMotionDistance, "time", startMotionTime, "delay", 0.2f * dist, "easetype", iTween.EaseType.linear));
    }

    /// <summary>
    /// Finds the children by exact name; if any child is missing, reading .gameObject throws. It
    /// must be called before Start, which uses baseImage.
    /// </summary>
    public void SetNode(Node n)
    {
        baseImage = this.gameObject.transform.FindChild("Base image").gameObject.GetComponent<PackedSprite>();
        movementTargeting = this.gameObject.transform.FindChild("Movement targeting").gameObject.GetComponent<IfTargeting>();
        spellTargeting = this.gameObject.transform.FindChild("Spell targeting").gameObject.GetComponent<IfTargeting>();
        resourceNumber = this.gameObject.transform.FindChild("Resource number").gameObject.GetComponent<PackedSprite>();
        shadow = this.gameObject.transform.FindChild("Shadow").gameObject.GetComponent<PackedSprite>();
        unitChosen = this.gameObject.transform.FindChild("Unit chosen").gameObject.GetComponent<IfUnitChosen>();

        node = n;

        if (CHEATS.DisableNodeGridShadows)
        {
            // Only the PackedSprite component is destroyed; the Shadow child object stays in
            // place.
            Destroy(shadow);
        }
    }

    /// <summary>
    /// Handles the changing UI mode
    /// </summary>
    /// <param name="newMode">New mode</param>
    /// <param name="oldMode">Old mode</param>
    private void HandleUIModeChanged(MainGameUIController.UI_MODE newMode, MainGameUIController.UI_MODE oldMode)
    {
        // Every mode change clears the old highlights first, so only those for the new mode are
        // shown.
        turnOffEffects();

        // In the tutorial, CARD_INSPECT and UNIT_DEPLOY follow the tutorial's rules and return
        // early. All other modes fall through to the general switch below.
        if (TutorialManager.GameStarted == true)
        {
            switch (newMode)
            {
                case MainGameUIController.UI_MODE.CARD_INSPECT:
                    Creature creature = MainGameUIController.Instance.SelectedCard() as Creature;

                    // The highlight follows the tutorial's allowed targets instead of
                    // Customization.CanEnterNode. Otherwise, the node that holds the selected
                    // creature is marked, unless that creature is a device.
                    if (TutorialUIController.Instance.IsValidMovementTargetForCreature(node))
                    {
                        movementTargeting.StartAnimation();
                    }
                    else if (node.Card != null && creature == node.Card && creature.deployment != Creature.DEPLOYMENT_STYLE.DEVICE)
                    {
                        unitChosen.SetVisible(true);
                    }
                    return;
                case MainGameUIController.UI_MODE.UNIT_DEPLOY:

                    creature = MainGameUIController.Instance.SelectedCard() as Creature;

                    // The node must be empty and the card playable this turn before the tutorial's
                    // own deploy rule is asked.
                    if (node.Card == null && Customization.CanHandCardBePlayed(Game.Instance, creature, Game.Instance.PlayerIDWithTurn))
                    {
                        if (TutorialUIController.Instance.CanDeployToNode(Game.Instance.PlayerIDWithTurn, creature, node))
                        {
                            movementTargeting.StartAnimation();
                        }
                    }
                    return;
            }
        }

        switch (newMode)
        {
            case MainGameUIController.UI_MODE.NEUTRAL_NODE_SELECTION:
            case MainGameUIController.UI_MODE.FRIENDLY_NODE_SELECTION:
            case MainGameUIController.UI_MODE.ALL_FRIENDLY_NODES_SELECTION:
            case MainGameUIController.UI_MODE.ANY_NODE_SELECTION:

                // AbilityCard is used without a null check, so these modes rely on it being set. A
                // node is lit only if it is a valid target for that card's owner.
                Card nc = MainGameUIController.Instance.AbilityCard;

                if (!Customization.ValidateAbilityTarget(Game.Instance, nc.Owner, nc, node))
                {
                    break;
                }

                movementTargeting.StartAnimation();
				break;
            case MainGameUIController.UI_MODE.SACRIFICE_ADJ_EMPTY_NODE_SELECTION:
            case MainGameUIController.UI_MODE.ADJACENT_EMPTY_NODE:
            case MainGameUIController.UI_MODE.ADJACENT_NODE_OR_ENEMY_CREATURE:
            case MainGameUIController.UI_MODE.ADJACENT_NODE_OR_ANY_CREATURE:

                // Same check for the adjacency modes; both groups use movementTargeting, not
                // spellTargeting.
                Card ac = MainGameUIController.Instance.AbilityCard;

                if (!Customization.ValidateAbilityTarget(Game.Instance, ac.Owner, ac, node))
                {
                    break;
                }

                movementTargeting.StartAnimation();
				break;
			
            case MainGameUIController.UI_MODE.CARD_INSPECT:
                // Highlights only for a creature owned by the local player. A null result or an
                // opponent's creature shows nothing.
                Creature creature = MainGameUIController.Instance.SelectedCard() as Creature;
                if (creature != null && creature.Owner == Game.Instance.LocalPlayerID)
                {
                    if (Customization.CanEnterNode(creature, node) == true)
                    {
                        movementTargeting.StartAnimation();
                    }
                    else if (creature == node.Card && creature.deployment != Creature.DEPLOYMENT_STYLE.DEVICE)
                    {
                        unitChosen.SetVisible(true);
                    }
                }

                break;

            case MainGameUIController.UI_MODE.UNIT_DEPLOY:

                creature = MainGameUIController.Instance.SelectedCard() as Creature;

                Customization.DEPLOYABLE_REASON deployReason;

                // Because of &&, PlayerDeploysCreature is called only when CanDeployToNode
                // succeeds, and it gets the reason that call produced.
                if ((Customization.CanDeployToNode(Game.Instance.PlayerIDWithTurn, creature, node, out deployReason))
                    && (Customization.PlayerDeploysCreature(Game.Instance, creature.Owner, creature, node, true, deployReason)))
                {
                    movementTargeting.StartAnimation();
                }
                break;
        }
		
    }

    /// <summary>
    /// Redraws the node each physics step. It is skipped while a fight is running or while
    /// AIExtensions.OkToFireEvents is false.
    /// </summary>
    void FixedUpdate()
    {
        if (MainGameUIController.Instance.OngoingFight)
        {
            return;
        }

        if (!AIExtensions.OkToFireEvents())
        {
            return;
        }

		// p1 is the player whose colours count as friendly. It is the local player, except in
		// remote games, where it is always P1.
		Player.PLAYER_ID    p1    = Game.Instance.LocalPlayerID;
		if (Game.Instance.Type == Game.GameType.REMOTE)
			p1 = Player.PLAYER_ID.P1;

        NodeStats nodeStats = node.GetActiveStats() as NodeStats;

        // Types not listed keep the "Normal" base and a null resourceType, so the resource
        // indicator is left alone. Example: RESOURCE_2 held by the other player gives base
        // "Resource" with index 1, indicator "Resource_conquered", and index 1.
        string animName = string.Empty;
        string baseType = "Normal";

        int? resourceType = null;

        switch (nodeStats.type)
        {
            case NodeStats.NODE_TYPE.CARDS_1:
                baseType = "Card";
                animName = "Card";
                resourceType = 0;
                break;
            case NodeStats.NODE_TYPE.CARDS_2:
                baseType = "Card";
                animName = "Card";
                resourceType = 1;
                break;
            case NodeStats.NODE_TYPE.DEPLOY:
                baseType = "Deployment";
                animName = "Deployment";
                resourceType = 0;
                break;
            case NodeStats.NODE_TYPE.RESOURCE_1:
                baseType = "Resource";
                animName = "Resource";
                resourceType = 0;
                break;
            case NodeStats.NODE_TYPE.RESOURCE_2:
                baseType = "Resource";
                animName = "Resource";
                resourceType = 1;
                break;
            case NodeStats.NODE_TYPE.STRONGHOLD:
                baseType = "Stronghold";
                // The stronghold uses the "Stronghold" base animation but the "Resource" indicator
                // animation.
                animName = "Resource";
                resourceType = 1;
                break;
        }

        if (nodeStats.controlledBy == Node.NodeOwner.NEUTRAL)
        {
            animName += "_neutral";
            baseImage.PlayAnim(baseType, 2);
        }
        else if (nodeStats.controlledBy == (Node.NodeOwner)p1)
        {
            animName += "_conquered";
            baseImage.PlayAnim(baseType, 0);
        }
        else
        {
            animName += "_conquered";
            baseImage.PlayAnim(baseType, 1);
        }

        // Pausing holds the chosen frame, so the animated sprite works as a static image.
        baseImage.PauseAnim();

        Card c = node.Card;

        if (c != null)
        {
            Creature creature = c as Creature;

            // A node holding a device hides the chosen marker and returns before the resource
            // indicator is updated.
            if (creature != null && creature.deployment == Creature.DEPLOYMENT_STYLE.DEVICE)
            {
                unitChosen.SetVisible(false);
                return;
            }
        }

        //Resource indicator/stronghold heart
        if (!TutorialManager.GameStarted && resourceType.HasValue
            || (resourceType.HasValue && TutorialManager.Instance.CurrentTutorial != TutorialManager.TutorialProgress.RULES_1))
        {
                // Runs when the node type has an indicator and either the tutorial is not running
                // or its current step is not RULES_1. Hide(false) then makes the paused frame
                // visible.
                resourceNumber.PlayAnim(animName, (int)resourceType);
                resourceNumber.PauseAnim();
                resourceNumber.Hide(false);
        }
    }

    /// <summary>
    /// Stops all the active animations on this node
    /// </summary>
    private void turnOffEffects()
    {
        // Clears every highlight this component can show; HandleUIModeChanged calls it on each
        // mode change.
        spellTargeting.StopAnimation();
        movementTargeting.StopAnimation();
        unitChosen.SetVisible(false);
    }

    /// <summary>
    /// Handles the click
    /// </summary>
    public void Click()
    {
        // If selecting the node changes no UI state, the click shows a tip for the node type
        // instead, when tips are enabled. Card nodes never get a tip.
        bool stateChanged = MainGameUIController.Instance.SelectNode(node);

        if (stateChanged == false)
        {
            switch ((node.GetActiveStats() as NodeStats).type)
            {
                case NodeStats.NODE_TYPE.CARDS_1:
                case NodeStats.NODE_TYPE.CARDS_2:
                    break;
                case NodeStats.NODE_TYPE.DEPLOY:
                    if (SaveManager.GetShowTips())
                    {
                        Tip._CreateTip(Tip.TIP_ID.DEPLOYMENT_LOCATION, this.transform.position);
                    }
                    break;
                case NodeStats.NODE_TYPE.RESOURCE_1:
                case NodeStats.NODE_TYPE.RESOURCE_2:
                    if (SaveManager.GetShowTips())
                    {
                        Tip._CreateTip(Tip.TIP_ID.RESOURCE_LOCATION, this.transform.position);
                    }
                    break;
                case NodeStats.NODE_TYPE.STRONGHOLD:
                    if (SaveManager.GetShowTips())
                    {
                        // Compares owners as ints, so a stronghold gets the player tip only when
                        // its owner's value equals the local player ID.
                        if ((int)Customization.NodeOwner(node) == (int)Game.Instance.LocalPlayerID)
                            Tip._CreateTip(Tip.TIP_ID.STRONGHOLD_PLAYER, this.transform.position);
                        else
                            Tip._CreateTip(Tip.TIP_ID.STRONGHOLD_OPPONENT, this.transform.position);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Unity's overloaded == makes this true once the component is destroyed, which guards calls
    /// still arriving from the static event.
    /// </summary>
    private void ShowTutorialParticlesHandler(TutorialParticles.PARTICLE particle)
    {
        // abort if particle object is destroyed
        if (this == null)
        {
            return;
        }

        // Only resource nodes react to NODE_RESOURCE, and only strongholds react to
        // NODE_STRONGHOLD. An existing "TutorialParticles(Clone)" child means particles are
        // already shown, which stops duplicates.
        if (particle == TutorialParticles.PARTICLE.NODE_RESOURCE)
        {
            if (transform == null || gameObject == null)
            {
                return;
            }

            NodeStats nodeStats = node.GetActiveStats() as NodeStats;

            if (nodeStats.type != NodeStats.NODE_TYPE.RESOURCE_1 &&
                nodeStats.type != NodeStats.NODE_TYPE.RESOURCE_2)
            {
                return;
            }

            if (transform.FindChild("TutorialParticles(Clone)") != null)
            {
                return;
            }

            GameObject resourceNumber = transform.FindChild("Resource number").gameObject;
            // Instantiate names the copy with the "(Clone)" suffix, which is the name the
            // duplicate check and the hide handler search for.
            GameObject particles = (GameObject)Instantiate(Resources.Load("Support/TutorialParticles"));
            TutorialParticles.SetupParticles(particles.GetComponentInChildren<ParticleSystem>(), TutorialParticles.PARTICLE.NODE_RESOURCE);
            // The particles are parented before the local position is set, so the position is
            // relative to this node. They sit at the resource number, 0.1 further along z.
            particles.transform.parent = transform;
            Vector3 newPos = resourceNumber.transform.localPosition;
            newPos.z = newPos.z + 0.1f;
            particles.transform.localPosition = newPos;
        }

        if (particle == TutorialParticles.PARTICLE.NODE_STRONGHOLD)
        {
            if (transform == null || gameObject == null)
            {
                return;
            }

            NodeStats nodeStats = node.GetActiveStats() as NodeStats;

            if (nodeStats.type != NodeStats.NODE_TYPE.STRONGHOLD)
            {
                return;
            }

            if (transform.FindChild("TutorialParticles(Clone)") != null)
            {
                return;
            }

            GameObject resourceNumber = transform.FindChild("Resource number").gameObject;
            GameObject particles = (GameObject)Instantiate(Resources.Load("Support/TutorialParticles"));
            // Both branches set up the particle system with the NODE_RESOURCE style; only the
            // node-type filter differs.
            TutorialParticles.SetupParticles(particles.GetComponentInChildren<ParticleSystem>(), TutorialParticles.PARTICLE.NODE_RESOURCE);
            particles.transform.parent = transform;
            Vector3 newPos = resourceNumber.transform.localPosition;
            newPos.z = newPos.z + 0.1f;
            particles.transform.localPosition = newPos;
        }
    }
    
    /// <summary>
    /// Removes the particles that ShowTutorialParticlesHandler added, but only from nodes of the
    /// matching type.
    /// </summary>
    private void HideTutorialParticlesHandler(TutorialParticles.PARTICLE particle)
    {
        // abort if particle object is destroyed
        if (this == null)
        {
            return;
        }

        NodeStats nodeStats;

        if (particle == TutorialParticles.PARTICLE.NODE_RESOURCE)
        {
            nodeStats = node.GetActiveStats() as NodeStats;

            if (nodeStats.type != NodeStats.NODE_TYPE.RESOURCE_1 &&
                nodeStats.type != NodeStats.NODE_TYPE.RESOURCE_2)
            {
                return;
            }

            Transform particles = null;

            if (transform != null)
            {
                particles = transform.FindChild("TutorialParticles(Clone)");
            }

            if (particles != null && particles.gameObject != null)
            {
                // The particle system is stopped before its object is destroyed; a node without
                // the clone child is left unchanged.
                particles.GetComponentInChildren<ParticleSystem>().Stop();
                Destroy(particles.gameObject);
            }
        }

        if (particle == TutorialParticles.PARTICLE.NODE_STRONGHOLD)
        {
            nodeStats = node.GetActiveStats() as NodeStats;

            if (nodeStats.type != NodeStats.NODE_TYPE.STRONGHOLD)
            {
                return;
            }

            Transform particles = null;

            if (transform != null)
            {
                particles = transform.FindChild("TutorialParticles(Clone)");
            }

            if (particles != null && particles.gameObject != null)
            {
                // Same teardown for the stronghold particles.
                particles.GetComponentInChildren<ParticleSystem>().Stop();
                Destroy(particles.gameObject);
            }
        }
    }
}
