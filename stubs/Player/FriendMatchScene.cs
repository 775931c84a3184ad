// Stands in for the FriendMatch scene file: the FriendMatchMenu with its code field, its create and
// join buttons and the back button.
using UnityEngine;

public static partial class Scene
{
	static void FriendMatchScene()
	{
		GameObject screen = new GameObject("FriendMatchMenu");
		screen.SetActive(false);
		FriendMatchMenu friendMatch = screen.AddComponent<FriendMatchMenu>();
		friendMatch.codeField = Child<UITextField>(screen, "CodeField");
		foreach (string method in new[] { "CreateGame", "JoinGame" })
			Button(screen, method + "Button", friendMatch, method);
		Button(screen, "BackButton", "buttonPressedBack");
		screen.SetActive(true);
	}
}
