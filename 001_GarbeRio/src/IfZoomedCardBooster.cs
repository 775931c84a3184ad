using UnityEngine;

/// <summary>
/// Zoomed booster card that leaves the screen on a tap (to the right) or a drag-and-release in the
/// swiped direction, then reports back to the ShopBoosterView.
/// </summary>
public class IfZoomedCardBooster : IfZoomedCard {

    Vector3 thOrigPos = Vector3.zero; //used to reset th localpos after drag
    float swipeThreshold = 2.5F; //distance the finger needs to travel before swipe is determined
    bool firstUpdate = true;
    float dragOffset; //used to determine where the new card position will be

    private SwipeDirection direction = SwipeDirection.NONE;

    enum SwipeDirection { NONE = -1, LEFT, RIGHT, UP, DOWN }

    bool swiped = false; //determines if the player swiped his finger

    UIButton touchHandler;
    public ShopBoosterView sbv;

    #region move card stuff
    //Stuff used to move the card away after placing it
    Vector3 visiblePos = new Vector3(0, -2.15F, -18);
    Vector3 hiddenPos = new Vector3(0, -2.15F, -15);

    private bool _hidden;
    public bool Hidden
    {
        get
        {
            return _hidden;
        }
        set
        {
            _hidden = value;
            if(_hidden)
            {
                transform.localPosition = hiddenPos;
                if(touchHandler != null)
                {
                    touchHandler.IsDraggable = false;
                }
            }
            else
            {
                transform.localPosition = visiblePos;
                if(touchHandler != null)
                {
                    touchHandler.IsDraggable = true;
                }
            }
        }
    }

    public bool LastCard { get; set; }
    #endregion

    protected override void Start()
    {
        base.Start();
        touchHandler = transform.FindChild("TouchHandler").GetComponent<UIButton>();

        SetDelegates();
    }

    public void SetDelegates()
    {
        touchHandler.SetDragDropDelegate(EZDragDropDelegate);
        touchHandler.SetInputDelegate(EZInputDelegate);
    }

    public void ReleaseDelegates()
    {
        touchHandler.RemoveDragDropDelegate(EZDragDropDelegate);
        touchHandler.RemoveInputDelegate(EZInputDelegate);
    }

    public void EZInputDelegate(ref POINTER_INFO ptr)
    {
        // A hidden card ignores all input.
        if(Hidden)
        {
            return;
        }

        // A tap always sends the card off to the right, the same amount as a right swipe.
        if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            UIManager.instance.LockInput();
            iTween.MoveBy(gameObject, iTween.Hash("amount",
                                                  new Vector3(27, 0, 0),
                                                  "time",
                                                  0.3F,
                                                  "oncomplete",
                                                  "HidingComplete"));
            sbv.MovePileImage();
        }

        else if(ptr.active && swiped == false)
        {
            float yDistance = (ptr.origPos.y - ptr.devicePos.y);
            float xDistance = (ptr.origPos.x - ptr.devicePos.x);

            if(yDistance < -swipeThreshold || yDistance > swipeThreshold ||
               xDistance > swipeThreshold || xDistance < -swipeThreshold)
            {
                swiped = true;
            }

            if(swiped)
            {
                if(Mathf.Abs(yDistance) > Mathf.Abs(xDistance))
                {
                    direction = ( yDistance < 0 ? SwipeDirection.UP : SwipeDirection.DOWN );
                }
                else
                {
                    direction = ( xDistance < 0 ? SwipeDirection.RIGHT : SwipeDirection.LEFT );
                }
            }

        }
        else if(ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE ||
                ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
        {
            swiped = false;
        } 
    }

