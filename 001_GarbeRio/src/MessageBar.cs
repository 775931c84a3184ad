/*
 * Shows queued text messages in a bar that slides in from off-screen. DisplayMessage only appends
 * to a buffer, and FixedUpdate drains that buffer. Two text objects take turns, so a new message
 * can slide in while the old one slides out. A separate card-update path skips the queue and moves
 * the bar with delayed tweens.
 */
using System;
using System.Collections;
using UnityEngine;

public class MessageBar : MonoBehaviour
{
	public enum HideDirection
	{
		UP,
		DOWN
	}
	
	private class BufferItem
	{
		public string message;
		public bool dontAutohide;
	}
	
	/// <summary>
	/// The hidden position shifts the bar by its height minus this margin; for example, a bar 1.75
	/// high moves 1.55 units.
	/// </summary>
	private const float HIDE_MARGIN = 0.2f;
	
	PackedSprite spriteBar;
	
	SpriteText spriteText1;
	SpriteText spriteText2;
	SpriteText activeText;
	SpriteText inactiveText;
	
	bool barShowing;
	
	Vector3 origPosition;
	Vector3 hiddenPosition;
	public HideDirection hideDirection;
	
	Vector3 textOrigPosition;
	
	ArrayList buffer = new ArrayList();
	
	public float timeToAutoHideBar;
	float lastMessageTime;
	
	/// <summary>
	/// Shown y positions of the bar for two lines and for one line; displayBar copies the matching
	/// one into origPosition.
	/// </summary>
	float bottomTwoLines = 15.18f;
	float bottomOneLine = 15.83f;
	
	float textPositionOneLine;
	float textPositionTwoLines = -0.5f;
	
	Vector3 textPosition;
	
	/// <summary>
	/// Line count of the message on display; the bar is resized only when a new message's count
	/// differs.
	/// </summary>
	int previousLines;
	
	bool dontAutohide;
	
	public float minTimeToShowMessage;
	
	void Start()
	{
		spriteBar = this.gameObject.GetComponent<PackedSprite>();
		spriteText1 = this.gameObject.transform.GetChild(0).gameObject.GetComponent<SpriteText>();
		spriteText2 = this.gameObject.transform.GetChild(1).gameObject.GetComponent<SpriteText>();
		
		SetActiveText(spriteText1);
		
		origPosition = this.gameObject.transform.position;
		textOrigPosition = this.gameObject.transform.GetChild(0).localPosition;
		
		textPosition = spriteText1.transform.localPosition;
		textPositionOneLine = this.textPosition.y;
		
		// DOWN subtracts (height - 0.2) from y and UP adds the same amount.
		if (hideDirection == HideDirection.DOWN)
			hiddenPosition = origPosition - new Vector3(0, spriteBar.height - HIDE_MARGIN, 0);
		else if (hideDirection == HideDirection.UP)
			hiddenPosition = origPosition - new Vector3(0, -spriteBar.height + HIDE_MARGIN, 0);
		
		this.gameObject.transform.position = hiddenPosition;
	}
	
	/// <summary>
	/// A hidden bar shows the next message at once. A showing bar changes message only after
	/// minTimeToShowMessage, and with an empty buffer it hides after timeToAutoHideBar unless
	/// dontAutohide is set. For example, with 2 and 5, a message shown at t=10 is replaced at t=12
	/// at the earliest, or the bar hides after t=15.
	/// </summary>
	void FixedUpdate()
	{
		if (!barShowing && buffer.Count > 0)
		{
			nextMessage();
		}
		else if (Time.fixedTime > lastMessageTime + minTimeToShowMessage)
		{
			if (buffer.Count > 0)
			{
				nextMessage();
			}
			else
			{
				if (barShowing && !dontAutohide)
					if (Time.fixedTime > lastMessageTime + timeToAutoHideBar)
							hideBar();
			}
		}
	}
	
	void nextMessage()
	{
		if (buffer.Count > 0)
		{
			string newText = (buffer[0] as MessageBar.BufferItem).message;
			
			dontAutohide = (buffer[0] as MessageBar.BufferItem).dontAutohide;
			
			// Counts the newline-separated parts, so "a\nb" gives 2; any count other than 1 uses
			// the two-line layout.
			int lines = newText.Split(new char[]{'\n'}).Length;
			
			// The old text slides left by twice the orthographic size, the camera's full view
			// height. The new text starts that far to the right, slides to local x 0, and then the
			// two texts swap roles.
			if (barShowing)
			{
				SetTextPosition(lines, false);
				
				// animate old message out
				iTween.MoveBy(activeText.gameObject, new Vector3(-2*Camera.main.orthographicSize, 0, 0), 1);
				
				// put new message into inactive side
				inactiveText.gameObject.transform.localPosition = new Vector3(2*Camera.main.orthographicSize, textPosition.y, textOrigPosition.z);
				inactiveText.Text = newText;
				iTween.MoveTo(inactiveText.gameObject, iTween.Hash("position", new Vector3(0, textPosition.y, textPosition.z), "islocal", true));
				
				// switch active and inactive texts
				SetActiveText(inactiveText);
				
				if (previousLines != lines)
				{
					displayBar(lines);
				}
			}
			else
			{
				SetTextPosition(lines);
				
				displayBar(lines);
				activeText.Text = newText;
			}
			
			previousLines = lines;
			lastMessageTime = Time.fixedTime;
			buffer.RemoveAt(0);
		}
	}
	
