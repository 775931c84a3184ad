/*
 * Drives the in-match menu overlay as a small state machine. A state request goes through
 * InitializeState: timeout and intro are set up directly, while result and pause run inside a fade
 * coroutine. Each setup method first resets through Uninitialize(false) when another state is
 * active. It then fills the header texts, moves the camera and border objects to the menu area and
 * starts one of two background animations. The header, the animations and the fade element are
 * hidden by moving them to hiddenPos rather than by deactivating them. FadeOut returns the camera
 * to NORMAL and resets to NONE, and TimeOutPrevented restores the menu that was open before the
 * timeout.
 */
using System;
using System.Collections;
using UnityEngine;
using GarbeRio.GameEngine;

public class MenuHandler : MonoBehaviour
{
	public enum GAMEMENU_STATES
	{
		NONE,
		TIMEOUT,
		INTRO,
		RESULT,
		PAUSEMENU
	}
	
	enum CAMERAPOS
	{
		NORMAL,
		MENU
	}
	
	enum ANIMATION
	{
		BIG,
		SMALL
	}
	
	private GAMEMENU_STATES _currentState;
	public GAMEMENU_STATES CurrentState {
		get{ return _currentState; }
		private set{ _currentState = value; }
	}
	
	/// <summary>
	/// Off-screen parking position used by the header, both background animations and the fade
	/// element while they are not shown.
	/// </summary>
	private Vector3 hiddenPos = new Vector3(-150, 300, 0);
	
	private GAMEMENU_STATES stateBeforeTimeout;
	
	public GameObject bigBackgroundAnimationGO;
	public GameObject smallBackgroundAnimationGO;
	
	private MenuBackgroundAnimation bigBackgroundAnimation;
	private MenuBackgroundAnimation smallBackgroundAnimation;
	
	public GameObject resultScreenPrefab;
	private GameObject resultScreen;
	
	private GameObject menuHeader;
	
	private GameObject fadeElement;
	
	private UIButton backButton;
	private UIButton forfeitButton;
	
	private MatchIntroView matchIntroView;
	private TimeOutView timeOutView;
	
	private Transform prefabMainCam;
	private Transform iPadBorders;
	
	/// <summary>
	/// Visible positions are captured in Start from the scene layout, so moving these objects in
	/// the scene changes where they reappear.
	/// </summary>
	private Vector3 bigBackgroundAnimVisPos;
	private Vector3 smallBackgroundAnimVisPos;
	
	private Vector3 menuHeaderVisPos;
	
	private Vector3 fadeElementVisPos;
	/// <summary>
	/// Fade element position used while the camera is at NORMAL, one unit along z from the camera's
	/// z of -50.
	/// </summary>
	private Vector3 fadeElementVisPos2 = new Vector3(0f, 0f, -49f);
	
	/// <summary>
	/// Makes FadeOut ignore calls while its coroutine is running; only the end of FadeOutRoutine
	/// clears it.
	/// </summary>
	private bool fadeOutInProgress;
	