    #region dragstuff
    public virtual void EZDragDropDelegate(EZDragDropParams parms)
    {
        if(Hidden)
        {
            return;
        }

        switch (parms.evt)
        {

        case EZDragDropEvent.StartDrag: 
            // Zero means "not yet recorded"; HidingComplete resets it so the next drag records a
            // fresh origin.
            if( thOrigPos == Vector3.zero)
            {
                thOrigPos = touchHandler.transform.localPosition;
            }
            break;

        case EZDragDropEvent.Cancelled:
            direction = SwipeDirection.NONE;
            break;

        // With no swipe detected the direction is NONE; the touch handler is put back and the
        // card stays.
        case EZDragDropEvent.Dropped: 
            if(direction == SwipeDirection.NONE)
            {
                touchHandler.transform.localPosition = thOrigPos;
                firstUpdate = true;
                dragOffset = 0;
                break;
            }
            UIManager.instance.LockInput();
            sbv.MovePileImage();
            iTween.MoveBy(gameObject, iTween.Hash("amount", 
                                                  GetVectorForDirection(direction), 
                                                  "time", 
                                                  0.3F, 
                                                  "oncomplete", 
                                                  "HidingComplete"));
            direction = SwipeDirection.NONE;
            firstUpdate = true;
            dragOffset = 0;
            break;
        }
    }

    /// <summary>
    /// Called by iTween when the exit move ends: resets the touch handler and swipe state, then
    /// either closes the view after the last card or hands over to the next.
    /// </summary>
    void HidingComplete()
    { 
        thOrigPos = Vector3.zero;
        touchHandler.transform.localPosition = thOrigPos;
        direction = SwipeDirection.NONE;
        swiped = false;
        if(LastCard)
        {
            sbv.Hide(true, false, true);
        }
        else
        {
            sbv.HidingComplete(this);
        }
    }

    public void BoosterHidingComplete()
    {
        sbv.BoosterHidingComplete();
    }

    /// <summary>
    /// Follows the finger only along the swiped axis and only outward, so the card never moves back
    /// towards the centre during the drag.
    /// </summary>
    private void GetPosition()
    {

        // Records the touch handler's position on the first frame of the drag with a direction as
        // the zero point for later deltas.
        if(firstUpdate && direction != SwipeDirection.NONE)
        {
            if(direction == SwipeDirection.UP || direction == SwipeDirection.DOWN)
            {
                dragOffset = touchHandler.transform.position.y; 
            }
            else if(direction == SwipeDirection.LEFT || direction == SwipeDirection.RIGHT)
            {
                dragOffset = touchHandler.transform.position.x;
            }

            firstUpdate = false;
        }

        Vector3 newPos = transform.position; //get the current card position
        
        switch(direction)
        {
            case SwipeDirection.UP:
                //if delta is positive, finger moved up. if current card y pos is smaller than delta, update it
                if(touchHandler.transform.position.y - dragOffset > newPos.y)
                {
                    newPos.y = touchHandler.transform.position.y - dragOffset;
                }
                break;
            case SwipeDirection.DOWN:
                //if delta is negative, finger moved down. if card y pos is higher than delta, update it
                if(touchHandler.transform.position.y - dragOffset < newPos.y)
                {
                    newPos.y = touchHandler.transform.position.y - dragOffset;
                }
                break;
            case SwipeDirection.LEFT:
                //if delta is negative, finger moved left. if card x pos is higher than delta, update it
                if(touchHandler.transform.position.x - dragOffset < newPos.x)
                {
                    newPos.x = touchHandler.transform.position.x - dragOffset;
                }
                break;
            case SwipeDirection.RIGHT:
                //if delta is positive, finger moved right. if card x is smaller than delta, update it
                if(touchHandler.transform.position.x - dragOffset > newPos.x)
                {
                    newPos.x = touchHandler.transform.position.x - dragOffset;
                }
                break;                
        }
        
        transform.position = newPos; //update the card position
    }

    /// <summary>
    /// Exit moves: 40 units vertically or 27 horizontally.
    /// </summary>
    private Vector3 GetVectorForDirection(SwipeDirection direction)
    {
        switch(direction)
        {
            case SwipeDirection.UP:
                return new Vector3(0, 40, 0);
            case SwipeDirection.DOWN:
                return new Vector3(0, -40, 0);
            case SwipeDirection.LEFT:
                return new Vector3(-27, 0, 0);
            case SwipeDirection.RIGHT:
                return new Vector3(27, 0, 0);
            default:
                return Vector3.zero;
        }
    }

    private void Update()
    {
        if(touchHandler != null)
        {
            if(touchHandler.IsDragging)
            {
                GetPosition();
            }
        }
    }

    #endregion dragstuff
}
