/*
 * Setup and Stop both end any running blink before showing or hiding the child text, so only one
 * blink loop runs at a time.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Tutorial caption: the child SpriteText shows the text, steady or blinking.
/// </summary>
public class BlinkingText : MonoBehaviour {

	private float _blinkInterval = 0.5f;

	public void Setup(string text, bool blinking) {
		StopAllCoroutines();
		SpriteText spriteText = GetComponentInChildren<SpriteText>();
		spriteText.Text = text;
		spriteText.Hide(false);
		if (blinking) {
			StartCoroutine(Blink(spriteText));
		}
	}

	public void Stop() {
		StopAllCoroutines();
		GetComponentInChildren<SpriteText>().Hide(true);
	}

	IEnumerator Blink(SpriteText spriteText) {
		bool hidden = false;
		while (true) {
			// The text starts visible, so the first tick, half a second in, hides it.
			yield return new WaitForSeconds(_blinkInterval);
			hidden = !hidden;
			spriteText.Hide(hidden);
		}
	}
}
