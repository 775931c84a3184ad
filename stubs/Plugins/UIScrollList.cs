// Stands in for EZ GUI's UIScrollList and UIListItemContainer: the list holds its items, parented under it; nothing is drawn or clipped.
using System.Collections.Generic;
using UnityEngine;

public class UIScrollList : MonoBehaviour, IUIObject
{
    public Vector2 viewableArea;
    public bool positionItemsImmediately = true;

    readonly List<IUIListObject> items = new List<IUIListObject>();
    bool enabledControl = true;
    float scrollPos;

    public int Count
    {
        get { return items.Count; }
    }

    public bool controlIsEnabled
    {
        get { return enabledControl; }
        set { enabledControl = value; }
    }

    // 0 is the top of the list, 1 the end.
    public float ScrollPosition
    {
        get { return scrollPos; }
        set { scrollPos = Mathf.Clamp(value, 0f, 1f); }
    }

    // Items have no measured size here, so they all fit in the viewable area.
    public float UnviewableArea
    {
        get { return 0f; }
    }

    // The item's IUIListObject: the UIListItemContainer it holds, or one added to it.
    public IUIListObject AddItem(GameObject itemGO)
    {
        UIListItemContainer item = itemGO.GetComponent<UIListItemContainer>();
        if (item == null)
            item = itemGO.AddComponent<UIListItemContainer>();
        InsertItem(item, items.Count);
        return item;
    }

    public void InsertItem(IUIListObject item, int position)
    {
        items.Remove(item);
        items.Insert(Mathf.Clamp(position, 0, items.Count), item);
        item.transform.parent = transform;
        Reindex();
    }

    public IUIListObject GetItem(int index)
    {
        if (index < 0 || index >= items.Count)
            return null;
        return items[index];
    }

    public void RemoveItem(int index, bool destroy)
    {
        IUIListObject item = GetItem(index);
        if (item != null)
            RemoveItem(item, destroy);
    }

    // A kept item leaves the list inactive and unparented, as EZ GUI does.
    public void RemoveItem(IUIListObject item, bool destroy)
    {
        if (!items.Remove(item))
            return;
        Release(item, destroy);
        Reindex();
    }

    public void ClearList(bool destroy)
    {
        foreach (IUIListObject item in items)
            Release(item, destroy);
        items.Clear();
        scrollPos = 0f;
    }

    void Release(IUIListObject item, bool destroy)
    {
        if ((item as Object) == null)
            return;
        if (destroy)
        {
            Destroy(item.gameObject);
            return;
        }
        item.transform.parent = null;
        item.gameObject.SetActive(false);
        UIListItemContainer c = item as UIListItemContainer;
        if (c != null)
            c.list = null;
    }

    void Reindex()
    {
        for (int i = 0; i < items.Count; i++)
        {
            UIListItemContainer c = items[i] as UIListItemContainer;
            if (c != null)
            {
                c.list = this;
                c.index = i;
            }
        }
    }

    public void ScrollListTo(float pos)
    {
        ScrollPosition = pos;
    }

    public void ScrollWheel(float amt)
    {
        ScrollPosition = scrollPos - amt;
    }

    // Items are laid out by the renderer only, which the stand-in does not rebuild.
    public void RepositionItems() { }
    public void SetupCameraAndSizes() { }
    public void UpdateCamera() { }

    GameObject IUIObject.gameObject { get { return gameObject; } }
    Transform IUIObject.transform { get { return transform; } }
    IUIContainer IUIObject.Container { get { return null; } }
    object IUIObject.Data { get { return null; } }
    bool IUIObject.DropHandled { set { } }
    void IUIObject.CancelDrag() { }
}

public class UIListItemContainer : MonoBehaviour, IUIListObject, IUIContainer
{
    internal UIScrollList list;
    internal int index = -1;

    public Rect ClippingRect { get; set; }

    public int Index
    {
        get { return index; }
    }

    public UIScrollList GetScrollList()
    {
        return list;
    }

    // Child controls need no registering: a control finds its container through its parents.
    public void ScanChildren() { }

    GameObject IUIObject.gameObject { get { return gameObject; } }
    Transform IUIObject.transform { get { return transform; } }
    IUIContainer IUIObject.Container { get { return null; } }
    object IUIObject.Data { get { return null; } }
    bool IUIObject.DropHandled { set { } }
    void IUIObject.CancelDrag() { }
}
