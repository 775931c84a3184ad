public static class GridTest
{
	public static void StartOfflineGame(bool onlineAI)
	{
		throw new System.NotImplementedException();
	}

	public static void StartOfflineGame(bool onlineAI, int saveSlot)
	{
		throw new System.NotImplementedException();
	}
}
