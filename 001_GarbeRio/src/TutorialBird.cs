/*
 * Shows a tutorial bird with a speech bubble that is sized to its text and placed at one of six
 * spots. The public SetupBird overloads build the upper-cased, colour-prefixed text and pass it to
 * SetBirdPosition. SetBirdPosition picks depth, wrap width and bird frame, then calls the private
 * SetupBird, which sets the text, resizes the bubble, places the bird and mirrors parts so the
 * bubble faces the centre.
 */
using UnityEngine;

public class TutorialBird : MonoBehaviour {
	
	public 	GameObject		speechBaseGO;
	public 	GameObject		bubbleGO;
	public 	GameObject		bubbleTextGO;
	
	private BirdScale _birdScale;
	/// <summary>
	/// Setting the scale plays the "bird" animation at the frame whose index is the enum value and
	/// then pauses it, so LARGE (0) and SMALL (1) each hold one frame.
	/// </summary>
	private BirdScale  birdScale
	{
		get { return _birdScale; }
		set
		{
			_birdScale = value;
			transform.GetComponentInChildren<PackedSprite>().PlayAnim("bird", (int)_birdScale);
			transform.GetComponentInChildren<PackedSprite>().PauseAnim();
		}
	}
	
	private PackedSprite 	speechBase;	
	private SimpleSprite	bgd;

	private SimpleSprite	bubble;
	private SpriteText		bubbleText;
	
	public enum BirdPosition
	{
		CENTER, CENTER_DOWN, RIGHT_UP, RIGHT_DOWN, LEFT_UP, LEFT_DOWN	
	}
	
	private const float margin = 2;
	
	public enum BubbleDirection 
	{
		RIGHT_UP, RIGHT_DOWN, LEFT_UP, LEFT_DOWN	
	}
		
	private enum BirdScale
	{
		LARGE, SMALL
	}
	
	void Awake()
	{
		speechBase 		= speechBaseGO.transform.GetComponentInChildren<PackedSprite>();
		bubble			= bubbleGO.transform.GetComponentInChildren<SimpleSprite>();
		bubbleText		= bubbleTextGO.transform.GetComponentInChildren<SpriteText>();
		
		// The speech base is parked far from view until a setup moves it back through its local
		// position; HideBubble parks it the same way.
		speechBase.transform.position = new Vector3(120, 120, 120);
		
		bgd = transform.FindChild("Background darkener").GetComponentInChildren<SimpleSprite>();
	}
	
	// Use this for initialization
	void Start () 
	{
	}
	
	public void SetupBird(string tweet, BirdPosition position, bool zHax = false)
	{
		// Unlike the other overloads, this one leaves bubbleText.Text alone and lets the private
		// SetupBird assign it.
		string finalString = Color.black + tweet.ToUpper();
		SetBirdPosition(finalString, position, zHax);
	}

	public void SetupBird(string tweet, string grayTweet, BirdPosition position, bool zHax = false)
	{
		// A null tweet leaves only the gray line; otherwise a blank line separates the black text
		// from the gray text.
		string finalString = (tweet == null ? string.Empty : Color.black + tweet.ToUpper() + "\n\n") + Color.gray + grayTweet.ToUpper();
		bubbleText.Text = finalString;
		
		SetBirdPosition(finalString, position, zHax);
	}

	public void SetupBird(string grayTweet, bool grayOnly, BirdPosition position, bool zHax = false)
	{
		string finalString = Color.gray + grayTweet.ToUpper() ;
		bubbleText.Text = finalString;
		
		SetBirdPosition(finalString, position, zHax);
	}

