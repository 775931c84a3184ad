using UnityEngine;

/// <summary>
/// The deck editor's CREATE_NEW page: it offers the free deck symbol slots, and a picked slot goes
/// to DeckEditor.SymbolForNewDeckSelected.
/// </summary>
public class NewDeckCreator : MonoBehaviour
{
	// One button a deck symbol; its place among them is the save slot it stands for.
	private UIButton[] symbolButtons;

	public void Initialize()
	{
		symbolButtons = GetComponentsInChildren<UIButton>(true);
		for (int i = 0; i < symbolButtons.Length; i++)
		{
			symbolButtons[i].data = i;
			symbolButtons[i].AddValueChangedDelegate(SymbolPressed);
		}
		SetAllSymbolsAvailability();
	}

	/// <summary>
	/// A symbol whose slot holds a deck is taken and can't be picked.
	/// </summary>
	public void SetAllSymbolsAvailability()
	{
		for (int i = 0; i < symbolButtons.Length; i++)
		{
			bool free = CardStorage.Instance.GetDeck(i) == null;
			symbolButtons[i].SetControlState(free ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED);
		}
	}

	private void SymbolPressed(IUIObject obj)
	{
		GlobalUIController.playSoundEffect();
		DeckEditor.Instance.SymbolForNewDeckSelected((int)((UIButton)obj).data);
	}
}
