// Stands in for the Splash scene file (scene 0): the start-up's resolution choice, which turns on the
// scene's base and splashes and then goes, and the window's size keeper.
using UnityEngine;

public static partial class Scene
{
	static void SplashScene()
	{
		GameObject go = new GameObject("ResolutionSelect");
		go.SetActive(false);
		ResolutionSelect select = go.AddComponent<ResolutionSelect>();
		select.commonSceneBase = new GameObject("CommonSceneBase");
		select.splashes = new GameObject("Splashes");
		select.commonSceneBase.SetActive(false);
		select.splashes.SetActive(false);
		go.SetActive(true);
		new GameObject("ResolutionEnforcer").AddComponent<ResolutionEnforcer>();
	}
}
