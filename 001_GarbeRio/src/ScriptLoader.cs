/*
 * Loads the level named in MainSupport.levelToLoad in the background while a looping three-dot
 * indicator animates. The name is cleared once loading finishes, and nothing loads when it is
 * null.
 */
using UnityEngine;
using System.Collections;

public class ScriptLoader : MonoBehaviour {
	AsyncOperation async;
	int visible = 0;
	
	GameObject[] dots = new GameObject[3];
	
	// Use this for initialization
	void Start () {
		
		dots[0] = GameObject.Find("Dot 1");
		dots[1] = GameObject.Find("Dot 2");
		dots[2] = GameObject.Find("Dot 3");

		StartCoroutine (setDots ());
		
		StartCoroutine(loadLevel());	
	}
	
	void Update() {
		
		if(async != null)
			Debug.Log("%: "+async.progress);

	}
	
	IEnumerator setDots() {
		for(int ii = 0; ii < dots.Length; ii++) {
			// Dots below the visible count are shown, and visible cycles through 0, 1, 2 and 3, so
			// a value of 2 lights the first two dots.
			if(ii+1 <= visible) {
				dots[ii].active = true;
			} else {
				dots[ii].active = false;
			}
		}
		
		visible++;
		if(visible > 3) {
			visible = 0;
		}
		yield return new WaitForSeconds(0.1f);
		StartCoroutine(setDots());	
	}

	IEnumerator loadLevel() {
		
		if(MainSupport.levelToLoad != null) {
			async = Application.LoadLevelAsync(MainSupport.levelToLoad);
			yield return async;
			MainSupport.levelToLoad = null;
		}

	}
}
