using UnityEngine;
using GarbeRio.GameEngine;

/// <summary>
/// Shows the influence and cards of rewards the player has not seen yet; the cards come up one after
/// another in the reward card viewer, and the close button dismisses the popup.
/// </summary>
public class RewardPopup : MonoBehaviour
{
	[SerializeField]
	private SpriteText _influenceText;

	[SerializeField]
	private UIButton _closeButton;

	private int influence = 0;

	public static RewardPopup _Create()
	{
		GameObject go = Instantiate(Resources.Load("RewardPopup")) as GameObject;
		return go.GetComponent<RewardPopup>();
	}

	void Awake()
	{
		_closeButton.AddValueChangedDelegate(Close);
		_influenceText.Text = string.Empty;
	}

	public void AddInfluence(int influence)
	{
		this.influence += influence;
		_influenceText.Text = this.influence + " ~";
	}

	public void AddCard(int cardId)
	{
		XPManager.Instance.RewardCardViewer.BringIn(CardManager.GetCopyOfCard(cardId), true);
		XPManager.Instance.RewardCardViewer.SetYourReward(true);
	}

	private void Close(IUIObject obj)
	{
		GlobalUIController.playSoundEffect();
		Destroy(gameObject);
	}
}
