/*
 * Tracks single-player experience and level, drives an XP progress bar and queues reward cards
 * earned on level-up. Match results add to the nullable pending counters XPGained and
 * TotalXPGained. The Refresh coroutine then finds the bar, fetches a multiplier and waits until
 * waitingForRewardResults clears. After that it applies the gain through GainExperience, SaveState
 * and UpdateCurrentExperience, animates the bar and shows rewards. The server's reply to the save
 * sets currentLevel and appends to unshownRewards, which are shown one at a time. A lazily created
 * singleton survives scene loads and restores from local save when there is no session.
 */
using System.Collections.Generic;
using System.Collections;
using GarbeRio.Extraordinaries.Server;
using GarbeRio.GameEngine;
using UnityEngine;

public class XPManager : MonoBehaviour {
	
	/// <summary>
	/// GetProgressPercentage reads XPRequirement(currentLevel-1), so level 1 uses XPRequirement(0)
	/// as the bar's lower bound.
	/// </summary>
	public int currentLevel = 1;
	public float multiplier = 1;
	/// <summary>
	/// The entry at index 0 is the one being displayed; RewardsClaimed removes it and shows the
	/// next.
	/// </summary>
	public List<RewardCards> unshownRewards = new List<RewardCards>();
	
	private SpriteText XPBarXPCount;
	private SpriteText XPBarPlayerLevel;
	private UIProgressBar XPBar;
	public GameObject zoomedCardViewPrefab;
	private ZoomedCardView rewardCardViewer;
	
	private int currentXP;
	/// <summary>
	/// Null means nothing is pending. XPGained is consumed when the gain is applied, while
	/// TotalXPGained drives the bar animation.
	/// </summary>
	public int? TotalXPGained;
	public int? XPGained;
	/// <summary>
	/// Refresh's loop yields every frame until UpdateMultiplier or handleSaveExperience clears this
	/// flag.
	/// </summary>
	public bool waitingForRewardResults;
	/// <summary>
	/// This is true only once FindControls has located the bar; OnDisable resets it and drops the
	/// control references.
	/// </summary>
	private bool isActiveState;
	private LoaderIcon loader;
	public GameObject levelUpViewPrefab;
	
	static XPManager _instance = null;
	
	public static XPManager Instance
	{
		get{
			if (_instance == null)
			{
				// The first access loads the prefab, places it off-screen at x -300 and keeps it
				// across scene loads. Local save data is restored only when there is no server
				// session.
				GameObject prefab = Resources.Load("Support/_XPManager") as GameObject;
				GameObject obj = GameObject.Instantiate(prefab, new Vector3(-300f, 0, 0), Quaternion.identity) as GameObject;
				_instance = obj.GetComponent<XPManager>();
				GameObject.DontDestroyOnLoad(_instance);
				_instance.RestoreState();
			}
			return _instance;
		}
	}
	
	public static void CleanXPManager()
	{
		// This destroys only the component. Clearing the reference makes the next Instance access
		// build a fresh one.
		GameObject.Destroy(_instance);
		_instance = null;
	}

	void OnDisable()
	{
		isActiveState = false;
		XPBar = null;
		XPBarXPCount = XPBarPlayerLevel = null;
		rewardCardViewer = null;
	}
	
	/// <summary>
	/// Passing false skips the loader and the level-up view, but the pending gain is still fetched,
	/// applied and animated.
	/// </summary>
	public IEnumerator Refresh(bool showRewardView = true)
	{
		FindControls();
		SinglePlayerGame spg = SinglePlayerGame.Instance;
		
		//UpdateXP if there is no current outcome.
		if (!spg.gameWon.HasValue && isActiveState)
		{
			UpdateXP(currentXP);
			SetXPBarLevelText(currentLevel);
		}
		
		//Wait for a response from server if XPGained is set.
		if (XPGained.HasValue && XPGained.Value != 0)
		{
			MessageCreator._GetExperienceMultiplier(UpdateMultiplier);
			waitingForRewardResults = true;
		}
		
		if (isActiveState)
		{
			if (waitingForRewardResults)
			{
				if (showRewardView)
				{
					loader = LoaderIcon.Instantiate();
					loader.SetFeedbackText(Translations.GetString(1182), false);	
				}
				while (waitingForRewardResults)
				{
					yield return null;
				}
				
				// The gain is applied only after the wait, so GainExperience uses the multiplier
				// that was just fetched.
				if (XPGained.HasValue && XPGained.Value != 0)
					GainExperience();
				
				if (showRewardView)
				{
					Destroy(loader.gameObject);
					loader = null;
				}
			}
			
			Debug.Log("New current XP: " + currentXP);
			ChangedToActiveState();
			if (showRewardView)
			{
				ShowRewardView();	
			}
		}
	}
	
