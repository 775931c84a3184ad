/*
 * Runs the panel shown before a match. BringIn with arguments builds both player panels and sets
 * up the result screen's heroes. Then, unless TutorialManager.GameStarted, the panel moves on
 * screen and fades in. The first show may hide itself after autoHideTime, and Hide fades it and
 * the menu out and raises matchIntroViewShown. Input is locked in Awake and unlocked once the
 * first fade-in ends. The showInProgress and dismissInProgress flags keep a show and a hide from
 * overlapping.
 */
using UnityEngine;
using System.Collections;
using GarbeRio.GameEngine;

public class MatchIntroView : MonoBehaviour
{
	public GameObject matchIntroPlayerInfoPrefab;
	public float fadeTime; // animation for showing the panel quickly fades from transparent to opaque and then starts waiting
	public float autoHideTime; // after this time (in seconds) the panel with automatically start the hiding process
	
	private bool initialized;
	
	Transform localParent;
	Transform opponentParent;

	MenuHandler mh;
	ResultScreen rs;
	
	private bool firstTime = true;

	public static event System.Action matchIntroViewShown;

	private Vector3 hiddenPosition;
	private Vector3 visiblePosition;
	
	private bool showInProgress = false;
	private bool dismissInProgress = false;
	private bool dismiss = false;
	private bool eventFired = false;
	[SerializeField] private UIButton friendButton;
	private string opponentsName;
	
	void Awake()
	{
		localParent = transform.FindChild("LocalHero");
		opponentParent = transform.FindChild("OpponentHero");
		
		// The hidden spot moves the panel left by twice the camera's orthographic size. Its y and
		// z are kept.
		hiddenPosition = new Vector3(-Camera.main.orthographicSize * 2, gameObject.transform.position.y, gameObject.transform.position.z);
		visiblePosition = new Vector3(0, 0, Camera.main.transform.position.z+25);
		
		var button = GetComponent<UIButton>();
		button.methodToInvoke = "Dismiss";
		button.scriptWithMethodToInvoke = this;
		
		// Input stays locked until FadeInFinished runs for the first time.
		UIManager.instance.LockInput();
	}
	
	public void BringIn()
	{
		// We are expecting it to be initialized based on our intended order of instantiation, Unity should log this error if not..
		if (!initialized) { Debug.LogError("Intro screen not initialized"); return; }
		
		StartCoroutine(Show());
		// The add-friend button appears only in remote games, and only if the opponent is not in
		// the friends list already.
		UpdateButton(friendButton, Game.Instance.Type == Game.GameType.REMOTE);
	
		if (Game.Instance.Type != Game.GameType.REMOTE) { return; }
		foreach (var friend in FriendsOverlay.Get_friends)
		{
			// opponentsName is stored in lower case, so usernames are lowered before the compare.
			if (friend.username.ToLower() == opponentsName)
			{
				UpdateButton(friendButton, false);
				break;
			}
		}
	}
	
	public void BringIn(int localHeroId, string localPlayerName, int localPlayerRating, int opponentHeroId, string opponentPlayerName, int opponentPlayerRating, bool sp)
	{
		if (localPlayerName == null)
		{
			// Null names become empty, since both names are later upper- or lower-cased.
			localPlayerName = string.Empty;
		}

		if (opponentPlayerName == null)
		{
			opponentPlayerName = string.Empty;
		}

		mh = transform.parent.GetComponentInChildren<MenuHandler>();

		GameObject localHeroGo = Instantiate(matchIntroPlayerInfoPrefab) as GameObject;
		localHeroGo.transform.parent = localParent;
		localHeroGo.transform.localPosition = Vector3.zero;
		MatchIntroPlayerInfo localHero = localHeroGo.GetComponent<MatchIntroPlayerInfo>();
		localHero.Initialize(localHeroId, localPlayerName, localPlayerRating);
		
		GameObject opponentHeroGo = Instantiate(matchIntroPlayerInfoPrefab) as GameObject;
		opponentHeroGo.transform.parent = opponentParent;
		opponentHeroGo.transform.localPosition = Vector3.zero;
		MatchIntroPlayerInfo opponentHero = opponentHeroGo.GetComponent<MatchIntroPlayerInfo>();
		opponentHero.Initialize(opponentHeroId, opponentPlayerName, opponentPlayerRating);

		// Stored before the single-player swap below, so the friend checks always use the real
		// player name.
		opponentsName = opponentPlayerName.ToLower();
		UpdateButton(friendButton, false);

		if (sp)
		{
			// In single player, the name passed to the result screen is replaced with the opponent
			// hero's translated name.
			opponentPlayerName =
				Translations.GetString(CardManager.GetReferenceCard(opponentHeroId).NameKey);
		}

		// also initialize result
		rs = GameObject.Find("ResultScreen(Clone)").transform.GetComponentInChildren<ResultScreen>();
		rs.InitializeHeroes(matchIntroPlayerInfoPrefab, localHeroId, localPlayerName, opponentHeroId, opponentPlayerName, opponentPlayerRating);

		if (!TutorialManager.GameStarted)
		{
			StartCoroutine(Show());
		}
		else
		{
			// When TutorialManager.GameStarted is set, the panel is not shown. Listeners are still
			// told after 0.5 s.
			Invoke("FireEvent", 0.5f);
		}
		
		initialized = true;
	}
	
