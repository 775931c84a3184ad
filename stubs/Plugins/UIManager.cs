// Stands in for EZ GUI's UIManager (the input hub: lock, focus, pointer listeners) and UIPanelManager (panels as named children).
using UnityEngine;

public class UIManager : MonoBehaviour
{
    static UIManager s_Instance;

    // True while LockInput holds: taps are then ignored.
    public bool blockInput;

    int lockCount;
    PointerInfoDelegate mouseTouchListeners;

    public IUIObject FocusObject { get; set; }

    // The scene's UIManager, or one made on demand.
    public static UIManager instance
    {
        get
        {
            if (s_Instance == null)
                s_Instance = (UIManager)FindObjectOfType(typeof(UIManager));
            if (s_Instance == null)
                s_Instance = new GameObject("UIManager").AddComponent<UIManager>();
            return s_Instance;
        }
    }

    void Awake()
    {
        if (s_Instance == null)
            s_Instance = this;
    }

    public void LockInput()
    {
        lockCount++;
        blockInput = true;
    }

    // Each call undoes one LockInput; force undoes them all.
    public void UnlockInput(bool force)
    {
        lockCount = force ? 0 : lockCount - 1;
        if (lockCount <= 0)
        {
            lockCount = 0;
            blockInput = false;
        }
    }

    public void AddMouseTouchPtrListener(PointerInfoDelegate del)
    {
        mouseTouchListeners += del;
    }

    public void RemoveMouseTouchPtrListener(PointerInfoDelegate del)
    {
        mouseTouchListeners -= del;
    }

    // Every pointer event (a stand-in tap) reaches the listeners first.
    internal void Dispatch(POINTER_INFO ptr)
    {
        if (mouseTouchListeners != null)
            mouseTouchListeners(ptr);
    }
}

// The panels are the manager's child GameObjects, by name: the one brought in is active, the others not.
public class UIPanelManager : MonoBehaviour
{
    public enum MENU_DIRECTION
    {
        Forwards
    }

    GameObject current;

    public void BringIn(string panelName)
    {
        Transform panel = transform.FindChild(panelName);
        if (panel == null)
        {
            Debug.LogError("UIPanelManager: no panel named " + panelName);
            return;
        }
        if (current != null && current != panel.gameObject)
            current.SetActive(false);
        current = panel.gameObject;
        current.SetActive(true);
    }

    public void BringInImmediate(string panelName)
    {
        BringIn(panelName);
    }

    public void Dismiss(MENU_DIRECTION dir)
    {
        if (current != null)
            current.SetActive(false);
        current = null;
    }
}