	private void SetupBird(string tweet, Vector3 position, BubbleDirection direction)
	{
		// The text is assigned after SetBirdPosition has set maxWidth, so the width and line count
		// that CalculateBubbleSize reads follow this spot's wrap width.
		bubbleText.Text = tweet;
		
		CalculateBubbleSize();
		
		transform.localPosition = position;
		switch(direction)
		{
			case BubbleDirection.RIGHT_UP:
				transform.localScale = Vector3.one;
				
				// Only this case reads birdScale, which must be set before this call: the large
				// centre bird puts the speech base at x 6, and a small bird puts it at x 3.
				if (birdScale == BirdScale.SMALL)
				{
					speechBase.transform.localPosition = new Vector3(3, 2, -1);
				}
				else if (birdScale == BirdScale.LARGE)
				{			
					speechBase.transform.localPosition = new Vector3(6, 2, -1);
				}
				speechBase.transform.localScale = Vector3.one;
				
				bubbleText.transform.localScale = new Vector3(1,1,1);
				bubbleText.Anchor = SpriteText.Anchor_Pos.Lower_Center;
				break;
			// Downward bubbles flip the speech base on y and anchor the text at Upper_Center,
			// leftward ones mirror the whole bird on x, and the text scale carries the same flips.
			case BubbleDirection.RIGHT_DOWN:
				transform.localScale = Vector3.one;
				speechBase.transform.localPosition = new Vector3(3, -1, -1);
				speechBase.transform.localScale = new Vector3(1,-1,1);
				
				bubbleText.transform.localScale = new Vector3(1,-1,1);
				bubbleText.Anchor = SpriteText.Anchor_Pos.Upper_Center;
				break;
			case BubbleDirection.LEFT_UP:
				transform.localScale = new Vector3(-1, 1, 1);
				speechBase.transform.localPosition = new Vector3(3, 2, -1);
				speechBase.transform.localScale = Vector3.one;
				
				bubbleText.transform.localScale = new Vector3(-1,1,1);
				bubbleText.Anchor = SpriteText.Anchor_Pos.Lower_Center;
				break;
			case BubbleDirection.LEFT_DOWN:
				transform.localScale = new Vector3(-1, 1, 1);
				speechBase.transform.localPosition = new Vector3(3, -1, -1);
				speechBase.transform.localScale = new Vector3(1,-1,1);
				
				bubbleText.transform.localScale = new Vector3(-1,-1,1);
				bubbleText.Anchor = SpriteText.Anchor_Pos.Upper_Center;
				break;
			default:
				transform.localScale = Vector3.one;
				speechBase.transform.localPosition = new Vector3(3, 2, -1);
				speechBase.transform.localScale = Vector3.one;
				
				bubbleText.transform.localScale = new Vector3(1,1,1);
				bubbleText.Anchor = SpriteText.Anchor_Pos.Lower_Center;
				break;
		}
	}
	
	private void SetBirdPosition(string tweet, BirdPosition position, bool zHax)
	{
		// zHax places the bird at -45 on z instead of -15.
		float hax = zHax ? -45 : -15;
		
		switch(position)
		{
			case BirdPosition.CENTER:
				bubbleText.maxWidth = 11;
				birdScale = BirdScale.LARGE;
				SetupBird(tweet, new Vector3(0, 0, hax), BubbleDirection.RIGHT_UP);
				break;
			case BirdPosition.CENTER_DOWN:
				bubbleText.maxWidth = 11;
				birdScale = BirdScale.LARGE;
				SetupBird(tweet, new Vector3(0, -6, hax), BubbleDirection.RIGHT_UP);
				break;
			// Corner birds are small, wrap text at 6.5 and open their bubble toward the centre: a
			// bird at upper right (10, 17) gets a LEFT_DOWN bubble.
			case BirdPosition.RIGHT_UP:
				bubbleText.maxWidth = 6.5f;
				birdScale = BirdScale.SMALL;
				SetupBird(tweet, new Vector3(10, 17, hax), BubbleDirection.LEFT_DOWN);
				break;		
			case BirdPosition.RIGHT_DOWN:
				bubbleText.maxWidth = 6.5f;
				birdScale = BirdScale.SMALL;
				SetupBird(tweet, new Vector3(10, -17, hax), BubbleDirection.LEFT_UP);
				break;		
			case BirdPosition.LEFT_UP:
				bubbleText.maxWidth = 6.5f;
				birdScale = BirdScale.SMALL;
				SetupBird(tweet, new Vector3(-10, 17, hax), BubbleDirection.RIGHT_DOWN);
				break;		
			case BirdPosition.LEFT_DOWN:
				bubbleText.maxWidth = 6.5f;
				birdScale = BirdScale.SMALL;
				SetupBird(tweet, new Vector3(-10, -17, hax), BubbleDirection.RIGHT_UP);
				break;		
			default:
				bubbleText.maxWidth = 11;
				birdScale = BirdScale.LARGE;
				SetupBird(tweet, new Vector3(0, 0, hax), BubbleDirection.RIGHT_UP);
				break;
		}
	}

	public void HideBubble()
	{
		speechBase.transform.position = new Vector3(200, 200, 200);
	}
	
	public void ShowBackground()
	{
		bgd.Hide(false);
	}

	public void HideBackground()
	{
		bgd.Hide(true);
	}
	
	private void CalculateBubbleSize()
	{
		// The size falls back to 4 by 2.8 when the text has no measured size, then is padded by 3
		// and 2: text 6 wide with two lines of base height 1 gives a 9 by 4 bubble.
		float width 	= bubbleText.TotalWidth > 0 ? bubbleText.TotalWidth : 4;
		float height 	= bubbleText.BaseHeight > 0 ? bubbleText.BaseHeight * bubbleText.GetDisplayLineCount() : 2.8f;
		bubble.SetSize(width + 3, height + 2);
		
		// Any box collider is matched to the resized bubble's size and centre.
		if (bubble.collider != null && bubble.collider is BoxCollider)
		{
			BoxCollider bc = (BoxCollider)bubble.collider;
			bc.size = new Vector3(bubble.width, bubble.height, 0);
			bc.center = bubble.GetCenterPoint();
		}
	}
}
