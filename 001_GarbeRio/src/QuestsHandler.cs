/// <summary>
/// Holds the quest condition checks that QuestManager.QuestPart finds by name, each with the
/// QuestManager.QuestDelegate signature.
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
}
