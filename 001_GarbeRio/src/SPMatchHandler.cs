/*
 * Starts an offline game for a save slot when SynchronizeDeck is called; the slot is stored before
 * Start runs because Start reads it.
 */
using UnityEngine;

public class SPMatchHandler : DeckSelectHandler
{
	int saveSlot;

	public SPMatchHandler(System.Action delStarting, System.Action<string> delStatusUpdate, System.Action delCancelled, System.Action<string> delError)
		: base(delStarting, delStatusUpdate, delCancelled, delError)
	{
	
	}

	protected override void Start ()
	{
		GridTest.StartOfflineGame(false, saveSlot);
	}

	public override void SynchronizeDeck (int saveSlot)
	{
		this.saveSlot = saveSlot;
		Start();
	}
}
