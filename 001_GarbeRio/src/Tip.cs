/*
 * Shows a tooltip that points at a board element, with at most one tip of each TIP_ID on screen.
 * _CreateTip makes it from the Support/Tip resource and records the target and id. Start then
 * places the body and arrow, fills in localized text with highlight and default colors, and sizes
 * the background to the text. Any pointer press that UIManager reports dismisses the tip, which
 * hides its children at once and destroys the object 0.1 s later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Tip : MonoBehaviour
{
    public enum TIP_ID
    {
        DOMINATION_PLAYER,
        DOMINATION_OPPONENT,
        STRONGHOLD_PLAYER,
        STRONGHOLD_OPPONENT,
        RESOURCE_LOCATION,
        DEPLOYMENT_LOCATION,
        RESOURCES_PLAYER,
        RESOURCES_OPPONENT,
        DECK_PLAYER,
        DECK_OPPONENT,
        DISCARD_PLAYER,
        DISCARD_OPPONENT,
        TURN_MARKER,
    }

    public PackedSprite bgTop;
    public PackedSprite bgMiddle;
    public PackedSprite bgBottom;
    public SimpleSprite bgArrow;

    public SpriteText tipText;

    private Vector3 pointingTo;
    private TIP_ID tip;

    /// <summary>
    /// Nothing in this class reads or assigns it.
    /// </summary>
    private static List<string> highlightWords;

    private static Color defaultColor = Color.white;
    private static Color highlightColor = new Color( 144f/255f, 212f/255f, 227f/255f );

    /// <summary>
    /// Translation ids, one for each TIP_ID, passed to Translations.GetString.
    /// </summary>
    private static int dominationPlayer = 1307;
    private static int dominationOpponent = 1308;
    private static int strongholdPlayer = 1309;
    private static int strongholdOpponent = 1310;
    private static int resourceLocation = 1311;
    private static int deploymentLocation = 1312;
    private static int resourcesPlayer = 1313;
    private static int resourcesOpponent = 1314;
    private static int deckPlayer = 1315;
    private static int deckOpponent = 1316;
    private static int discardPlayer = 1317;
    private static int discardOpponent = 1318;
    private static int turnMarker = 1319;
    
    public static Tip _CreateTip(TIP_ID id, Vector3 pointingTo)
    {
		// Returns null, making nothing, when any Tip object already has this id.
		foreach(Tip t in FindObjectsOfType<Tip>())
		{
			if(t.tip == id)
			{
				return null;
			}
		}


        GameObject tooltipObject = (GameObject)Instantiate(Resources.Load("Support/Tip"), Vector3.zero, Quaternion.identity);
        // Moves the new tip 19 units along negative z from the origin; position is set later in
        // Start.
        tooltipObject.transform.position += new Vector3(0,0,-19);
        Tip tip = tooltipObject.GetComponent<Tip>();
        tip.tip = id;
        tip.pointingTo = pointingTo;
		return tip;
    }

	// Use this for initialization
	void Start () 
	{
        SetPosition(pointingTo);
        SetText(tip);
		// Registered here and removed in OnDisable, so a disabled tip no longer reacts to presses.
		UIManager.instance.AddMouseTouchPtrListener(PointerInfoDelegate);
	}

	void OnDisable()
	{
		if(UIManager.instance != null)
		{
			UIManager.instance.RemoveMouseTouchPtrListener(PointerInfoDelegate);
		}
	}

	void PointerInfoDelegate(POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
		{
			Dismiss();
		}
	}

    void SetPosition(Vector3 pointingTo)
    {
        // Scales the body's x by 0.38 while the arrow keeps the exact target x: for a target at x
        // = 10 the body sits at 3.8 and the arrow at 10. The body is placed 2 units below the
        // target.
        gameObject.transform.position = new Vector3(pointingTo.x * 0.38f, pointingTo.y - 2, transform.position.z);
        bgArrow.transform.position = new Vector3(pointingTo.x, bgArrow.transform.position.y, bgArrow.transform.position.z);
    }

    void SetText(TIP_ID id)
    {
        string text = GetTextFromID(id);
        tipText.Text = text;
        SetHeight();
    }

    /// <summary>
    /// Height is the text's top-to-bottom extent plus 0.8 padding; text 3 units tall gives 3.8. The
    /// middle hangs from local y 0 by its upper edge, and the bottom is placed at -3.8 so it meets
    /// the middle's lower edge. The collider covers the middle with 0.5 extra on each axis.
    /// </summary>
    void SetHeight()
    {
        float height = tipText.TopLeft.y - tipText.BottomRight.y;
        height += 0.8f;
        bgMiddle.Setup(bgMiddle.width, height);
        bgMiddle.SetAnchor( SpriteRoot.ANCHOR_METHOD.UPPER_CENTER);
        bgMiddle.transform.localPosition = new Vector3(0, 0, bgMiddle.transform.localPosition.z);
        bgBottom.SetAnchor(SpriteRoot.ANCHOR_METHOD.BOTTOM_CENTER);
        bgBottom.transform.localPosition = new Vector3(0, -height, bgBottom.transform.localPosition.z);
        BoxCollider cc = collider as BoxCollider;
        if (cc != null)
        {
            cc.size = new Vector3(bgMiddle.width + 0.5f, bgMiddle.height + 0.5f, 0);
            cc.center = new Vector3(0, bgMiddle.GetCenterPoint().y, 0);
        }
    }

    public void Dismiss()
    {
		if(transform == null)
			return;

		// Hiding the children makes the tip vanish right away; the object itself lives until the
		// coroutine ends.
		foreach(Transform child in transform)
		{
			if(child == transform)
				continue;

			child.gameObject.SetActive(false);
		}
		StartCoroutine(DestroyWithDelay());
    }

    IEnumerator DestroyWithDelay()
    {
        yield return new WaitForSeconds(0.1f);
		if(gameObject != null)
        	Destroy(gameObject);
    }

    string GetTextFromID(TIP_ID id)
    {
        // Kept only when id matches no case, as a cast number outside the enum would; each of the
        // 13 named values has a case.
        string text = defaultColor.ToString();
        switch (id)
        {
            case TIP_ID.STRONGHOLD_PLAYER:
                // Each translated string gets the highlight color and then the default color as
                // its two format arguments.
                text = Translations.GetString(strongholdPlayer, highlightColor.ToString(), defaultColor.ToString());
                break;
            case TIP_ID.STRONGHOLD_OPPONENT:
                text = Translations.GetString(strongholdOpponent, highlightColor.ToString(), defaultColor.ToString());
                break;
            case TIP_ID.DOMINATION_PLAYER:
                text = Translations.GetString(dominationPlayer, highlightColor.ToString(), defaultColor.ToString());
                break;
            case TIP_ID.DOMINATION_OPPONENT:
                text = Translations.GetString(dominationOpponent, highlightColor.ToString(), defaultColor.ToString());
                break;
            case TIP_ID.RESOURCE_LOCATION:
                text = Translations.GetString(resourceLocation, highlightColor.ToString(), defaultColor.ToString());
                break;
            case TIP_ID.DEPLOYMENT_LOCATION:
                text = Translations.GetString(deploymentLocation, highlightColor.ToString(), defaultColor.ToString());
                break;
            case TIP_ID.RESOURCES_PLAYER:
                text = Translations.GetString(resourcesPlayer, highlightColor.ToString(), defaultColor.ToString());
                break;
            case TIP_ID.RESOURCES_OPPONENT:
                text = Translations.GetString(resourcesOpponent, highlightColor.ToString(), defaultColor.ToString());
                break;
            case TIP_ID.DECK_PLAYER:
                text = Translations.GetString(deckPlayer, highlightColor.ToString(), defaultColor.ToString());
                break;
            case TIP_ID.DECK_OPPONENT:
                text = Translations.GetString(deckOpponent, highlightColor.ToString(), defaultColor.ToString());
                break;
            case TIP_ID.DISCARD_PLAYER:
                text = Translations.GetString(discardPlayer, highlightColor.ToString(), defaultColor.ToString());
                break;
            case TIP_ID.DISCARD_OPPONENT:
                text = Translations.GetString(discardOpponent, highlightColor.ToString(), defaultColor.ToString());
                break;
            case TIP_ID.TURN_MARKER:
                text = Translations.GetString(turnMarker, highlightColor.ToString(), defaultColor.ToString());
                break;
        }

        return text;
    }
}