	/// <summary>
	/// Scene objects and their visible positions are cached before Uninitialize(false) runs,
	/// because that call moves them to hiddenPos and the original positions would otherwise be
	/// lost.
	/// </summary>
	void Start()
	{
		bigBackgroundAnimation = this.bigBackgroundAnimationGO.transform.GetComponentInChildren<MenuBackgroundAnimation>();
		smallBackgroundAnimation = this.smallBackgroundAnimationGO.transform.GetComponentInChildren<MenuBackgroundAnimation>();
		
		bigBackgroundAnimVisPos = bigBackgroundAnimation.transform.position;
		smallBackgroundAnimVisPos = smallBackgroundAnimation.transform.position;
		
		prefabMainCam = GameObject.Find("Prefab Main Camera").transform;
		iPadBorders = GameObject.Find("IpadBorders").transform;
		
		matchIntroView = transform.FindChild("MatchIntroView").GetComponentInChildren<MatchIntroView>();
		timeOutView = transform.FindChild("TimeOutView").GetComponentInChildren<TimeOutView>();
		
		resultScreen = GameObject.Instantiate(resultScreenPrefab) as GameObject;
		resultScreen.transform.parent = transform;
		resultScreen.transform.localPosition = new Vector3(-150f, 50f, 50f);
		
		resultScreen.transform.GetComponentInChildren<ResultScreen>().menuHandler = this;
		
		menuHeader = transform.FindChild("Menu Header").gameObject;
		menuHeaderVisPos = menuHeader.transform.position;
		
		backButton = transform.FindChild("menuBackButton").GetComponentInChildren<UIButton>();
		forfeitButton = transform.FindChild("menuForfeitButton").GetComponentInChildren<UIButton>();
		
		fadeElement = transform.FindChild("FadeElement").gameObject;
		fadeElementVisPos = fadeElement.transform.position;
		
		// Resets to NONE without moving the camera, so the camera stays where the scene placed it.
		Uninitialize(false);
		
		// The intro menu and the optional Everyplay recording start only when
		// TutorialManager.GameStarted is false.
		if (!TutorialManager.GameStarted)
		{
			InitializeState(GAMEMENU_STATES.INTRO);
			if (SaveManager.GetRecordMatches())
			{
				Everyplay.SetMetadata("level_name", Game.Instance.getGameTypeDescription());
				Everyplay.StartRecording();
			}
		}
	}
	
	/// <summary>
	/// Result and pause go through FadeIn, so CurrentState changes only about 0.3 s later, after
	/// the screen has faded to black. Any other value, including NONE, resets through the
	/// parameterless Uninitialize, which also puts the camera back to NORMAL.
	/// </summary>
	public void InitializeState(GAMEMENU_STATES state)
	{
		
		switch (state)
		{
		case GAMEMENU_STATES.NONE:
			Uninitialize();
			break;
		case GAMEMENU_STATES.TIMEOUT:
			InitializeTimeout();
			break;
		case GAMEMENU_STATES.INTRO:
			InitializeIntro();
			break;
		case GAMEMENU_STATES.RESULT:
			FadeIn(new InitializeDelegate(InitializeResult));
			break;
		case GAMEMENU_STATES.PAUSEMENU:
			FadeIn(new InitializeDelegate(InitializePauseMenu));
			break;
		default:
			Uninitialize();
			break;
		}
	}
	
	public void Uninitialize()
	{
		Uninitialize(true);
	}
	
	/// <summary>
	/// Puts every element back to its idle state and moves this object to (-150,150,0), the same x
	/// and y as the MENU camera position. Callers pass false when another menu is about to take
	/// over and will position the camera itself.
	/// </summary>
	public void Uninitialize(bool positionCamera)
	{	
		CurrentState = GAMEMENU_STATES.NONE;
		
		DeactivateAnimations();
		SetupMenu(1, 1, true, false);
		DisableBackButton();
		DisableForfeitButton();
		
		matchIntroView.FastDismiss();
		
		SetFadeElementToHiddenPosition();
		
		transform.position = new Vector3(-150, 150, 0);
		MainGameUIController.Instance.isPauseMenuOpen = false;
		
		if(positionCamera){
			PositionCamera(CAMERAPOS.NORMAL);
		}
	}
	
	/// <summary>
	/// While already in TIMEOUT, a repeated call returns early, so stateBeforeTimeout is never
	/// overwritten with TIMEOUT.
	/// </summary>
	void InitializeTimeout()
	{
		if (CurrentState == GAMEMENU_STATES.TIMEOUT)
			return;
		
		// The open menu, or NONE when nothing was open, is what TimeOutPrevented returns to.
		this.stateBeforeTimeout = CurrentState;
		if (CurrentState != GAMEMENU_STATES.NONE){
			Uninitialize(false);
		}
		
		CurrentState = GAMEMENU_STATES.TIMEOUT;
		
		SetupMenu(GLOBALNAMES.TXT__1632_ARE_YOU_STILL_PLAYING, GLOBALNAMES.TXT_1589_CAN_WE_CARRY_ON, false, false);
		PositionCamera(CAMERAPOS.MENU);
		ActivateAnimation(ANIMATION.SMALL);
	}
	