	/// <summary>
	/// On error, the previous multiplier is kept and the message goes to the loader if one is
	/// showing. Either way the wait ends.
	/// </summary>
	void UpdateMultiplier(string error, float multiplier)
	{
		if (error == null)
			this.multiplier = multiplier;
		else if (loader != null)
			loader.SetFeedbackText(error, false);
		
		waitingForRewardResults = false;
	}
	
	void OnLevelWasLoaded(int level)
	{
	}
	
	void FindControls()
	{
		GameObject controlsRoot = GameObject.FindGameObjectWithTag("XPBarParent");
		if (controlsRoot != null)
		{
			// The tagged root must have children named Bar, CurrentXPText and XPBarPlayerLevel; a
			// missing child makes the lookup throw.
			XPBar = controlsRoot.transform.FindChild("Bar").GetComponent<UIProgressBar>();
			XPBarXPCount = controlsRoot.transform.FindChild("CurrentXPText").GetComponent<SpriteText>();
			XPBarPlayerLevel = controlsRoot.transform.FindChild("XPBarPlayerLevel").GetComponent<SpriteText>();
			isActiveState = true;
		}
	}
	
	void HandleXPGain(int XP)
	{
		if(currentLevel == SPConfig.SP_MAX_LEVEL)
		{
			XPBarXPCount.Text = string.Empty;
			XPBar.Value = 0;
			return;
		}
		
		// Tweens from currentXP minus XP up to currentXP over 2 seconds, calling UpdateXP by name
		// on each step. For example, currentXP 1500 with XP 300 animates from 1200 to 1500.
		iTween.ValueTo(gameObject, iTween.Hash("time", 2.0f, "from", currentXP-XP, "to", currentXP, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "UpdateXP"));
	}
	
	void UpdateXP(float newXPvalue)
	{
		int value = (int)newXPvalue;
		SetXPBarText(value);
		if (XPBar != null)
			XPBar.Value = GetProgressPercentage(value);
	}
	
	private float GetProgressPercentage(int current)
	{
		// Gives the fraction of the way through the current level. With requirements of 1000 and
		// 2500, a value of 1600 gives 600/1500 = 0.4.
		return (float)(current - SPConfig.XPRequirement(currentLevel-1))/(float)(SPConfig.XPRequirement(currentLevel)-SPConfig.XPRequirement(currentLevel-1));
	}
	
	void SetXPBarText(int newXPvalue)
	{
		if(currentLevel == SPConfig.SP_MAX_LEVEL)
		{
			XPBarXPCount.Text = string.Empty;
			XPBar.Hide(true);
			return;
		}
		
		int currentXPlevel = SPConfig.XPRequirement(currentLevel-1);
		int nextXPlevel = SPConfig.XPRequirement(currentLevel);
		int dif = nextXPlevel - currentXPlevel;
		// The displayed figures are relative to the level floor. With a floor of 1000, a next
		// requirement of 2500 and a total of 1600, the text reads "600 / 1500".
		newXPvalue = newXPvalue - currentXPlevel;
		
		// Above 9999, a custom pattern with literal spaces between digit groups is used.
		string current = newXPvalue <= 9999 ? newXPvalue.ToString() : newXPvalue.ToString("### ### ##0");
		string next = dif <= 9999 ? dif.ToString() : dif.ToString("### ### ##0");
		
		if (XPBarXPCount !=  null)
		{
			XPBarXPCount.Text = string.Format("{0} / {1} {2}", current, next, Translations.GetString(1634));
	
			// Only zh_CN gets right-anchored text shifted 6 units; every other language is centred
			// at the origin.
			if(Translations.CurrentLanguage == Languages.en_US)
			{
				XPBarXPCount.anchor = SpriteText.Anchor_Pos.Middle_Center;
				XPBarXPCount.transform.localPosition = new Vector3(0f, 0f, -0.1f);
			}
			else if(Translations.CurrentLanguage == Languages.zh_CN)
			{
				XPBarXPCount.anchor = SpriteText.Anchor_Pos.Middle_Right;
				XPBarXPCount.transform.localPosition = new Vector3(6f, 0f, -0.1f);
			}
			else
			{
				XPBarXPCount.anchor = SpriteText.Anchor_Pos.Middle_Center;
				XPBarXPCount.transform.localPosition = new Vector3(0f, 0f, -0.1f);
			}
		}
	}
	
	void SetXPBarLevelText(int level)
	{
		if (XPBarPlayerLevel != null)
			XPBarPlayerLevel.Text = Translations.GetString(1381, level);
	}
	
