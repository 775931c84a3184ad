/*
 * Static access point for one shared deck-selection view. The view is loaded from Resources on the
 * first Show and reused afterwards, with its list reloaded on each later Show. Show and Hide slide
 * it with iTween between the camera and an off-screen spot. The back button hides it and clears
 * the friend and single-player match flags.
 */
using UnityEngine;

public class DeckSelection
{
	static GameObject _deckSelectionView;
	static DeckScrollList _deckScrollList;

	static EZValueChangedDelegate _backButtonDelegate;

	private static bool _visible;

	private static Vector3 OffPosition
	{
		get
		{
			Vector3 ret = Camera.main.transform.position;
			ret.y += Camera.main.GetComponent<iPadCameraAdjust>().PositionAdjustment();

			// Off-screen means 50 units to the right of the camera; both positions pin z to -41.
			ret.x += 50;
			ret.z = -41;

			return ret;
		}
	}

	private static Vector3 VisiblePosition
	{
		get
		{
			Vector3 ret = Camera.main.transform.position;
			ret.y += Camera.main.GetComponent<iPadCameraAdjust>().PositionAdjustment();

			ret.z = -41;

			return ret;
		}
	}

	public static GameObject DeckSelectionView { get { return _deckSelectionView; } }
	public static UIButton BackButton { get { return _deckScrollList.BackButton; } }
	public static bool Visible { get { return _visible; } }

	public static void Show(DeckSelectHandler handler, string title)
	{
		if (_deckSelectionView == null)
		{
			_deckSelectionView = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("DeckSelectionView"));
		}
		else
		{
			// A reused view drops its old handler so ReloadDeckList picks one for the current
			// mode; a newly created view loads its list in its own Start.
			_deckScrollList.SetDeckSelectionHandler(null);
			_deckScrollList.ReloadDeckList();
		}

		_visible = true;

		_deckScrollList = _deckSelectionView.GetComponentInChildren<DeckScrollList>();

		_deckSelectionView.transform.position = OffPosition;

		if (!string.IsNullOrEmpty(title))
		{
			_deckScrollList.SetHeaderText(title);
		}
		else
		{
			_deckScrollList.SetHeaderText(Translations.GetString(1149));
		}

		SetBackButtonDelegate(BackButtonPressed);

		_deckSelectionView.transform.position = OffPosition;

		// Slides in over 0.25 seconds from the off-screen position set just above.
		iTween.MoveTo(_deckSelectionView, VisiblePosition, 0.25f);
	}

	public static void Hide(bool cancel = false)
	{
		if (_deckSelectionView != null)
		{
			_visible = false;

			iTween.MoveTo(_deckSelectionView, OffPosition, 0.25f);
		}

		if (cancel)
		{
			// Clearing these flags makes the next LoadDeckList fall through to the other modes.
			FriendMatch.friendlyMatchStarted = false;
			SinglePlayerGame.gameStarted = false;
		}
	}

	/// <summary>
	/// Sets the back button callback delegate.
	/// Any previous delegate is removed.
	/// </summary>
	/// <param name="del">The new back button delegate.</param>
	public static void SetBackButtonDelegate(EZValueChangedDelegate del)
	{
		if (_backButtonDelegate != null)
		{
			_deckScrollList.BackButton.RemoveValueChangedDelegate(_backButtonDelegate);
		}

		if (del != null)
		{
			_backButtonDelegate = del;
			_deckScrollList.BackButton.SetValueChangedDelegate(_backButtonDelegate);
		}
	}

	private static void BackButtonPressed(IUIObject obj)
	{
		// Play button sound
		GlobalUIController.playSoundEffect();
		// Passing true also clears the match flags, so leaving through the back button abandons
		// the pending friend or single-player match.
		Hide(true);
	}
}
