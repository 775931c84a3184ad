/*
 * Drives one row of the shop list for a card, hero or pack. Awake caches the row's children by
 * name. One of the SetInfo overloads then fills the titles, image, click callback and payload,
 * parses a price from the right-side text and writes the counts into the subtitle. UpdatePrices
 * later recolors that price against the available influence, and Pressed and PressedSecondary
 * forward the stored payload to the callback. The tutorial info button opens a popup whose
 * description is chosen by the title's translation ID.
 */
using UnityEngine;

/*
 *  A card, hero or pack item in the shop list.
 */
public class ShopListItem : MonoBehaviour
{
    public enum ItemType { ITEM_TYPE_NORMAL, ITEM_TYPE_BOOSTER, ITEM_TYPE_STARTER_DECK }
    [SerializeField]
    private UIButton _tutorialInfoButton;
    [SerializeField]
    private GameObject _buyIcon;
    [SerializeField]
    private GameObject _acceptIcon;

    /// <summary>
    /// Set only by the SetInfo overload with a translated title; otherwise it stays 0.
    /// </summary>
    private int translationID;
    private SpriteText txtTitle;
    private SpriteText txtSubtitle;
    private SpriteText txtRightSide;
    private SpriteText txtDescriptionTitle;
    private SpriteText txtDescription;
    private PackedSprite spriteImage;
    private PackedSprite spriteGlow;
    private GameObject goImage;

    public GameObject btnDiamondCountPrefab;
    public GameObject btnGoldCountPrefab;
    public GameObject ring;

    private UIButton btnDiamondCount;
    private UIButton btnGoldCount;
    private UIButton btnButton;
    private Transform fadeOverlay;

    public int GoldCount;
    public int DiamondCount;

    private ShopClickCallback callback;
    private object data;
    private GarbeRio.GameEngine.Card card;
    /// <summary>
    /// Null when no price was parsed, which makes UpdatePrices leave the text alone.
    /// </summary>
    private int? price;

    public string Title { get { return txtTitle.Text; } }

    private void Awake()
    {
        // Title, Subtitle, RightSide, Glow, Image and Button must exist or these lines throw,
        // while DescriptionTitle and Description are optional.
        txtTitle = transform.FindChild("Title").GetComponent<SpriteText>();
        txtSubtitle = transform.FindChild("Subtitle").GetComponent<SpriteText>();
        txtRightSide = transform.FindChild("RightSide").GetComponent<SpriteText>();

        Transform descriptionTitle = transform.FindChild("DescriptionTitle");
        txtDescriptionTitle = descriptionTitle != null ? descriptionTitle.GetComponent<SpriteText>() : null;
        Transform description = transform.FindChild("Description");
        txtDescription = description != null ? description.GetComponent<SpriteText>() : null;

        spriteGlow = transform.FindChild("Glow").GetComponent<PackedSprite>();
        spriteImage = transform.FindChild("Image").GetComponent<PackedSprite>();
        btnButton = transform.FindChild("Button").GetComponent<UIButton>();
        fadeOverlay = transform.FindChild("FadeOverlay");

        TextureManager.Instance.LoadTextureForGameObject(spriteImage.gameObject);

        // Rows start with the price tag shown and with the accept icon and info button hidden.
        ShowPriceTag(true);
    }

    private void OnEnable()
    {
        // Removing first keeps the tap handler from being added twice when the object is enabled
        // again.
        OnDisable();
        if (_tutorialInfoButton != null)
            _tutorialInfoButton.AddInputDelegate(HandleTutorialButton);
    }

    private void OnDisable()
    {
        if (_tutorialInfoButton != null)
            _tutorialInfoButton.RemoveInputDelegate(HandleTutorialButton);
    }

