using UnityEngine;


public class KeyboardInput : MonoBehaviour
{
	public static bool allowInput = true;

	void Update()
	{
		// GetKeyUp fires once per release, so holding Escape steps back only one level.
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			// don't escape if there is input be turned off
			if (!allowInput)
			{
				Debug.Log("Input is disabled");
				return;
			}

			// generically dissmiss any popup
			IfZoomedCardReward[] cardRewards = FindObjectsOfType(typeof(IfZoomedCardReward)) as IfZoomedCardReward[];
			LevelUpView[] levelUps = FindObjectsOfType(typeof(LevelUpView)) as LevelUpView[];
			MenuHandler[] pauseMenu = FindObjectsOfType(typeof(MenuHandler)) as MenuHandler[];
			SimplePopup[] popups = FindObjectsOfType(typeof(SimplePopup)) as SimplePopup[];
			LoaderIcon[] loaderIcon = FindObjectsOfType(typeof(LoaderIcon)) as LoaderIcon[];

			// dismiss front most popup
			if (Dismiss(popups)) return;
			// Any LoaderIcon in the scene consumes the key. If it has no cancel delegate, nothing
			// closes, which keeps Back from leaving a screen mid-load.
			if (Dismiss(loaderIcon)) return;

			// special handling for modal sliding menus
			// this is there because we disable buttons during state transitions in order to prevent the player from spam
			// hitting the same button.  This causes several modals to pop back instantly.
			if (DeckSelection.Visible && DeckSelection.DeckSelectionView != null)
			{
				DeckSelection.Hide(false);
				return;
			}

			if (ProfileCard.Visible)
			{
				ProfileCard.Instance.Hide();
				return;
			}

			if (FriendsOverlay.Visible)
			{
				FriendsOverlay.Instance.Hide();
				return;
			}

			if (Dismiss(cardRewards)) return;
			if (Dismiss(levelUps)) return;

			// if the ZoomedCardView is visible, simulate a dismiss from a dialog
			if (ZoomedCardView.Visible)
			{
				ZoomedCardView.Instance.Dismiss();
				return;
			}

			// Only the first MenuHandler found is checked, and only in PAUSEMENU state.
			if (pauseMenu.Length>0 && pauseMenu[0].CurrentState == MenuHandler.GAMEMENU_STATES.PAUSEMENU)
			{
				pauseMenu[0].Dismiss();
				return;
			}

			// if we got this far, we are in one of the main states
			switch (StateMachine.currentState)
			{
				case STATES.LoginScreen:
				{
					RecoverPassword r = FindObjectOfType(typeof(RecoverPassword)) as RecoverPassword;
					if (r != null && r.gameObject.activeSelf)
					{
						r.gameObject.SetActive(false);
						return;
					}
					break;
				}
				case STATES.MainMenu:
				{
					MainMenuManager m = FindObjectOfType(typeof(MainMenuManager)) as MainMenuManager;
					if (m != null && m.IsShowingSubMenu)
					{
						m.ShowMainMenu();
						return;
					}
					break;
				}
				case STATES.DeckManagement:
				{
					if (DeckEditor.Instance.SubState == DeckEditor.SUB_STATE.EDITING)
					{
						// if we are showing a subconfirm dialog in the deck manager, we close it instead
						if ((DeckEditor.Instance.ExitMenuActive || DeckEditor.Instance.TrashMenuActive))
						{
							DeckEditor.Instance.HideConfirmMenus();
							return;
						}
					}
					break;
				}
			}
			Debug.Log("*** BACK ***");
			// Reached only when no popup, overlay or sub-menu consumed the key.
			StateMachine.Trigger(SM_EVENTS.Back);
		}
	}

	/// <summary>
	/// Returns true whenever the array is non-empty, even if no element implements IDismissable.
	/// Finding such an object is enough to swallow the key press.
	/// </summary>
	public bool Dismiss(object[] objs)
	{
		if (objs.Length > 0)
		{
			foreach (object o in objs)
			{
				if (o is IDismissable)
				{
					(o as IDismissable).IDismissable_Dismiss(0);
				}
			}
			return true;
		}

		return false;
	}
}
