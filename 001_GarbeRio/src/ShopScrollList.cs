/*
 * Builds the shop's scrolling item list on a UIScrollList on the same GameObject. Every AddItem
 * overload follows one path: CreateShopListItem instantiates a prefab chosen by the light flag and
 * item type, wires its buttons to ListItemPressed or ListItemPressedSecondary, and records it in
 * itemsInUse. The overload then fills the item through the matching SetInfo and appends it to the
 * scroll list. ClearList and RemoveItem work from itemsInUse, so only items made by
 * CreateShopListItem are tracked there. Awake and Start fit the viewable area to the device and
 * camera.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GarbeRio.GameEngine;

public class ShopScrollList : MonoBehaviour {
    private UIScrollList scrollList;
	/// <summary>
	/// Tracks the items created by CreateShopListItem so ClearList can destroy them; ItemsInUse
	/// exposes this same list.
	/// </summary>
	private List<ShopListItem> itemsInUse = new List<ShopListItem>();
	
	public GameObject shopListItemPrefabNormal;
	public GameObject shopListItemPrefabLight;
	public GameObject shopBoosterListItemPrefabNormal;
	public GameObject shopBoosterListItemPrefabLight;
	
	public GameObject shopStarterDeckListItemPrefabNormal;
	public GameObject shopStarterDeckListItemPrefabLight;
	
	public GameObject shopListItemKickstarterPrefab;
	
	private void Awake() {
		scrollList = GetComponent<UIScrollList>();
		
		// Overrides the scene's viewable area and position for this screen size; Start, which runs
		// after Awake, adjusts these values further.
		if(MainSupport.IsIphone5) {
			Debug.Log("iphone5");
			scrollList.viewableArea = new Vector2(26.66667f, 40.9f);
			scrollList.transform.position = new Vector3(0,-7,0);
		}
	}
	
	private void Start() {
		// Reduces the visible height by the camera's y minus the iPad adjustment, and moves the
		// list down by that adjustment; UpdateCamera then applies the change. The main camera must
		// carry an iPadCameraAdjust component.
		scrollList.viewableArea -= new Vector2(0,Camera.main.transform.position.y - Camera.main.GetComponent<iPadCameraAdjust>().PositionAdjustment());
		scrollList.transform.position -= new Vector3(0, Camera.main.GetComponent<iPadCameraAdjust>().PositionAdjustment(), 0);
		scrollList.UpdateCamera();
	}
	
	public void AddItem(string title, string subtitle, string rightSide, SpriteRoot image, int diamondCount, int goldCount, ShopClickCallback callback, System.Object data, Card card, bool prefabLight, int itemType, bool active) {
		ShopListItem listItem = CreateShopListItem(subtitle, rightSide, callback, data, prefabLight, itemType);

		listItem.SetInfo(title, subtitle, rightSide, image, diamondCount, goldCount, callback, data, card);
		// Only this overload sets the button's active state; the others leave it as the prefab has
		// it.
		listItem.ActiveButton(active);

		scrollList.AddItem(listItem.gameObject);
	}
	
	public void AddItem(string title, string subtitle, string rightSide, SpriteRoot image, int diamondCount, int goldCount, ShopClickCallback callback, System.Object data, Card card, bool prefabLight, int itemType) {
		ShopListItem listItem = CreateShopListItem(subtitle, rightSide, callback, data, prefabLight, itemType);

        listItem.SetInfo(title, subtitle, rightSide, image, diamondCount, goldCount, callback, data, card);

		scrollList.AddItem(listItem.gameObject);
	}

	public void AddItem(int title, string subtitle, string rightSide, SpriteRoot image, int diamondCount, int goldCount, ShopClickCallback callback, System.Object data, Card card, bool prefabLight, int itemType) {
		ShopListItem listItem = CreateShopListItem(subtitle, rightSide, callback, data, prefabLight, itemType);

		listItem.SetInfo(title, subtitle, rightSide, image, diamondCount, goldCount, callback, data, card);

		scrollList.AddItem(listItem.gameObject);
	}
	
	public void AddItem(string title, string subtitle, string rightSide, GameObject image, int diamondCount, int goldCount, ShopClickCallback callback, System.Object data, Card card, bool prefabLight, int itemType) {
		ShopListItem listItem = CreateShopListItem(subtitle, rightSide, callback, data, prefabLight, itemType);
		
		listItem.SetInfo(title, subtitle, rightSide, image, diamondCount, goldCount, callback, data, card);
		
		scrollList.AddItem(listItem.gameObject);
	}
	
	public void AddItem(string title, string subtitle, string rightSide, string descriptionTitle, string description, SpriteRoot image, int diamondCount, int goldCount, ShopClickCallback callback, System.Object data, Card card, bool prefabLight, int itemType) {
		ShopListItem listItem = CreateShopListItem(subtitle, rightSide, callback, data, prefabLight, itemType);

        listItem.SetInfo(title, subtitle, rightSide, descriptionTitle, description, image, diamondCount, goldCount, callback, data, card);

		scrollList.AddItem(listItem.gameObject);
	}
	
	public void AddKickstarterItem() {
		// Kickstarter items bypass CreateShopListItem, so they get no button wiring and are not
		// added to itemsInUse, which means ClearList's Destroy loop never reaches them.
		ShopListItemKickstarter listItem = (Instantiate(this.shopListItemKickstarterPrefab) as GameObject).GetComponent<ShopListItemKickstarter>();

		scrollList.AddItem(listItem.gameObject);
	}
	
	public void RemoveItem(ShopListItem item, bool destroy) {
		// Removing the item from itemsInUse first stops ClearList from later destroying an item
		// the scroll list has already released.
		itemsInUse.Remove(item);
		scrollList.RemoveItem(item.gameObject.GetComponent(typeof(IUIListObject)) as IUIListObject, destroy);
	}
	
	public void ClearList() {
		// Empties the scroll list without destroying its entries; the tracked items are then
		// destroyed after a one-second delay, and tracking is reset.
		scrollList.ClearList(false);
		
		foreach(ShopListItem item in itemsInUse) {
			GameObject.Destroy(item.gameObject, 1);
		}		
		
		itemsInUse.Clear();
	}

	/// <summary>
	/// Only the three ItemType values select a prefab, so itemType must be one of them.
	/// </summary>
	private ShopListItem CreateShopListItem(string subtitle, string rightSide, ShopClickCallback callback, System.Object data, bool prefabLight, int itemType) {
		ShopListItem listItem = null;

		if(!prefabLight) {
			if(itemType == (int)ShopListItem.ItemType.ITEM_TYPE_NORMAL){
				listItem = (Instantiate(this.shopListItemPrefabNormal) as GameObject).GetComponent<ShopListItem>();
			}
			else if(itemType == (int)ShopListItem.ItemType.ITEM_TYPE_BOOSTER) {
				listItem = (Instantiate(this.shopBoosterListItemPrefabNormal) as GameObject).GetComponent<ShopListItem>();
			}
			else if(itemType == (int)ShopListItem.ItemType.ITEM_TYPE_STARTER_DECK) {
				listItem = (Instantiate(this.shopStarterDeckListItemPrefabNormal) as GameObject).GetComponent<ShopListItem>();
			}
		}
		else if(prefabLight) {
			if(itemType == (int)ShopListItem.ItemType.ITEM_TYPE_NORMAL) {
				listItem = (Instantiate(this.shopListItemPrefabLight) as GameObject).GetComponent<ShopListItem>();
			}
			else if(itemType == (int)ShopListItem.ItemType.ITEM_TYPE_BOOSTER) {
				listItem = (Instantiate(this.shopBoosterListItemPrefabLight) as GameObject).GetComponent<ShopListItem>();
			}
			else if(itemType == (int)ShopListItem.ItemType.ITEM_TYPE_STARTER_DECK) {
				listItem = (Instantiate(this.shopStarterDeckListItemPrefabLight) as GameObject).GetComponent<ShopListItem>();
			}
		}

        // Normal items send their one child button to Pressed. Boosters send both Button and
        // ButtonBuyBooster to Pressed. Starter decks send Button and ButtonBuyDeck to
        // PressedSecondary, and ButtonShowDeck to Pressed. These child names must match the
        // prefabs.
        if(itemType != (int)ShopListItem.ItemType.ITEM_TYPE_STARTER_DECK
           && itemType != (int)ShopListItem.ItemType.ITEM_TYPE_BOOSTER) {
		    listItem.GetComponentInChildren<UIButton>().AddValueChangedDelegate(ListItemPressed);
        }
		else if(itemType == (int)ShopListItem.ItemType.ITEM_TYPE_BOOSTER) {
			listItem.transform.FindChild("Button").GetComponent<UIButton>().AddValueChangedDelegate(ListItemPressed);
			listItem.transform.FindChild("ButtonBuyBooster").GetComponent<UIButton>().AddValueChangedDelegate(ListItemPressed);
		}
        else {
            listItem.transform.FindChild("Button").GetComponent<UIButton>().AddValueChangedDelegate(ListItemPressedSecondary);
            listItem.transform.FindChild("ButtonShowDeck").GetComponent<UIButton>().AddValueChangedDelegate(ListItemPressed);
            listItem.transform.FindChild("ButtonBuyDeck").GetComponent<UIButton>().AddValueChangedDelegate(ListItemPressedSecondary);
        }
        itemsInUse.Add(listItem);
		return listItem;
	}
	
	public void ListItemPressed(IUIObject uiObject) {
		// Reads the ShopListItem from the pressed control's Container, so the prefab must carry
		// the component there.
		ShopListItem item = uiObject.Container.gameObject.GetComponent<ShopListItem>();
		item.Pressed();
	}

    public void ListItemPressedSecondary(IUIObject uiObject) {
        ShopListItem item = uiObject.Container.gameObject.GetComponent<ShopListItem>();
        item.PressedSecondary();
    }
	
	public Vector2 ViewableArea {
		get {
			return scrollList.viewableArea;
		}
		// After resizing, nudges the list with a tiny scroll and recomputes its camera and sizes,
		// then repeats the nudge on a later frame. Invoke finds that method by the string "HACK",
		// so renaming the method means changing the string too.
		set {
			scrollList.viewableArea = value;

            scrollList.ScrollWheel(0.01f);
            scrollList.SetupCameraAndSizes();
            
            Invoke("HACK", 0.001f);
		}
	}

    private void HACK() {
        scrollList.ScrollWheel(0.01f);
    }

	public List<ShopListItem> ItemsInUse {
		get {
			return itemsInUse;
		}
	}
	
	public UIScrollList ScrollList {
		get {
			return scrollList;
		}
	}
}
