using System;
using UnityEngine;
using GarbeRio.GameEngine;

/// <summary>
/// The shop screen: it switches the sub-pages, fills the ShopScrollList and handles buying,
/// selling and elite conversion. The Shop* scripts are its parts.
/// </summary>
public class Shop : MonoBehaviour
{
    public static Shop Instance { get; private set; }

    public enum SUB_STATE
    {
        MAIN,
        INFLUENCE,
        BOOSTER,
        BOOSTER_OPEN,
        BOOSTER_LIST,
        STARTER_DECKS,
        DECK_VIEW,
        CARD_SHOP,
        HERO_SHOP,
        PLAYSETS,
        VOUCHERS,
        SUBSCRIPTION_SHOP,
        CARD_MARKET,
        EXTRAS,
        FACTION_SHOP,
        MY_COLLECTION
    }

    public delegate void MyCollectionDelayHelper();

    public static event Action<SUB_STATE> SubStateChangeEvent;

    public event Action<bool> BuyButtonStateChangedEvent;
    public event Action<bool> SellButtonStateChangedEvent;
    public event Action<bool> ConvertButtonStateChangedEvent;

    public ShopInfluenceCounter InfluenceCounter;

    public TutorialBird TutorialBird;
    public BlinkingText BlinkingText;
    public GameObject TutorialClickDisabler;
    public GameObject TutorialBGDarkener;

    public SUB_STATE SubState { get; private set; }
    public bool CanBuy { get; private set; }
    public int ActiveProductPrice { get; private set; }
    public int ActiveProductCount { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    public static void Release()
    {
        Instance = null;
    }

    public static void ChangeSubState(SUB_STATE newSubState)
    {
        throw new System.NotImplementedException();
    }

    public void ChangeSubStateToMyCollection()
    {
        throw new System.NotImplementedException();
    }

    public bool IsActiveProductPurchasedHero()
    {
        throw new System.NotImplementedException();
    }

    public void UpdateCardsFromServer()
    {
        throw new System.NotImplementedException();
    }

    public void CardShopViewCardCallback(Card card, int stackType)
    {
        throw new System.NotImplementedException();
    }

    public void EnableLoader(string text)
    {
        throw new System.NotImplementedException();
    }

    public void DisableLoader()
    {
        throw new System.NotImplementedException();
    }

    public void ShowBackButton()
    {
        throw new System.NotImplementedException();
    }

    public void HideBackButton()
    {
        throw new System.NotImplementedException();
    }

    public ShopScrollList GetScrollList()
    {
        throw new System.NotImplementedException();
    }

    public ShopListItem GetShopListItem(SUB_STATE subState)
    {
        throw new System.NotImplementedException();
    }

    public ShopListItem GetShopListItem(string factionName)
    {
        throw new System.NotImplementedException();
    }

    public ShopListItem GetFirstShopListItemOwnedByUser()
    {
        throw new System.NotImplementedException();
    }

    public void DisableNetherItems()
    {
        throw new System.NotImplementedException();
    }

    public void RepositionWithDelay(MyCollectionDelayHelper helper, float delay)
    {
        throw new System.NotImplementedException();
    }

    public void DarkenZoomViewCard(bool darken)
    {
        throw new System.NotImplementedException();
    }

    public void DelayedAllowInput(float delay)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Called by name from the tutorial click disabler.
    /// </summary>
    public void NextTutorialTurnPart()
    {
        throw new System.NotImplementedException();
    }
}
