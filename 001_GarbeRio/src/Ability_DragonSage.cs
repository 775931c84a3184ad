/*
 * A Unity MonoBehaviour whose Start and Update methods are both empty.
 */
using UnityEngine;
using GarbeRio.GameEngine;

public class Ability_DragonSage : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
