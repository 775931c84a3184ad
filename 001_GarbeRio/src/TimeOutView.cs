/*
 * Shows an idle-timeout countdown. While the remaining time is below the warning threshold, the
 * view moves to its visible position and the digit is shaken, ticked and replaced whenever it
 * changes. Otherwise the view is hidden.
 */
using UnityEngine;


public class TimeOutView : MonoBehaviour 
{
	private SpriteText txtTimeLeft;
	public Vector3 visiblePosition;
	public Vector3 hiddenPosition;
	public Vector3 textOrigPos;
	
	void Awake()
	{
		txtTimeLeft = transform.FindChild("TimeLeft").GetComponent<SpriteText>();
		textOrigPos = txtTimeLeft.transform.localPosition; 
	}


	public void UpdateTimeLeft(float timeLeft)
	{
		if (timeLeft < GarbeRio.GameEngine.GameConstants.IDLE_TIME_LIMIT_WARNING_START)
		{
			transform.parent.GetComponentInChildren<MenuHandler>().InitializeState(MenuHandler.GAMEMENU_STATES.TIMEOUT);
			//Show
			transform.position = visiblePosition;
			txtTimeLeft.transform.localPosition = textOrigPos;

			// The count uses two-second steps offset by two seconds: 9.9 s gives 3 and 3 s gives
			// 0. Truncation toward zero keeps 0 until timeLeft reaches 0, where -1 skips the
			// update. The current text has to parse as an integer.
			int newLeft = (int)((timeLeft - 2) / 2);

			if (newLeft >= 0 && int.Parse(txtTimeLeft.Text) != newLeft)
			{
				iTween.Stop(gameObject);
				iTween.ShakePosition(txtTimeLeft.gameObject, iTween.Hash("amount", new Vector3(0.25f, 0.25f, 0f), "time", 1.2f));
				AudioManager._PlaySfx(SFX.Timer);
				txtTimeLeft.Text = newLeft + "";
			}
		}
		else
		{
			//Hide
			Hide();
		}
	}

	public void Hide()
	{
		iTween.Stop(gameObject);
		transform.position = hiddenPosition;
		txtTimeLeft.transform.localPosition = textOrigPos;
	}
}