	/// <summary>
	/// SetupMenu is called with hidden=true, so the header stays parked and its two ids are never
	/// read; the intro shows only the camera move and the big animation.
	/// </summary>
	void InitializeIntro()
	{
		if (CurrentState == GAMEMENU_STATES.INTRO)
			return;
		
		if (CurrentState != GAMEMENU_STATES.NONE)
			Uninitialize(false);
		
		CurrentState = GAMEMENU_STATES.INTRO;
		
		SetupMenu(1, 1, true, false);
		DeactivateAnimations();
		PositionCamera(CAMERAPOS.MENU);
		ActivateAnimation(ANIMATION.BIG);
	}
	
	/// <summary>
	/// Reads the ids stored by MatchResult, so MatchResult has to be called before RESULT is
	/// requested; otherwise both labels show the tie text.
	/// </summary>
	void InitializeResult()
	{
		if (CurrentState == GAMEMENU_STATES.RESULT)
			return;
		
		if (CurrentState != GAMEMENU_STATES.NONE)
			Uninitialize(false);
		
		CurrentState = GAMEMENU_STATES.RESULT;
		
		timeOutView.Hide();
		SetupMenu(result, result_reason, false, false);
		PositionCamera(CAMERAPOS.MENU);
		ActivateAnimation(ANIMATION.BIG);
	}
	
	/// <summary>
	/// PAUSEMENU is the only state that enables the back button (through SetupMenu) and the forfeit
	/// button.
	/// </summary>
	void InitializePauseMenu()
	{
		if (CurrentState == GAMEMENU_STATES.PAUSEMENU)
			return;
		
		if (CurrentState != GAMEMENU_STATES.NONE)
			Uninitialize(false);
		
		CurrentState = GAMEMENU_STATES.PAUSEMENU;
		
		SetupMenu(GLOBALNAMES.TXT_1190_PAUSED, 1, false, true);
		matchIntroView.BringIn();
		EnableForfeitButton();
		
		PositionCamera(CAMERAPOS.MENU);
		ActivateAnimation(ANIMATION.BIG);
	}
	
	/// <summary>
	/// Text ids read by InitializeResult; both start as the tie text until MatchResult replaces
	/// them.
	/// </summary>
	int result = GLOBALNAMES.TXT_1_TIE;
	int result_reason = GLOBALNAMES.TXT_1_TIE;
	
	public void MatchResult(int _result, int _result_reason)
	{
		result = _result;
		result_reason = _result_reason;
	}
	
	/// <summary>
	/// With hidden=true, SetupMenu parks the header and returns, so title, subtitle and
	/// backButtonVisible are ignored and the back button keeps its current state.
	/// </summary>
	void SetupMenu(int title, int subtitle, bool hidden, bool backButtonVisible)
	{
		if (hidden)
		{
			menuHeader.transform.position = hiddenPos;
			return;
		}
		
		menuHeader.transform.position = menuHeaderVisPos;
		
		menuHeader.transform.FindChild("LabelTitle").GetComponent<SpriteText>().Text = Translations.GetString(title).ToUpper();
		menuHeader.transform.FindChild("LabelSubTitle").GetComponent<SpriteText>().Text = Translations.GetString(subtitle).ToUpper();
		
		if (backButtonVisible){
			EnableBackButton();
		}else{
			DisableBackButton();
		}
	}
	
