/*
 * Shows a zoomed booster product. Assigning BoosterProduct picks the material for its alliance.
 * Start writes the rare, uncommon and common card counts, plus an elite chance line, into
 * txtContents, preloads the three materials' textures and then runs the base Start.
 */
using GarbeRio.Extraordinaries.Server;
using UnityEngine;

public class IfZoomedBooster : IfZoomedObject 
{
	private BoosterProduct boosterProduct;

	protected override void Start()
	{
		// The text is filled only if BoosterProduct was assigned before Start runs.
		if (boosterProduct != null)
		{
			// Cards
			txtContents.Text = boosterProduct.rare 
				+ " " + Translations.GetString(1115) 
				+ "\n" 
				+ boosterProduct.uncommon 
				+ " " + Translations.GetString(1116) 
				+ "\n" 
				+ boosterProduct.common 
				+ " " + Translations.GetString(1117) + " \n";

			// Elite Chance
			if (boosterProduct.eliteChanceNumerator > 0)
			{
				// Added only when the numerator is above zero; the numerator and denominator fill
				// the translated format string.
				txtContents.Text += string.Format(Translations.GetString(1306), boosterProduct.eliteChanceNumerator, boosterProduct.eliteChanceDenominator); 
			}
		}

        // preload texture based on material
	    TextureManager texMgr = TextureManager.Instance;
        texMgr.LoadTextureForMaterial(primalMat);
        texMgr.LoadTextureForMaterial(dominionMat);
        texMgr.LoadTextureForMaterial(netherMat);

	    base.Start();
	}

	// Members
    public SpriteText txtContents;
    public Material primalMat;
    public Material dominionMat;
    public Material netherMat;

    public BoosterProduct BoosterProduct
	{
		get
		{
			return boosterProduct;
		}
		set
		{
			boosterProduct = value;
			// An alliance other than these three leaves the current material unchanged.
			if (boosterProduct.alliance == "primal")
				renderer.material = primalMat;
			else if (boosterProduct.alliance == "dominion")
				renderer.material = dominionMat;
			else if (boosterProduct.alliance == "nether")
				renderer.material = netherMat;
		}
	}
	
}
