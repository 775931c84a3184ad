// Stands in for EZ GUI's controls (UIButton, UIButton3D, UITextField, UIProgressBar, UIStateToggleBtn) and their input types.
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public delegate void PointerInfoDelegate(POINTER_INFO ptr);

public struct POINTER_INFO
{
    public enum INPUT_EVENT
    {
        PRESS,
        RELEASE,
        RELEASE_OFF,
        TAP,
        DRAG
    }

    public INPUT_EVENT evt;
    public bool active;
    public Vector3 devicePos;
    public Vector3 origPos;
    public Ray ray;
    public IUIObject targetObj;
}

public struct KEYBOARD_INFO
{
}

public struct EZDragDropParams
{
    public EZDragDropEvent evt;
    public IUIObject dragObj;
    public POINTER_INFO ptr;
}

public interface IUIObject
{
    GameObject gameObject { get; }
    Transform transform { get; }
    IUIContainer Container { get; }
    object Data { get; }
    bool DropHandled { set; }
    void CancelDrag();
}

public interface IUIContainer : IUIObject
{
}

public interface IUIListObject : IUIObject
{
}

public class AutoSpriteControlBase : AutoSpriteBase, IUIObject
{
    public MonoBehaviour scriptWithMethodToInvoke;
    public string methodToInvoke = "";
    public SpriteText spriteText;
    public object data;
    public bool UseDefaultCancelDragAnim;

    protected EZValueChangedDelegate changeDelegate;
    EZInputDelegate inputDelegate;
    EZDragDropDelegate dragDropDelegate;

    public bool controlIsEnabled { get; set; } = true;

    public object Data
    {
        get { return data; }
        set { data = value; }
    }

    public bool IsDraggable { get; set; }

    // The stand-in has no dragging finger: a drag never starts.
    public bool IsDragging { get { return false; } }

    public bool DropHandled { get; set; }

    // Nothing is ever being dragged in the stand-in, so there is nothing to cancel.
    public void CancelDrag() { }

    GameObject IUIObject.gameObject { get { return gameObject; } }
    Transform IUIObject.transform { get { return transform; } }

    // The list item this control sits in, if any.
    public IUIContainer Container
    {
        get
        {
            for (Transform t = transform.parent; t != null; t = t.parent)
            {
                UIListItemContainer c = t.GetComponent<UIListItemContainer>();
                if (c != null)
                    return c;
            }
            return null;
        }
    }

    public void SetValueChangedDelegate(EZValueChangedDelegate del) { changeDelegate = del; }
    public void AddValueChangedDelegate(EZValueChangedDelegate del) { changeDelegate += del; }
    public void RemoveValueChangedDelegate(EZValueChangedDelegate del) { changeDelegate -= del; }

    public void SetInputDelegate(EZInputDelegate del) { inputDelegate = del; }
    public void AddInputDelegate(EZInputDelegate del) { inputDelegate += del; }
    public void RemoveInputDelegate(EZInputDelegate del) { inputDelegate -= del; }

    public void SetDragDropDelegate(EZDragDropDelegate del) { dragDropDelegate = del; }
    public void AddDragDropDelegate(EZDragDropDelegate del) { dragDropDelegate += del; }
    public void RemoveDragDropDelegate(EZDragDropDelegate del) { dragDropDelegate -= del; }

    // Stand-in only: a finger presses and lifts on the control (PRESS, then TAP). False when the
    // control can't take input: inactive, hidden, disabled, or UIManager input blocked.
    public bool Tap()
    {
        if (this == null || !gameObject.activeInHierarchy || !controlIsEnabled || IsHidden() || UIManager.instance.blockInput)
            return false;
        Send(POINTER_INFO.INPUT_EVENT.PRESS);
        Send(POINTER_INFO.INPUT_EVENT.TAP);
        return true;
    }

    // Stand-in only: a finger presses the control at the first screen point, drags through the
    // others and lifts at the last (PRESS, a DRAG for each point after the first, RELEASE), as EZ
    // GUI sends it to the control's input delegates. False when the control can't take input.
    public bool Drag(params Vector3[] screenPoints)
    {
        if (this == null || !gameObject.activeInHierarchy || !controlIsEnabled || IsHidden() || UIManager.instance.blockInput)
            return false;
        Send(POINTER_INFO.INPUT_EVENT.PRESS, screenPoints[0], screenPoints[0]);
        for (int i = 1; i < screenPoints.Length; i++)
            Send(POINTER_INFO.INPUT_EVENT.DRAG, screenPoints[i], screenPoints[0]);
        Send(POINTER_INFO.INPUT_EVENT.RELEASE, screenPoints[screenPoints.Length - 1], screenPoints[0]);
        return true;
    }

