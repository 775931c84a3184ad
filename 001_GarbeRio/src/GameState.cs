/*
 * Serializable holder for level states and high scores, with one int array per world.
 */
using UnityEngine;
using System;

[Serializable]
public class GameState {

	public int[] levelStateCircus;
	public int[] levelStateJungle;
	public int[] levelStateCandy;
	public int[] highscoresCircus;
	public int[] highscoresJungle;
	public int[] highscoresCandy;

}
