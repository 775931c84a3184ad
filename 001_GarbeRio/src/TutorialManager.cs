using System.Collections.Generic;

namespace GarbeRio.GameEngine
{
	/// <summary>
	/// Which tutorial runs and which ones the player has completed.
	/// </summary>
	public class TutorialManager
	{
		/// <summary>
		/// RULES_1 to MY_COLLECTION are 1 to 7, in the order of the help menu's tutorial rows: the
		/// help list casts its row number to this enum.
		/// </summary>
		public enum TutorialProgress
		{
			UNDONE,
			RULES_1,
			RULES_2,
			RULES_3,
			SHOP_STARTER,
			AI_STARTER,
			SHOP_BOOSTER,
			MY_COLLECTION,
			DONE,
			FIRST_SCREEN
		}

		public static bool GameStarted;
		public static bool startedFromMenu;

		private static TutorialManager _instance;

		public static TutorialManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new TutorialManager();
				}
				return _instance;
			}
		}

		private List<TutorialProgress> _completedTutorials = new List<TutorialProgress>();

		public TutorialProgress CurrentTutorial { get; set; }

		public bool IsOneOfTheFirstThreeTutorials
		{
			get
			{
				return CurrentTutorial == TutorialProgress.RULES_1
					|| CurrentTutorial == TutorialProgress.RULES_2
					|| CurrentTutorial == TutorialProgress.RULES_3;
			}
		}

		public bool IsTutorialDone(TutorialProgress tutorial)
		{
			return _completedTutorials.Contains(tutorial);
		}

		/// <summary>
		/// Marks the current tutorial as completed; CurrentTutorial itself stays as it is.
		/// </summary>
		public void TutorialCompleted()
		{
			if (!_completedTutorials.Contains(CurrentTutorial))
			{
				_completedTutorials.Add(CurrentTutorial);
			}
		}
	}
}