	/// <summary>
	/// Moves the camera and the border overlay together, keeping them at the same x and y with the
	/// borders 0.5 units further along z.
	/// </summary>
	void PositionCamera(CAMERAPOS pos)
	{
		switch (pos)
		{
		case CAMERAPOS.NORMAL:
			prefabMainCam.position = new Vector3(0f, 0f, -50f);
			iPadBorders.position = new Vector3(0f, 0f, -49.5f);
			break;
		case CAMERAPOS.MENU:
			prefabMainCam.position = new Vector3(-150f, 150f, -50f);
			iPadBorders.position = new Vector3(-150f, 150f, -49.5f);
			break;
		}
	}
	
	/// <summary>
	/// Moves only the chosen animation back to its position captured in Start, then calls
	/// UpdateRotationPoint and starts it; the other animation is left untouched.
	/// </summary>
	void ActivateAnimation(ANIMATION anim)
	{
		switch (anim)
		{
		case ANIMATION.BIG:
			bigBackgroundAnimationGO.transform.position = bigBackgroundAnimVisPos;
			bigBackgroundAnimation.UpdateRotationPoint();
			bigBackgroundAnimation.Animate = true;
			break;
		case ANIMATION.SMALL:
			smallBackgroundAnimationGO.transform.position = smallBackgroundAnimVisPos;
			smallBackgroundAnimation.UpdateRotationPoint();
			smallBackgroundAnimation.Animate = true;
			break;
		}
	}
	
	void DeactivateAnimations()
	{
		bigBackgroundAnimation.Animate = false;
		smallBackgroundAnimation.Animate = false;
		bigBackgroundAnimationGO.transform.position = hiddenPos;
		smallBackgroundAnimationGO.transform.position = hiddenPos;
	}
	
	/// <summary>
	/// With animation, the colour is set fully transparent and then tweened to opaque black over
	/// 0.25 s; without it, the element turns opaque black at once.
	/// </summary>
	void ShowFadeElement(CAMERAPOS pos, bool animation)
	{
		float a = 1.0f;
		if (animation)
			a = 0f;
		
		SetFadeElementPosition(pos);
		fadeElement.BroadcastMessage("SetColor", new Color(0f, 0f, 0f, a) , SendMessageOptions.DontRequireReceiver);
		
		if (animation){
			iTweenHelper.TweenToColor(fadeElement, new Color(0f, 0f, 0f, 0f), new Color(0f, 0f, 0f, 1f), 0.25f, 0f);
		}
	}
	
	/// <summary>
	/// Parking is delayed by 0.3 s, so it runs after the 0.25 s tween to transparent has finished.
	/// </summary>
	void HideFadeElement(bool animation)
	{
		if (animation){
			fadeElement.BroadcastMessage("SetColor", new Color(0f, 0f, 0f, 1f), SendMessageOptions.DontRequireReceiver);
			iTweenHelper.TweenToColor(fadeElement, new Color(0f, 0f, 0f, 1f), new Color(0f, 0f, 0f, 0f), 0.25f, 0f);
			
			Invoke("SetFadeElementToHiddenPosition", 0.3f);
		}
		else
		{
			SetFadeElementToHiddenPosition();
		}
	}
	
	void SetFadeElementPosition(CAMERAPOS pos)
	{
		switch (pos)
		{
		case CAMERAPOS.MENU:
			fadeElement.transform.position = fadeElementVisPos;
			break;
		case CAMERAPOS.NORMAL:
			fadeElement.transform.position = fadeElementVisPos2;
			break;
		}
		
	}
	
	void SetFadeElementToHiddenPosition()
	{
		fadeElement.BroadcastMessage("SetColor", new Color(0f, 0f, 0f, 0f), SendMessageOptions.DontRequireReceiver);
		fadeElement.transform.position = hiddenPos;
	}
	
	/// <summary>
	/// A pause menu closes by letting the intro view animate out and then resetting through
	/// Invoke("Uninitialize") 1.5 s later. Dismissing a result is handed to the ResultScreen, and
	/// in other states the call only plays the sound.
	/// </summary>
	public void Dismiss()
	{
		GlobalUIController.playSoundEffect();
		switch (CurrentState)
		{
		case GAMEMENU_STATES.PAUSEMENU:
			matchIntroView.Dismiss();
			Invoke("Uninitialize", 1.5f);
			break;
		case GAMEMENU_STATES.RESULT:
			resultScreen.transform.GetComponentInChildren<ResultScreen>().Dismiss();
			break;
		default:
			break;
		}
	}
	
