using UnityEngine;

/// <summary>
/// The count shown on a card's ring in the deck editor.
/// </summary>
public class DeckEditorCardCount : MonoBehaviour
{
	public SpriteText countText;

	public void UpdateCount(int cardClass, int count, bool onlyNumber)
	{
		countText.Text = count.ToString();
	}
}
