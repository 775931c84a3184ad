using GarbeRio.GameEngine;

/// <summary>
/// Holds the quest condition checks that QuestManager.QuestPart finds by name, each with the
/// QuestManager.QuestDelegate signature. Each returns the progress an event is worth: only the local
/// player's own deeds count.
/// </summary>
public class QuestsHandler
{
	private static QuestsHandler _instance;

	public static QuestsHandler Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new QuestsHandler();
			}
			return _instance;
		}
	}

	// CREATURE_DEPLOYED: playerID, card, node
	public int DeployUnit(QuestManager.Triggers trigger, QuestManager.QuestVariables var, params object[] data)
	{
		return (Player.PLAYER_ID)data[0] == Game.Instance.LocalPlayerID ? 1 : 0;
	}

	// GAME_OVER: winner, victory type
	public int WinMatch(QuestManager.Triggers trigger, QuestManager.QuestVariables var, params object[] data)
	{
		return (Player.PLAYER_ID)data[0] == Game.Instance.LocalPlayerID ? 1 : 0;
	}

	public int PlayMatch(QuestManager.Triggers trigger, QuestManager.QuestVariables var, params object[] data)
	{
		return 1;
	}

	// CREATURE_DESTROYED: the creature
	public int KillEnemy(QuestManager.Triggers trigger, QuestManager.QuestVariables var, params object[] data)
	{
		return ((Creature)data[0]).Owner != Game.Instance.LocalPlayerID ? 1 : 0;
	}
}
