using UnityEngine;

/// <summary>
/// The deck editor's CREATE_NEW page: it offers the free deck symbol slots, and a picked slot goes
/// to DeckEditor.SymbolForNewDeckSelected.
/// </summary>
public class NewDeckCreator : MonoBehaviour
{
	public void Initialize()
	{
		throw new System.NotImplementedException();
	}

	public void SetAllSymbolsAvailability()
	{
		throw new System.NotImplementedException();
	}
}
