using UnityEngine;

/// <summary>
/// Delegate for EZGUI input events.
/// </summary>
public delegate void EZInputDelegate(ref POINTER_INFO ptr);

/// <summary>
/// Delegate for EZDragDropControl. 
/// </summary>
public delegate void EZDragDropDelegate(EZDragDropParams parms);

/// <summary>
/// Phases of a drag, passed to drag-drop handlers.
/// </summary>
public enum EZDragDropEvent
{
    Begin,	  // A drag has begun.
    Update,   // A drag is underway.
    DragEnter,// Mouse pointer entered drop-enabled control.
    DragExit, // Mouse pointer exited drop-enabled control.
    Cancelled,// Drag cancelled.
    CancelDone,// Drag cancelled and completed.
    Dropped,  // Drag dropped
    Grab,     // Control grabbed, before any movement.
    Start,    // A drag has started.
    StartDrag,// The pointer began moving the control.
}

/// <summary>
/// Delegate called when a keyboard-focusable control commits its input. 
/// </summary>
public delegate void EZKeyboardCommitDelegate(IKeyFocusable control);

public delegate void EZValueChangedDelegate(IUIObject obj);

public interface IKeyFocusable
{
    void LostFocus();
    /// <summary>
    /// insertPt is passed by ref, so the implementer may change it.
    /// </summary>
    string SetInputText(string inputText, ref int insertPt);
    string GetInputText(ref KEYBOARD_INFO info);
    void Commit();
    void SetCommitDelegate(EZKeyboardCommitDelegate del);
    string Content { get; }
    bool Password { get; }
    void GoUp();
    void GoDown();
}

public interface IDismissable
{
    void IDismissable_Dismiss(float time);
}

public delegate UnityEngine.Object AssetLoaderDelegate(string path, System.Type type);
public delegate string GUIDFromPathDelegate(string guid);
public delegate string GetAssetPathDelegate(UnityEngine.Object asset);

/// <summary>
/// Lets a type carry its own prev and next links.
/// </summary>
public interface IEZLinkedListItem<T>
{
    T prev { get; set; }
    T next { get; set; }
}

public interface IGUIScriptSelector
{
    MonoBehaviour DrawScriptSelection(MonoBehaviour script, ref string method);
}

public interface IGUIHelper
{
    System.Enum EnumField(string label, System.Enum selected);
    Color ColorField(string label, Color color);
    Vector3 Vector3Field(string label, Vector3 val);
    float FloatField(string label, float val);
    string TextField(string label, string val);
    UnityEngine.Object ObjectField(
        string label,
        System.Type type,
        UnityEngine.Object obj
        );
}

/// <summary>
/// Values are spaced by 10, from Background at 10 down to Popup at -40, with Base at 0.
/// </summary>
public enum DepthLayer
{
    Background = 10,
    Base = 0,
    Gui = -10,
    Overlay = -20,
    Loader = -30,
    Popup = -40
}

/// <summary>
/// Bit flags meant to be combined with |. All sets the low 16 bits, which covers every flag listed.
/// </summary>
public enum ControlCopyFlags
{
    Appearance = 0x1,
    Sound = 0x2,
    Text = 0x4,
    Data = 0x8,
    State = 0x10,
    Transitions = 0x20,
    Invocation = 0x40,
    Settings = 0x80,
    DragDrop = 0x100,
    All = 0xFFFF
}

public enum FacebookSessionLoginBehavior
{
	SSO_ONLY,
	SSO_WITH_FALLBACK,
	SUPPRESS_SSO
}

public enum FacebookSessionDefaultAudience
{
	None = 0,
	OnlyMe = 1,
	Friends = 2,
	Everyone = 3
}