    void Send(POINTER_INFO.INPUT_EVENT evt)
    {
        Send(evt, transform.position, transform.position);
    }

    // As EZ GUI: the input delegates see every event; a tap fires the value-changed delegates
    // and the method named on the script.
    void Send(POINTER_INFO.INPUT_EVENT evt, Vector3 devicePos, Vector3 origPos)
    {
        POINTER_INFO ptr = new POINTER_INFO();
        ptr.evt = evt;
        ptr.active = true;
        ptr.targetObj = this;
        ptr.devicePos = devicePos;
        ptr.origPos = origPos;
        UIManager.instance.Dispatch(ptr);
        if (inputDelegate != null)
            inputDelegate(ref ptr);
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
            Tapped();
    }

    protected virtual void Tapped()
    {
        if (changeDelegate != null)
            changeDelegate(this);
        CallByName(scriptWithMethodToInvoke, methodToInvoke);
    }

    // Calls a method without parameters by name, private ones too, as MonoBehaviour.Invoke does.
    internal static void CallByName(MonoBehaviour script, string method)
    {
        if (script == null || string.IsNullOrEmpty(method))
            return;
        for (Type t = script.GetType(); t != null; t = t.BaseType)
        {
            MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            if (m == null)
                continue;
            try
            {
                m.Invoke(script, null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            return;
        }
        Debug.LogError("Trying to Invoke method: " + script.GetType().Name + "." + method + " couldn't be called.");
    }
}

public class UIButton : AutoSpriteControlBase
{
    public enum CONTROL_STATE
    {
        NORMAL,
        DISABLED
    }

    public void SetControlState(CONTROL_STATE s)
    {
        controlIsEnabled = s != CONTROL_STATE.DISABLED;
    }
}

public class UIProgressBar : AutoSpriteControlBase
{
    public float Value { get; set; }
}

public class UIStateToggleBtn : AutoSpriteControlBase
{
}

public class UIButton3D : MonoBehaviour
{
    public MonoBehaviour scriptWithMethodToInvoke;
    public string methodToInvoke = "";

    // Stand-in only: a finger taps the button (its press reaches UIManager's listeners too); false
    // when it is inactive or UIManager input is blocked.
    public bool Tap()
    {
        if (this == null || !gameObject.activeInHierarchy || UIManager.instance.blockInput)
            return false;
        UIManager.instance.Dispatch(new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.PRESS, active = true });
        AutoSpriteControlBase.CallByName(scriptWithMethodToInvoke, methodToInvoke);
        return true;
    }
}

// Text is what the field holds. SetInputText is how the keyboard (or the host) types: it fires the
// value-changed delegates. Commit() is the stand-in's Return key.
public class UITextField : AutoSpriteControlBase, IKeyFocusable
{
    public string text = "";

    EZKeyboardCommitDelegate commitDelegate;

    public string Text
    {
        get { return text; }
        set { text = value ?? ""; }
    }

    public void SetCommitDelegate(EZKeyboardCommitDelegate del)
    {
        commitDelegate = del;
    }

    public string SetInputText(string inputText, ref int insertPt)
    {
        Text = inputText;
        insertPt = text.Length;
        if (changeDelegate != null)
            changeDelegate(this);
        return text;
    }

    // As EZ GUI: the method named on the script, then the commit delegate.
    public void Commit()
    {
        CallByName(scriptWithMethodToInvoke, methodToInvoke);
        if (commitDelegate != null)
            commitDelegate(this);
    }

    // A tapped field takes the keyboard focus; it commits only on Commit().
    protected override void Tapped()
    {
        UIManager.instance.FocusObject = this;
    }

    string IKeyFocusable.GetInputText(ref KEYBOARD_INFO info) { return text; }
    string IKeyFocusable.Content { get { return text; } }
    bool IKeyFocusable.Password { get { return false; } }
    // A one-line field has no caret lines to move between, and losing focus changes nothing held.
    void IKeyFocusable.LostFocus() { }
    void IKeyFocusable.GoUp() { }
    void IKeyFocusable.GoDown() { }
}
