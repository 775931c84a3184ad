using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using GarbeRio.GameEngine;

/// <summary>
/// Shows the opponent's hand as a row of partial card objects that follow the hand size. It
/// subscribes when the game starts, unless the cheat flag disables it. On each count change it adds
/// or destroys objects until they match, then slides them all to evenly spaced positions.
/// </summary>
public class OpponentsCards : MonoBehaviour
{

	const float cardWidth = 4.517246f;
	const float cardHeight = 5.66671f;
	private BoxCollider touchArea;
	private Player opposingPlayer;
	public GameObject partialCardPrefab = null;
	private GameObject opponentCardsObject = null;
	/// <summary>
	/// One GameObject per card in the opponent's hand, oldest first.
	/// </summary>
	private ArrayList activeGOs = new ArrayList();

	void Start()
	{
		if (!CHEATS.DisableOpponentsCards) {
			Game.Instance.GameStarting += GameStartingHandler;
		}
		if (MainSupport.IsIphone5) {
			Vector3 pos = this.gameObject.transform.position;
			pos.y = 23.3f;
			this.gameObject.transform.position = pos;
		}
	}

	void GameStartingHandler()
	{
		touchArea = gameObject.GetComponent<BoxCollider>();
		opposingPlayer = Game.Instance.OpposingPlayer;
		opposingPlayer.CardCountChanged += CardCountChangedHandler;
	}
	
	void OnDisable() {
		if(Game.Instance != null) {
			Game.Instance.GameStarting -= GameStartingHandler;
		}
		if(opposingPlayer != null) {
			opposingPlayer.CardCountChanged -= CardCountChangedHandler;	
		}
	}
	
	void CardCountChangedHandler() {
		int cardsInHand = opposingPlayer.HandSize;
		while (cardsInHand != activeGOs.Count) {
			if (cardsInHand > activeGOs.Count) {    //play added card
				GameObject go = (GameObject)Instantiate(partialCardPrefab);
				go.transform.parent = this.transform;
				// New cards start at an x equal to the camera's orthographic size, so they slide
				// in from there.
				go.transform.localPosition = new Vector3(Camera.main.orthographicSize, 0, -5);
				activeGOs.Add(go);
			} else if (cardsInHand < activeGOs.Count && activeGOs.Count == 0) {
				break;
			} else if (cardsInHand < activeGOs.Count) {  // discard card
				// Discards always remove the oldest card from the front.
				GameObject.Destroy(activeGOs[0] as GameObject);
				activeGOs.RemoveAt(0);
			}
		}

		this.StopCoroutine("animateCards");
		this.StartCoroutine(animateCards());
	}
	
	IEnumerator animateCards() {
		yield return new WaitForEndOfFrame();
		Vector3 position = Vector3.zero;
		// The touch area's width is split evenly between the cards. The first card center is
		// offset by half the card width (2.258623), so its left edge meets the collider's left
		// edge. With a width of 20 and four cards, the x values are -7.74, -2.74, 2.26 and 7.26.
		// Each later card sits 0.1 lower in z.
		float spacing = touchArea.size.x / (float)activeGOs.Count;
		
		position.x = 0 - (touchArea.size.x / 2.0f);
		
		position.x += 2.258623f;
		position.z = 1.0f;
		foreach(GameObject go in activeGOs) {
			iTween.Stop(go);
			iTween.MoveTo(go, iTween.Hash("position", position, "time", 0.7f, "islocal", true, "easetype", iTween.EaseType.easeOutQuart));
			position.x += spacing;
			position.z -= 0.1f;
		}
	}
}
