/*
 * Builds the single-player opponent menu: Start reads hero cards from the children of "Heroes",
 * spawns four enemy tabs and fills them with scenarios tied to the player's level. Scenarios are
 * kept on the shared SinglePlayerGame instance, so reopening the menu reuses them until a win
 * clears them. Picking a tab records its scenario, then either fires the state machine or, in
 * simulation mode, rolls a random result for HandleGameResult. Start must run first, since it
 * fills the hero arrays, the tabs and Instance.
 */
using System;
using GarbeRio.GameEngine;
using UnityEngine;
using System.Collections.Generic;

public class SinglePlayerManager : MonoBehaviour
{
	private EnemyTab[] enemyTabs = new EnemyTab[4];
	
	//Used for determining locations of the tabs
	private const float EnemyTabHeight = 4.4167f;
	/// <summary>
	/// Tab i sits at y = 11.2 - i * 4.4167, so slot 0 is at 11.2 and slot 3 at about -2.05.
	/// </summary>
	private const float yOffset = 11.2f;

	public Vector3 firstSlotPosition;

	private GameObject[] heroGameObjects;
	private Hero[] heroes;
	private List<Hero> heroPool;

	private SinglePlayerGame spg;
	
	public static SinglePlayerManager Instance;

	private bool simulation = false; //if true, manager will simulate games

	private static bool offlineModePopupShow = false;

	void Awake()
	{
		
	}
	
	// Use this for initialization
	void Start ()
	{
		SinglePlayerGame.gameStarted = false;

		spg = SinglePlayerGame.Instance;

		// gameWon is nullable; after a win the stored scenarios are dropped so new opponents are
		// generated below.
		if (spg.gameWon != null && spg.gameWon == true)
		{
			spg.ClearScenarios();
		}

		spg.ClearResults();

		//gather hero gameobjects
		GameObject heroFolder = transform.Find("Heroes").gameObject;
		int childCount = heroFolder.transform.GetChildCount();
		heroGameObjects = new GameObject[childCount];
		heroes = new Hero[childCount];
		heroPool = new List<Hero>(childCount);

		int i = 0;
		foreach (Transform child in heroFolder.transform)
		{
			heroGameObjects[i] = child.gameObject;

			string[] nameComponents = child.gameObject.name.Split('-');
			// The fourth '-'-separated part of the child's name is parsed as the card id; fewer
			// parts or a non-numeric part throws here.
			int id = int.Parse(nameComponents[3]);
			heroes[i] = CardManager.GetCopyOfCard(id) as Hero;

			i++;
		}

		//instantiate the 4 tabs
		bool hasSpawnedB = false;
		// hasSpawnedB flips each pass, so slots 0 and 2 use the Normal prefab and slots 1 and 3
		// the Light one.
		for (i = 0; i < 4; i++)
		{
			if (hasSpawnedB == false)
			{
				GameObject pfb = Resources.Load("SP/EnemyTabNormal") as GameObject;

				GameObject inst = Instantiate(pfb, new Vector3(0, -(i * SinglePlayerManager.EnemyTabHeight) + SinglePlayerManager.yOffset, -0.1f), Quaternion.identity) as GameObject;
				inst.SetActiveRecursively(false);

				UIButton button = inst.GetComponent<UIButton>();
				button.AddValueChangedDelegate(EnemySelected);
				// The slot index stored here is read back in EnemySelected to find the tab.
				button.Data = i;

				EnemyTab tab = inst.GetComponent<EnemyTab>();
				enemyTabs[i] = tab;

				hasSpawnedB = true;
			}
			else if (hasSpawnedB == true)
			{
				GameObject pfb = Resources.Load("SP/EnemyTabLight") as GameObject;

				GameObject inst = Instantiate(pfb, new Vector3(0, -(i * SinglePlayerManager.EnemyTabHeight) + SinglePlayerManager.yOffset, -0.1f), Quaternion.identity) as GameObject;
				inst.SetActiveRecursively(false);

				UIButton button = inst.GetComponent<UIButton>();
				button.AddValueChangedDelegate(EnemySelected);
				button.Data = i;

				EnemyTab tab = inst.GetComponent<EnemyTab>();
				enemyTabs[i] = tab;

				hasSpawnedB = false;
			}


		}

		InitScenarioTabs();
		
		// Instance is assigned only after the tabs and scenarios exist.
		Instance = this;

		OpenOfflineTutorialPopup();
	}

	private void InitScenarioTabs()
	{
		ClearEnemyTabs();
		
		// Refilling the pool before drawing lets each hero appear on at most one tab per fill.
		PopulateHeroPool();

		PopulateEnemyList();
	}
	

	private void PopulateHeroPool()
	{
		heroPool.Clear();

		for (int i = 0; i < heroes.Length; i++)
		{
			heroPool.Add(heroes[i]);
		}
	}

	private void PopulateEnemyList()
	{
		int currentSlot = 0;
		
		int currentLevel = XPManager.Instance.currentLevel;


		// Level 1 gives tabs at 1, 1, then 2 or 3; level 5 gives 4, 5, 5, then 6 or 7. At level
		// 149 the fourth tab appears only on the 50% branch, and from 150 upward the menu has
		// three or fewer tabs.
		if (currentLevel >= 2)
		{
			InitEnemyTab(ref currentSlot, currentLevel - 1);
		}

		InitEnemyTab(ref currentSlot, currentLevel);

		InitEnemyTab(ref currentSlot, currentLevel);


		float random = UnityEngine.Random.Range(0f, 1f);
		if (random < 0.50 && currentLevel <= 149)
		{
			InitEnemyTab(ref currentSlot, currentLevel + 1);
		}
		else if (currentLevel <= 148)
		{
			InitEnemyTab(ref currentSlot, currentLevel + 2);
		}
	}

