using UnityEngine;

/*
 *  Used to update the price or count of a card item shown in the shop.
 */
public class ShopPriceCountLabel : MonoBehaviour
{
    public Shop shop;

    /// <summary>
    /// The content.
    /// </summary>
    public enum Content
    {
        /// <summary>Price</summary>
        PRICE,
        /// <summary>Count</summary>
        COUNT
    }
    
    /// <summary>
    /// Content type of the current SpriteText. 
    /// </summary>
    public Content content;

    SpriteText sprite;

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        sprite = GetComponent<SpriteText>();
    }

    /// <summary>
    /// Becomings the visible and updates the SpriteText.
    /// </summary>
    void BecomingVisible()
    {
        // Getting the shop instance
        shop = Shop.Instance;
        
        switch (content)
        {
            case Content.PRICE:        	
                // When the shop cannot buy, the price label is hidden.
                if (!shop.CanBuy) {
                    sprite.Hide(true);
					break;
                } else {
					string color = string.Empty;
	                int price = shop.ActiveProductPrice;
					int influence = shop.InfluenceCounter.GetInfluence();
					// The price turns red when the player holds less influence than it costs.
					if( influence < price )
						color += GarbeRio.GameEngine.GameConstants.SHOP_CANT_AFFORD_COLOR;
	                // A negative price hides the label; zero is still shown.
	                if (price >= 0) 
					{
	                    sprite.Text = color + price.ToString() + Color.white + " ~";
	                    sprite.Hide(false);
	                    break;
	                }
					else {
	                    sprite.Hide(true);
						break;
					}
                }
            case Content.COUNT:
					int count = shop.ActiveProductCount;
					// Negative counts are shown as zero.
					if (count < 0) 
						count = 0; 
	                sprite.Text = string.Format(Translations.GetString( 1118 ), count.ToString());
	                break;
        }
    }

    /// <summary>
    /// Cards the count changed event handler.
    /// </summary>
    void CardCountChangedHandler()
    {
        BecomingVisible();
    }
}