	public void HideMessageBar()
	{
		hideBar();
		barShowing = false;
	}
	
	public void DisplayMessage(string message)
	{
		DisplayMessage(message, false);
	}
	
	/// <summary>
	/// A message equal to one still waiting in the buffer is dropped. The message on display has
	/// already been removed from the buffer, so the same text can be queued again.
	/// </summary>
	public void DisplayMessage(string message, bool dontAutohide)
	{
		foreach (MessageBar.BufferItem item in buffer)
		{
			if (item.message == message)
				return;
		}
		
		MessageBar.BufferItem newItem = new MessageBar.BufferItem();
		newItem.message = message;
		newItem.dontAutohide = dontAutohide;
		buffer.Add(newItem);
	}
	
	public bool Autohide {
		get { return !dontAutohide; }
		set { dontAutohide = !value; }
	}

	void SetActiveText(SpriteText newActive)
	{
		if (newActive == spriteText1)
		{
			this.activeText = spriteText1;
			this.inactiveText = spriteText2;
		}
		else
		{
			this.activeText = spriteText2;
			this.inactiveText = spriteText1;
		}
	}
	
	/// <summary>
	/// Writes the shared textPosition, whose y nextMessage also uses for the incoming text's start
	/// and end positions.
	/// </summary>
	void SetTextPosition(int lines, bool active = true)
	{
		if (lines == 1)
		{
			this.textPosition.y = this.textPositionOneLine;
		}
		else
		{
			this.textPosition.y = this.textPositionTwoLines;
		}
		
		if (active)
			activeText.transform.localPosition = textPosition;
		else
			inactiveText.transform.localPosition = textPosition;
	}
	
	/// <summary>
	/// Sets the bar height to 1.75 or 3 and slides the bar to the matching y. Because origPosition
	/// is overwritten here, the card-update path later reuses the position for the last line count.
	/// </summary>
	void displayBar(int lines)
	{
		if (lines == 1)
		{
			Debug.Log("One line");
			spriteBar.SetSize(spriteBar.width, 1.75f);
			origPosition.y = bottomOneLine;
		}
		else
		{
			Debug.Log("Two lines");
			spriteBar.SetSize(spriteBar.width, 3f);
			origPosition.y = bottomTwoLines;
		}
		
		iTween.MoveTo(this.gameObject, iTween.Hash("position", origPosition, "islocal", true));
		
		barShowing = true;
	}
	
	/// <summary>
	/// barShowing turns false at once, so FixedUpdate can show the next message while the hide
	/// tween is still running.
	/// </summary>
	void hideBar()
	{
		iTween.MoveTo(this.gameObject, iTween.Hash("position", hiddenPosition, "islocal", true));
		barShowing = false;
		spriteBar.SetSize(spriteBar.width, 1.75f);
	}
	
	public void DisplayCardUpdateMessage(string message)
	{
		activeText.Text = message;
		displayCardUpdateBar();
	}
	
	public void HideCardUpdateMessage()
	{
		hideCardUpdateBar();
	}
	
	
	/// <summary>
	/// Stops any running tween, then slides in after 2.5 s and calls updateBarShowing(true) on
	/// completion. dontAutohide is set now, so FixedUpdate does not hide the bar during the delay.
	/// </summary>
	void displayCardUpdateBar()
	{
		StopiTweens();
		
		iTween.MoveTo(this.gameObject, iTween.Hash("position", origPosition, "islocal", true,
			"delay", 2.5f, "oncomplete", "updateBarShowing", "oncompletetarget", this.gameObject,
			"oncompleteparams", true));
		
		dontAutohide = true;
	}
	
	/// <summary>
	/// dontAutohide stays true until updateBarShowing(false) clears it once the bar has finished
	/// hiding.
	/// </summary>
	void hideCardUpdateBar()
	{
		StopiTweens();
		
		iTween.MoveTo(this.gameObject, iTween.Hash("position", hiddenPosition, "islocal", true,
			"delay", 2.5f, "oncomplete", "updateBarShowing", "oncompletetarget", this.gameObject,
			"oncompleteparams", false));
		
		dontAutohide = true;
	}
	
	void StopiTweens()
	{
		iTween.Stop(this.gameObject);
	}
	
	/// <summary>
	/// Completion callback of the card-update tweens; it gives barShowing and dontAutohide the same
	/// value.
	/// </summary>
	void updateBarShowing(bool value)
	{
		dontAutohide = value;
		barShowing = value;
	}
}