    private void HandleTutorialButton(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            SimplePopup popup = SimplePopup._PopupSmall();
            popup.Initialize(txtTitle.text, GetDescriptionForStarter(), true, -10f);
        }
    }

    /// <summary>
    /// Gets the description text for a starter pack item.
    /// </summary>
    private string GetDescriptionForStarter()
    {
        // Only titles 896 to 899 have a description, mapped one to one onto 1508 to 1511. Any
        // other ID, including the default 0, gives an empty string.
        switch (translationID)
        {
            case 896:
                return Translations.GetString(1508);
            case 897:
                return Translations.GetString(1509);
            case 898:
                return Translations.GetString(1510);
            case 899:
                return Translations.GetString(1511);
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Set the item's info.
    /// </summary>
    public void SetInfo(string title, string subtitle, string rightSide, SpriteRoot aImage, int diamondCount, int goldCount, ShopClickCallback aCallback, object aData, GarbeRio.GameEngine.Card aCard)
    {
        txtTitle.Text = title;
        txtSubtitle.Text = subtitle;
        txtRightSide.Text = rightSide;
        callback = aCallback;
        data = aData;
        card = aCard;

        // A price is parsed only from text ending in "~" and not starting with "+": "250~" gives
        // 250 and "+50~" gives none. int.Parse accepts trailing spaces such as in "250 ~" but
        // throws on other non-numeric text, and a price from an earlier call is kept when the new
        // text has none.
        if (rightSide.EndsWith("~") && !rightSide.StartsWith("+"))
            price = int.Parse(rightSide.Substring(0, rightSide.Length - 1));

        if (aImage != null) {
            spriteImage.Copy(aImage);
            spriteImage.Hide(false);
        } else {
            spriteImage.Hide(true);
            // This overload also hides the glow when there is no image, while the translated-title
            // overload leaves the glow as it is.
            spriteGlow.gameObject.SetActive(false);
        }

        // Any image object from an earlier call of the GameObject overload is destroyed here.
        if (goImage != null) {
            Destroy(goImage);
            goImage = null;
        }

        UpdateCounts(diamondCount, goldCount);
    }

    /// <summary>
    /// Set the item's info with a translated title.
    /// </summary>
    public void SetInfo(int title, string subtitle, string rightSide, SpriteRoot aImage, int diamondCount, int goldCount, ShopClickCallback aCallback, object aData, GarbeRio.GameEngine.Card aCard)
    {
        translationID = title;
        txtTitle.Text = Translations.GetString(title);
        txtSubtitle.Text = subtitle;
        txtRightSide.Text = rightSide;
        callback = aCallback;
        data = aData;
        card = aCard;

        if (rightSide.EndsWith("~") && !rightSide.StartsWith("+"))
            price = int.Parse(rightSide.Substring(0, rightSide.Length - 1));

        if (aImage != null) {
            spriteImage.Copy(aImage);
            spriteImage.Hide(false);
        } else {
            spriteImage.Hide(true);
        }

        if (goImage != null) {
            Destroy(goImage);
            goImage = null;
        }

        UpdateCounts(diamondCount, goldCount);
    }

    /// <summary>
    /// Set the item's info including a description.
    /// </summary>
    public void SetInfo(string title, string subtitle, string rightSide, string descriptionTitle, string description, SpriteRoot aImage, int diamondCount, int goldCount, ShopClickCallback aCallback, object aData, GarbeRio.GameEngine.Card aCard)
    {
        SetInfo(title, subtitle, rightSide, aImage, diamondCount, goldCount, aCallback, aData, aCard);
        // Requires the DescriptionTitle and Description children, which Awake treats as optional.
        txtDescriptionTitle.Text = descriptionTitle;
        txtDescription.Text = description;
    }

    /// <summary>
    /// Set the item's info with a game object as image.
    /// </summary>
    public void SetInfo(string title, string subtitle, string rightSide, GameObject aImage, int diamondCount, int goldCount, ShopClickCallback aCallback, object aData, GarbeRio.GameEngine.Card aCard)
    {
        // Passing null hides the sprite and the glow; the given object then takes the sprite's
        // place as a child of this row.
        SetInfo(title, subtitle, rightSide, (SpriteRoot)null, diamondCount, goldCount, aCallback, aData, aCard);
        goImage = aImage;
        goImage.transform.parent = gameObject.transform;
        goImage.transform.localPosition = spriteImage.transform.localPosition;
    }

    public void UpdateCounts(int diamondCount, int goldCount)
    {
        // 3 gold and 2 diamonds, for example, give the gold text for 3, a comma, then "2" and the
        // diamond word. With neither count positive, the subtitle from SetInfo stays.
        if (goldCount > 0 && diamondCount > 0)
            txtSubtitle.Text = Translations.GetString(1118, goldCount) + ", " + diamondCount + " " + Translations.GetString(1202);
        else if (goldCount > 0)
            txtSubtitle.Text = Translations.GetString(1118, goldCount);
        else if (diamondCount > 0)
            txtSubtitle.Text = diamondCount + " " + Translations.GetString(1202);

        // For a hero shown in English with gold, the gold text is rewritten without its number.
        if (card is GarbeRio.GameEngine.Hero && goldCount > 0 && Translations.CurrentLanguage == Language.English)
            txtSubtitle.Text = Translations.GetString(1118, string.Empty);

        GoldCount = goldCount;
        DiamondCount = diamondCount;
    }

    /// <summary>
    /// Colors the price tag depending on the available influence.
    /// </summary>
    public void UpdatePrices(int availableInfluence)
    {
        if (!price.HasValue)
            return;

        string text;
        // With a price of 300 and 250 influence, for example, the number gets the can't-afford
        // color prefix with white after it; with 300 or more influence it is plain.
        if (price.Value <= availableInfluence)
            text = price + " ~";
        else
            text = GarbeRio.GameEngine.GameConstants.SHOP_CANT_AFFORD_COLOR + price.ToString() + Color.white + " ~";

        txtRightSide.Text = text;
    }

    public void Pressed()
    {
        // The second argument tells the callback which press it was: 0 here and 2 for
        // PressedSecondary. A row pressed before any SetInfo call has no callback and throws.
        callback(data, 0);
    }

    public void PressedSecondary()
    {
        callback(data, 2);
    }

    public GarbeRio.GameEngine.Card Card { get { return card; } }

    public object Data { get { return data; } }

    /// <summary>
    /// Toggles between the buy state (buy icon and price) and the accept state (accept icon and
    /// info button), skipping any serialized object that is missing.
    /// </summary>
    public void ShowPriceTag(bool show)
    {
        if (_buyIcon != null)
            _buyIcon.SetActive(show);
        if (_acceptIcon != null)
            _acceptIcon.SetActive(!show);
        if (_tutorialInfoButton != null)
            _tutorialInfoButton.gameObject.SetActive(!show);
        txtRightSide.gameObject.SetActive(show);
    }

    public void ActiveButton(bool active)
    {
        // Does nothing unless both the overlay and the button exist; an inactive button loses its
        // collider and gets the fade overlay.
        if (fadeOverlay != null && btnButton != null)
        {
            btnButton.collider.enabled = active;
            fadeOverlay.gameObject.SetActive(!active);
        }
    }
}
