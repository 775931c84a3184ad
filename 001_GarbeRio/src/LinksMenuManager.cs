/*
 * On start, looks up the link buttons under the Main child, enables the five web and social
 * buttons, and removes the GameCircle button. SetMenuItemState is public and static, so any code
 * can toggle a button's state and text colour.
 */
using UnityEngine;

public class LinksMenuManager : MonoBehaviour
{
	public UIPanelManager panelManager;

	private UIButton websiteButton, forumButton, facebookButton, googlePlusButton, twitterButton, gameCircleButton; 
		
	void Start()
	{
		Debug.Log("Start");
		
		websiteButton = transform.FindChild("Main/WebsiteButton").GetComponent<UIButton>();
		forumButton = transform.FindChild("Main/ForumButton").GetComponent<UIButton>();
		facebookButton = transform.FindChild("Main/FacebookButton").GetComponent<UIButton>();	
		googlePlusButton = transform.FindChild("Main/GooglePlusButton").GetComponent<UIButton>();
		twitterButton = transform.FindChild("Main/TwitterButton").GetComponent<UIButton>();
		gameCircleButton = transform.FindChild("Main/GameCircleButton").GetComponent<UIButton>();
		
		SetMenuItemState(websiteButton, true);
		SetMenuItemState(forumButton, true);
		SetMenuItemState(facebookButton, true);
		SetMenuItemState(googlePlusButton, true);
        SetMenuItemState(twitterButton, true);
		
		Destroy(gameCircleButton.gameObject);
	}
	
    public static void SetMenuItemState(UIButton item, bool enabled)
	{
		// Enabled buttons get white text and disabled ones grey. A button without a SpriteText
		// child only changes its control state.
		item.SetControlState(enabled ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED);
			
		SpriteText txt = item.gameObject.GetComponentInChildren<SpriteText>();
		if (txt != null)
			txt.SetColor(enabled ? Color.white : Color.gray);
	}
}