	private void InitEnemyTab(ref int slot, int level)
	{
		//if saved scenario for this slot is null, generate new scenario, else use existing scenario
		if (spg.currentScenarios[slot] == null)
		{
			EnemyScenario.ScenarioType scenarioType = EnemyScenario.GetRandomScenario(level);

			// The int overload excludes the upper bound, so the index stays inside the pool.
			int heroChosenIndex = UnityEngine.Random.Range(0, heroPool.Count);
			Hero chosenHero = heroPool[heroChosenIndex];

			// Removing the hero keeps it off the remaining tabs of this fill.
			heroPool.RemoveAt(heroChosenIndex);

			
			//look up the chosen hero in heroes array, if not found, leave this slot
			int indexInHeroArray = -1;
			for (int i = 0; i < heroes.Length; i++)
			{
				if (heroes[i] == chosenHero)
				{
					indexInHeroArray = i;
					break;
				}
			}
			
			if (indexInHeroArray == -1)
			{
				// Returning here skips the slot increment, so the next call fills the same slot.
				return;
			}
			
			GameObject spawnedHeroMini = CardToPrefab.GetMiniCardInstanceForMenus(heroes[indexInHeroArray], false, true);

			enemyTabs[slot].Init(scenarioType, chosenHero, level, indexInHeroArray, spawnedHeroMini);
			
			//now have the singleplayergame instance keep track of instances of these scenarios
			spg.currentScenarios[slot] = enemyTabs[slot].scenario;
		}
		else
		{
			EnemyScenario scen = spg.currentScenarios[slot];
			
			// The stored heroIndex picks the matching hero object for the restored tab.
			enemyTabs[slot].Init(scen, heroGameObjects[scen.heroIndex]);
		}

		slot = slot + 1;
	}


	private void ClearEnemyTabs()
	{
		for (int i = 0; i < heroGameObjects.Length; i++)
		{
			heroGameObjects[i].transform.parent = null;
			heroGameObjects[i].SetActiveRecursively(false);
		}

		spg.chosenEnemy = null;
	}

	private void EnemySelected(IUIObject obj)
	{
		GlobalUIController.playSoundEffect();
		
		int index = (int)obj.Data;

		
		SinglePlayerGame.gameStarted = true;
		FriendMatch.friendlyMatchStarted = false;

		spg.chosenEnemy = enemyTabs[index].scenario;

		EventReporter.ReportEvent("SINGLE_PLAYER_CHOSE_OPPONENT", true, false, new string[] { "Opponent Hero Name", spg.chosenEnemy.hero.Name });

		if (!simulation)
		{
			StateMachine.Trigger(SM_EVENTS.AIOpponentSelected);
		}
		else
		{
			// Simulation odds: below 0.6 is a win, below 0.9 a loss, otherwise gameWon keeps its
			// previous value.
			float result = UnityEngine.Random.Range(0f, 1f);
			if (result < 0.6)
			{
				spg.gameWon = true;
			}
			else if (result < 0.9)
			{
				spg.gameWon = false;
			}

			HandleGameResult(spg.gameWon.Value, 600);
		}
	}

	public void HandleGameResult(bool victory, int XPGained)
	{
		bool leveledUp = false;
		// Every victory counts as a level-up; tabs are rebuilt immediately only in simulation
		// mode.
		if (victory)
		{
			leveledUp = true;
		}

		
		
		//good to generate new scenarios?
		if (leveledUp && simulation)
		{
			InitScenarioTabs();
		}

		if (victory)
		{
			spg.ClearScenarios();
		}
	}
	
	
	
	
	
	
	


	//popup stuff
	public void OpenScenarioInfoPopup()
	{
		string text = Translations.GetString(1151);
		
		SimplePopup._PopupSmall().Initialize(null, string.Empty, text, true, -40f, false, false, true, true);
	}

	public void InvokeSecondScenarioInfoPopup(bool response)
	{
		
		UIManager.instance.LockInput();
		// Input stays locked for the 0.3 second delay until OpenSecondScenarioInfoPopup unlocks
		// it.
		base.Invoke("OpenSecondScenarioInfoPopup", 0.3f);
	}

	public void OpenSecondScenarioInfoPopup()
	{
		UIManager.instance.UnlockInput(false);
		string text = Translations.GetString(1152);
		
		SimplePopup._PopupSmall().Initialize(null, string.Empty, text, true, -40f, false, false, true, true);
	}

	private void OpenOfflineTutorialPopup()
	{
		// The static flag makes the offline popup show once per application run, not once per menu
		// visit.
		if (SinglePlayerGame.offlineGame && SinglePlayerManager.offlineModePopupShow == false)
		{
			string text = Translations.GetString(1165);
			SimplePopup._PopupSmall().Initialize(null, string.Empty, text, true, -40f, false, false, true, true);
			SinglePlayerManager.offlineModePopupShow = true;
		}
	}
}