	public void AddRewardCards(List<RewardCards> rewardCards){
		// A null or empty list is ignored.
		if (rewardCards != null && rewardCards.Count > 0)
			unshownRewards.AddRange(rewardCards);
	}
	
	public void ReplaceRewardCards(RewardCards rewardCards){
		// Any rewards still queued are discarded.
		unshownRewards.Clear();
		unshownRewards.Add(rewardCards);
	}
	
	public static int _Experience{
		get{
			// This reads _instance directly, so Instance must have been created first.
			return _instance.Experience;	
		}
	}
	
	public int Experience{
		get{
			return currentXP;
		}
	}

	void GainExperience()
	{
		// The multiplier is applied and the result truncated: a gain of 100 at 1.5 adds 150.
		int gainedXP = currentXP + (int)(XPGained.Value * multiplier);
		// SaveState runs before currentXP is overwritten, because it needs the old value.
		SaveState(currentXP, currentXP + XPGained.Value);
		
		UpdateCurrentExperience(gainedXP);
	}
	
	//can't be called from outside of XPManager 
	void UpdateCurrentExperience(int newXP)
	{
		int newLevel = SPConfig.GetLevelWithXP(newXP);
		
		// At the cap, nothing changes and the pending gains are dropped. Note that currentLevel is
		// not updated in this method.
		if(currentLevel == SPConfig.SP_MAX_LEVEL) //if we are at max level dont do anything
		{
			XPGained = TotalXPGained = null;
			return;
		}
		else if(newLevel == SPConfig.SP_MAX_LEVEL) //if gaining this xp puts us to max level, we set to max xp
		{
			// When the cap is reached, XP is clamped to the max-level requirement and both pending
			// gains shrink to the difference actually applied.
			newXP = SPConfig.XPRequirement(SPConfig.SP_MAX_LEVEL - 1);
			XPGained = newXP - currentXP;
			TotalXPGained = XPGained;
		}
		
		currentXP = newXP;
		XPGained = null;
	}
	
	public static void _GainedXP(int gain)
	{
		_instance.GainedXP(gain);
	}
	
	public void GainedXP(int gain)
	{
		// A null counter starts from zero so several matches accumulate, for example 50 and then
		// 30 gives 80.
		if (XPGained == null)
			XPGained = 0;
		XPGained = XPGained + gain;
		if (TotalXPGained == null)
			TotalXPGained = 0;
		TotalXPGained = TotalXPGained + gain;
	}
	
	public void FinishedOnlineMatch(int opponentLevel,bool won, Game.VictoryType vt)
	{
		int gain = 0;
		
		// A win scales with the opponent's level, and a forfeit earns its own amount. A zero gain
		// is not recorded.
		if(won)
			gain = SPConfig.XpFromWinning(opponentLevel);
		else if(vt != Game.VictoryType.Forfeit)
			gain = SPConfig.SP_XP_POINTS_FOR_DEFEAT;
		else
			gain = SPConfig.SP_XP_POINTS_FOR_FORFEIT;
		
		if(gain > 0)
			GainedXP(gain);
	}
	
	public void FinishedFriendMatch(int opponentLevel, bool won,Game.VictoryType vt)
	{
		int gain = 0;
		
		if(won)
			gain = SPConfig.XpFromWinning(currentLevel);
		else if(vt != Game.VictoryType.Forfeit)
			gain = SPConfig.SP_XP_POINTS_FOR_DEFEAT;
		else 
			gain = SPConfig.SP_XP_POINTS_FOR_FORFEIT;
		
		GainedXP(gain);
		
	}
	
	private void ChangedToActiveState()
	{
		SinglePlayerGame spg = SinglePlayerGame.Instance;
		// A positive total is animated, while anything else is drawn directly. Scenarios are
		// cleared only after a won game.
		if (TotalXPGained != null)
		{
			if (TotalXPGained != null && TotalXPGained.Value > 0)
			{
				HandleXPGain(TotalXPGained.Value);
			}
			else
			{
				UpdateXP(currentXP);
			}
			SetXPBarLevelText(currentLevel);
		
			if (spg.gameWon == true)
				spg.ClearScenarios();
		}
		else
		{
			UpdateXP(currentXP);
			SetXPBarLevelText(currentLevel);
		}
		
		// Clearing both counters stops the same gain from being animated again on the next
		// Refresh.
		XPGained = TotalXPGained = null;
	}
	
	//Go to the next reward in the reward list and show it
	private void ShowRewardView()
	{
		// Shows only the front entry and only in online games; the next one appears after
		// RewardsClaimed.
		if ( unshownRewards != null && unshownRewards.Count > 0 && SinglePlayerGame.offlineGame == false){
			GameObject obj = (GameObject) GameObject.Instantiate(levelUpViewPrefab, new Vector3(0, 0, -10), Quaternion.identity);
			LevelUpView lUV = obj.GetComponent<LevelUpView>();
			RewardCards rC = unshownRewards[0];
			lUV.InitRewards(rC);
		}
	}
	
