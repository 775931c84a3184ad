/*
 * Shows an integer on a SpriteText and counts toward new values tick by tick. SetNumber jumps
 * straight to a value; ChangeBy and ChangeTo move the target and let AnimateChange step toward it.
 * Every entry point is ignored while the object is inactive, and each one stops running coroutines
 * so only one animation drives the text.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using GarbeRio.GameEngine;

public class NumberDisplay : MonoBehaviour {

	int number = 0;
	int target = 0;
	SpriteText text;
	public float timeBetweenTicks = 0.05f;
	public int replaceZeroWith = 0;
	public bool influenceSign = false;
	
	System.Action<int> changeDelegate = null;
	
	/// <summary>
	/// Makes AnimateChange draw at least once, even when number already equals target.
	/// </summary>
	bool forceUpdate = false;
	
	string appended = string.Empty;
	
	public void SetChangeNotifyDelegate(System.Action<int> del) {
		this.changeDelegate = del;
	}
	
	public void SetAppendedText(string text) {
		this.appended = text;
	}
	
	/// <summary>
	/// Setting number and target together skips the count and shows the value at once.
	/// </summary>
	public void SetNumber(int aNumber) {
		if(!gameObject.active) {
			return;
		}
		
		number = aNumber;
		target = aNumber;
		forceUpdate = true;
		StopAllCoroutines();
		StartCoroutine(AnimateChange());
	}
	
	public void SetString(int aNumber) {
		if(!gameObject.active) {
			return;
		}
		number = aNumber;
		StopAllCoroutines();
		StartCoroutine(AnimateStringChange(aNumber));
	}
	
	/// <summary>
	/// Adds to the current number and shows the sum as "+N".
	/// </summary>
	public void UpdateString(int aNumber) {
		number += aNumber;
		SetString(number);
	}
	
	public void ChangeBy(int delta) {
		if(!gameObject.active) {
			return;
		}
		target += delta;
		StopAllCoroutines();
		StartCoroutine(AnimateChange());
	}
	
	public void ChangeTo(int aNumber) {
		if(gameObject == null || !gameObject.active) {
			return;
		}
		target = aNumber;
		StopAllCoroutines();
		StartCoroutine(AnimateChange());
	}
		
	/// <summary>
	/// Each tick moves by the largest power of ten (up to 10000) that is strictly less than the
	/// gap. From 0 to 1234 it goes 1000, 1100, 1200, 1210, 1220, 1230, then 1231 to 1234. During a
	/// fight it checks again every second instead.
	/// </summary>
	IEnumerator AnimateChange() {
		yield return new WaitForEndOfFrame();
		
		while(number != target || forceUpdate) {
			if(MainGameUIController.Instance != null && MainGameUIController.Instance.OngoingFight) {
				yield return new WaitForSeconds(1.0f);
			}
			else {
				int sign = target < number ? -1 : 1;
				int oldNumber = this.number;
				int absDiff = Mathf.Abs(target-number);
				if(absDiff > 10000) {
					number += 10000 * sign;
				}
				else if(absDiff > 1000) {
					number += 1000 * sign;
				}
				else if(absDiff > 100) {
					number += 100 * sign;
				}
				else if(absDiff > 10) {
					number += 10 * sign;
				}
				else if(absDiff != 0) {
					number += sign;
				}
				if(oldNumber != this.number && this.changeDelegate != null) {
					// The delegate gets the direction of the step (-1 or 1), not the new value.
					this.changeDelegate(sign);
				}
				text.Text = FormatNumber(number);
				forceUpdate = false;
				yield return new WaitForSeconds(timeBetweenTicks);
			}
		}
	}
	
	IEnumerator AnimateStringChange(int aNumber) {
		yield return new WaitForEndOfFrame();
		
		if(MainGameUIController.Instance != null && MainGameUIController.Instance.OngoingFight) {
			yield return new WaitForSeconds(0.1f);	
		}
		text.Text = "+" + aNumber;
	}
	
	/// <summary>
	/// Returns 0 before Start has found the SpriteText.
	/// </summary>
	public float WidthRequired(int number) {
		if(!this.gameObject.active || text == null) {
			return 0;
		}
		return text.GetWidth(FormatNumber(number));
	}
	
	public void SetNewColor(Color newColor) {
		text.Color = newColor;
		return;
	}
	
	/// <summary>
	/// Zero becomes a translated string when replaceZeroWith is set, and the appended suffix is
	/// left off. Values above 9999 are split into groups of three digits with spaces.
	/// </summary>
	string FormatNumber(int number) {
		string retValue;
		if(number == 0 && replaceZeroWith != 0) {
			retValue = replaceZero();
		}
		else if(number > 9999) {
			retValue = number.ToString("### ### ##0") + appended;
		}
		else {
			retValue = number.ToString() + appended;
		}
		return retValue;
	}
	
	string replaceZero() {
		string s = Translations.GetString(replaceZeroWith);
		if(influenceSign) {
			s = s + " ~";
		}
		return s;
	}
	
	public void Destroy() {
		Destroy(this.gameObject);
	}
	
	void Awake () {
	
	}
	
	void Start() {
		text = this.gameObject.GetComponent<SpriteText>();
		
		
		text.Text = number.ToString() + appended;
	}
}