	public void Forfeit()
	{
		GlobalUIController.playSoundEffect();
		MainGameUIController.Instance.Forfeit();
	}
	
	/// <summary>
	/// With no menu open before the timeout, the full Uninitialize also returns the camera to
	/// NORMAL. Otherwise the earlier state is requested again, which replays the fade for RESULT or
	/// PAUSEMENU.
	/// </summary>
	public void TimeOutPrevented()
	{
		MainGameUIController.Instance.ResetIdleTimer();
		timeOutView.Hide();
		
		if (stateBeforeTimeout == GAMEMENU_STATES.NONE)
			Uninitialize();
		else
			InitializeState (stateBeforeTimeout);
	}
	
	
	private delegate void InitializeDelegate();
	
	void FadeIn(InitializeDelegate del)
	{
		StartCoroutine(FadeInRoutine(del));
	}
	
	/// <summary>
	/// Input is locked, then the screen fades to black in front of the NORMAL camera (0.25 s tween,
	/// 0.3 s wait). Next the fade element moves to the menu area and the setup delegate runs, which
	/// moves the camera while the screen is opaque. After 0.05 s the fade clears, and input is
	/// unlocked 0.3 s later.
	/// </summary>
	IEnumerator FadeInRoutine(InitializeDelegate del)
	{
		UIManager.instance.LockInput();
		ShowFadeElement(CAMERAPOS.NORMAL, true);
		
		yield return new WaitForSeconds(0.3f);
		SetFadeElementPosition(CAMERAPOS.MENU);
		
		del();
		yield return new WaitForSeconds(0.05f);
		HideFadeElement(true);
		
		yield return new WaitForSeconds(0.3f);
		UIManager.instance.UnlockInput(false);
	}
	
	public void FadeOut()
	{
		if (!fadeOutInProgress)
			StartCoroutine(FadeOutRoutine());
	}
	
	/// <summary>
	/// Reverses FadeInRoutine, from the menu area back to NORMAL, in about 0.65 s. The camera has
	/// already been moved by then, so the final reset uses Uninitialize(false).
	/// </summary>
	IEnumerator FadeOutRoutine()
	{
		fadeOutInProgress = true;
		UIManager.instance.LockInput();
		ShowFadeElement(CAMERAPOS.MENU, true);
		
		yield return new WaitForSeconds(0.3f);
		PositionCamera(CAMERAPOS.NORMAL);
		SetFadeElementPosition(CAMERAPOS.NORMAL);
		
		yield return new WaitForSeconds(0.05f);
		HideFadeElement(true);
		
		yield return new WaitForSeconds(0.3f);
		UIManager.instance.UnlockInput(false);
		
		Uninitialize(false);
		fadeOutInProgress = false;
	}
	
	/// <summary>
	/// Each enable or disable method sets the UIButton's Hide flag and the GameObject's active
	/// state together.
	/// </summary>
	private void EnableBackButton()
	{
		backButton.Hide(false);
		backButton.gameObject.SetActiveRecursively(true);
		backButton.gameObject.active = true;
	}
	
	private void DisableBackButton()
	{
		backButton.Hide(true);
		backButton.gameObject.SetActiveRecursively(false);
		backButton.gameObject.active = false;
	}
	
	private void EnableForfeitButton()
	{
		forfeitButton.Hide(false);
		forfeitButton.gameObject.SetActiveRecursively(true);
		forfeitButton.gameObject.active = true;
	}
	
	private void DisableForfeitButton()
	{
		forfeitButton.Hide(true);
		forfeitButton.gameObject.SetActiveRecursively(false);
		forfeitButton.gameObject.active = false;
	}
}