	//Removes a rewardcard from the list and may trigger the showing of a new one
	public void RewardsClaimed()
	{
		// The queue must be non-empty here, otherwise RemoveAt(0) throws.
		unshownRewards.RemoveAt(0);
		ShowRewardView();
	}
	
	void PostToFacebookDelegate( bool post )
	{
		if ( post )
		{
		}
	}
	
	public ZoomedCardView RewardCardViewer{
		get{
			if(rewardCardViewer == null){
				// Any ZoomedCardView already in the scene is reused; the prefab is instantiated
				// only if none exists.
				rewardCardViewer = GameObject.FindObjectOfType(typeof(ZoomedCardView)) as ZoomedCardView;
				if ( rewardCardViewer == null )
				{
					GameObject obj = GameObject.Instantiate(zoomedCardViewPrefab) as GameObject;
					rewardCardViewer = obj.GetComponent<ZoomedCardView>();
				}
			}
			return rewardCardViewer;
		}
	}
	
	void SaveState(int oldXP, int newXP)
	{
		Debug.Log("Current XP: " + oldXP );
		Debug.Log("New XP: " + newXP );
		
		if ( oldXP >= newXP)
			return; //we dont save anything if there is no increase
		
		// A SessionId of -1 means local storage. With a session, the server is asked and Refresh's
		// flag is set. The local save is written in both cases.
		if (ConnectionManager.SessionId != -1){
			waitingForRewardResults = true;
			
			MessageCreator._SetSinglePlayerExperience(handleSaveExperience, oldXP, newXP);
		}
		
		SaveManager.SetSPexperience(newXP);
	}
	
	void RestoreState()
	{
		bool usingLocalStorage = ConnectionManager.SessionId == -1; 
		if ( usingLocalStorage )
		{
			SetExperienceFromSave(SaveManager.GetSPexperience());
		}
	}
	
	void handleSaveExperience(string error, List<RewardCards> rewardCardsList)
	{
		if (error != null)
		{
			if (loader != null)
				loader.SetFeedbackText(error, false);
			waitingForRewardResults = false;
			return;
		}
		
		// If Level Up
		if (rewardCardsList.Count == 0)
		{
			DebugSupport.Print("No level up");
		}
		else
		{
			unshownRewards.AddRange(rewardCardsList);
			currentLevel = rewardCardsList[rewardCardsList.Count-1].level;
			
			if (isActiveState)
				UpdateXP(currentXP);
			SetXPBarLevelText(currentLevel);
			// During MainGame the reward view is deferred until a later Refresh.
			if (StateMachine.currentState != STATES.MainGame)
				Instance.ShowRewardView();
			
			DebugSupport.Print("Level up! new level " + currentLevel);
			
			SendPlayerLevelEvent();
			QuestManager.Instance.Trigger(QuestManager.Triggers.GAIN_LEVEL, currentLevel);
		}
		
		EventReporter.SetPlayerData("PlayerLevel", currentLevel);
		
		waitingForRewardResults = false;
		DebugSupport.Print("experience saved");
	}
	
	void SendPlayerLevelEvent()
	{
		Debug.Log("Player level: " + (currentLevel.ToString("000")));
		// Reports levels 1 to 15 and every multiple of 5, zero-padded: 7 gives PLAYER_LEVEL_007
		// and 20 gives PLAYER_LEVEL_020, while 16 is skipped.
		if(currentLevel <= 15 || currentLevel % 5 == 0)
			EventReporter.ReportEvent("PLAYER_LEVEL_" + currentLevel.ToString("000"), true, false, new string[0]);
	}
	
	void AddRewardCardstoCardpool(string[] cards)
	{
		for (int i = 0; i < cards.Length; i++) 
		{
			// Empty entries are skipped; every other entry must parse as an int or int.Parse
			// throws.
			if (cards[i].Length == 0)
				continue;
			
			int clas = int.Parse(cards[i]);
			CardStorage.Instance.AddCardToPool(clas);
		}
	}
	
	/// <summary>
	/// The cap check runs against the old currentLevel first; the level is then recomputed from the
	/// raw saved XP. A bar already found shows it at once.
	/// </summary>
	public void SetExperienceFromSave(int experience)
	{
		UpdateCurrentExperience(experience);
		currentLevel = SPConfig.GetLevelWithXP(experience);
		EventReporter.SetPlayerData("PlayerLevel", currentLevel);
		if (isActiveState)
		{
			UpdateXP(currentXP);
			SetXPBarLevelText(currentLevel);
		}
	}
}
