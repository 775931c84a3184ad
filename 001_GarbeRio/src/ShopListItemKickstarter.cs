/*
 * Drives a shop row whose button is wired in Awake to Pressed, which calls
 * KickstarterHandler.KickstarterLinkPressed. SetInfo fills the title, subtitle and image and
 * stores a callback and a payload, which can be read back through Data.
 */
using UnityEngine;

/*
 *  Used for the Kickstarter item in the shop.
 */
public class ShopListItemKickstarter : MonoBehaviour
{
    private int translationID;
	private SpriteText txtTitle;
	private SpriteText txtSubtitle;
	private PackedSprite spriteImage;
    private PackedSprite spriteGlow;
    private UIButton btnButton;

    private ShopClickCallback callback;
    private object data;
    
    public string Title { get { return txtTitle.Text; } }
	
	private void Awake()
	{
		txtTitle = transform.FindChild("Title").GetComponent<SpriteText>();
		txtSubtitle = transform.FindChild("Subtitle").GetComponent<SpriteText>();
		spriteGlow = transform.FindChild("Glow").GetComponent<PackedSprite>();
		spriteImage = transform.FindChild("Image").GetComponent<PackedSprite>();
		btnButton = transform.FindChild("Button").GetComponent<UIButton>();
		
		TextureManager.Instance.LoadTextureForGameObject( spriteImage.gameObject );

        // Registered once in Awake, so each value change of the button calls Pressed.
        btnButton.AddValueChangedDelegate(Pressed);
	}

    /// <summary>
    /// Set the item's info.
    /// </summary>
    /// <param name="title">Item title</param>
    /// <param name="subtitle">Item subtitle</param>
    /// <param name="aImage">image prefab</param>
    /// <param name="aCallback">Click callback</param>
    /// <param name="aData">Additional information</param>
    public void SetInfo(string title, string subtitle, SpriteRoot aImage, ShopClickCallback aCallback, object aData)
    {
        txtTitle.Text = title;
		txtSubtitle.Text = subtitle;
        callback = aCallback;
        data = aData;

		// Without an image, the sprite and its glow are both hidden.
		if( aImage != null ) {
			spriteImage.Copy(aImage);
			spriteImage.Hide (false);
		} else {
			spriteImage.Hide (true);
			spriteGlow.gameObject.SetActive(false);
		}
    }

    public void Pressed(IUIObject uiObject)
    {
        KickstarterHandler.KickstarterLinkPressed();
    }

    public object Data { get { return data; } }
}