	public void Dismiss()
	{
		// Calls made during a show or hide are dropped, so a tap during the fade-in does nothing.
		if (dismissInProgress || showInProgress) return;
		
		dismissInProgress = true;
		
		StartCoroutine(Hide());
	}
	
	public void FastDismiss()
	{
		if (dismissInProgress || showInProgress) return;
		
		dismissInProgress = true;
		
		CancelInvoke();
		iTween.Stop(gameObject);
		// Jumps straight off screen without fading. It does not fire matchIntroViewShown or unlock
		// input.
		transform.localPosition = hiddenPosition;
		dismissInProgress = false;
		dismiss = false;
	}
	
	private IEnumerator Show()
	{
		if (showInProgress || dismissInProgress) yield break;
		showInProgress = true;
		
		iTween.Stop(gameObject);
		BroadcastMessage("SetColor", new Color(0, 0, 0, 0), SendMessageOptions.DontRequireReceiver);
		transform.localPosition = visiblePosition;
		
		// The panel hides itself only on its first showing outside the tutorial. Later showings
		// stay until dismissed.
		if (firstTime && !Customization.tutorialGameStarted) { dismiss = true; }
		
		iTweenHelper.FadeInGameObject(gameObject, fadeTime, 0f);
		
		// Clears showInProgress once the fade ends. If autoHideTime is shorter than fadeTime, the
		// auto Dismiss below is ignored.
		Invoke("FadeInFinished", fadeTime);
		
		yield return new WaitForSeconds(autoHideTime);
		
		if (dismiss)
		{
			Dismiss();
		}
	}
	
	private IEnumerator Hide()
	{
		CancelInvoke();
		iTween.Stop(gameObject);
		
		iTweenHelper.FadeOutGameObject(gameObject, fadeTime, 0f);
		
		// The menu starts fading 0.2 s after the panel, and the second wait brings the total to
		// fadeTime before the panel is moved away.
		yield return new WaitForSeconds(0.2f);
			
		mh.FadeOut();
		
		yield return new WaitForSeconds(fadeTime - 0.2f);
		
		transform.localPosition = hiddenPosition;
		
		dismissInProgress = false;
		dismiss = false;

		// eventFired makes the event fire once, whichever of Hide or FireEvent gets there first.
		if (!eventFired && matchIntroViewShown != null)
		{
			matchIntroViewShown();
			eventFired = true;
		}
	}
	
	private void FadeInFinished()
	{
		if (firstTime)
		{
			UIManager.instance.UnlockInput(false);
			firstTime = false;
		}
		
		showInProgress = false;
	}
	
	private void FireEvent()
	{
		if (!eventFired && matchIntroViewShown != null)
		{
			matchIntroViewShown();
			eventFired = true;
		}
	}
	
	public void AddFriendInGame()
	{
		GlobalUIController.playSoundEffect();
		
		string friendName = opponentsName.ToLower();
		string playerName = MainSupport.playerNick.ToLower();
		
		// The player can't add themselves as a friend, and an empty name sends nothing.
		if (friendName == playerName)
		{
			Debug.LogError("Invalid username");
			return;
		}

		if (!string.IsNullOrEmpty(friendName))
		{
			Debug.LogError("Sending AddFriend message with parameter: " + friendName);
			MessageCreator._AddFriend(new DelegateAddFriend(AddFriendReply), friendName);
		}
	}
	
	private void AddFriendReply(string error, GarbeRio.Extraordinaries.Server.FriendInformation friend)
	{
		// Instead of going to message here we just remove Add Friend button
		if (string.IsNullOrEmpty(error))
		{
			// The button is hidden only when the reply has no error.
			UpdateButton(friendButton, false);
		}
	}
	
	private void UpdateButton(UIButton button, bool enabled)
	{
		if (button != null)
		{
			button.gameObject.SetActive(enabled);
		}
	}
}
