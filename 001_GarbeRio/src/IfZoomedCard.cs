/*
 * Shows one card zoomed in. Assigning Card replaces the card picture with a new full card sprite
 * under fadeParent and then calls InitializeStats. InitializeStats fills the name, description,
 * ability text, strength, loyalty pips, hero faction icons and cost from the card. Awake must run
 * first, because it fills the loyaltyCosts array and records the faction icons' original scales,
 * which InitializeStats reuses. FadeIn and FadeOut tween each element between clear and its
 * display colour, including the rarity and elite colours, and then call the base versions.
 */
using System;
using GarbeRio.GameEngine;
using UnityEngine;
using Object=UnityEngine.Object;

public class IfZoomedCard : IfZoomedObject
{
    // Data
    protected Card card;

    // Members
    public SpriteText txtName;
    public SpriteText txtAbilityDescription;
    public SpriteText txtDescription;
    public SpriteText txtStrength;
    public SpriteText txtCost;
    public GameObject spriteLoyaltyCostHolder;
    
    private GameObject cardPicture;
    public PackedSprite heroFactionIcon;
    public PackedSprite heroFactionIcon2;
    public PackedSprite spriteLoyaltyCost1;
    public PackedSprite spriteLoyaltyCost2;
    public PackedSprite spriteLoyaltyCost3;
    public PackedSprite spriteStrengthBg;
    public PackedSprite spriteCostBgElite;
    public Vector3 heroFactionIconPosition;
   

    private Color COLOR_RARE = new Color(18.0f / 255.0f, 109.0f / 255.0f, 180.0f / 255.0f, 1);
    private Color COLOR_UNCOMMON = new Color(9.0f / 255.0f, 134.0f / 255.0f, 30.0f / 255.0f, 1);
    private Color COLOR_COMMON = new Color(80.0f / 255.0f, 80.0f / 255.0f, 80.0f / 255.0f, 1);
    private Color COLOR_DEFAULT = Color.black;
    private Color costColorNonElite = Color.white;
    private Color costColorElite = new Color(24.0f / 255.0f, 51.0f / 255.0f, 56.0f / 255.0f, 1);
    /// <summary>
    /// Indexed 0 to 2 in pip order, and filled from the three inspector sprites in Awake.
    /// </summary>
    private PackedSprite[] loyaltyCosts = new PackedSprite[3];
    /// <summary>
    /// The original scales, so hero icons can be set to 80% of them again and again without
    /// shrinking further.
    /// </summary>
    private Vector3 heroFactionIconScale;
    private Vector3 heroFactionIcon2Scale;

    private void Awake()
    {
        loyaltyCosts[0] = spriteLoyaltyCost1;
        loyaltyCosts[1] = spriteLoyaltyCost2;
        loyaltyCosts[2] = spriteLoyaltyCost3;
        heroFactionIconScale = heroFactionIcon.transform.localScale;
        heroFactionIcon2Scale = heroFactionIcon2.transform.localScale;
    }

    /// <summary>
    /// An empty override: the base class's Start does not run for zoomed cards, and setup happens
    /// when Card is assigned.
    /// </summary>
    protected override void Start()
    {

    }

    protected void InitializeStats()
    {
        txtName.Text = Translations.GetString(card.NameKey);
        txtDescription.Text = Translations.GetString(card.DescriptionKey);
        Vector3 startingDescriptionPosition = txtDescription.transform.localPosition;
        if (card is Creature)
        {
            Creature creature = card as Creature;

            
            if (creature.SpecialFeatureDescription != null)
            {
                txtAbilityDescription.Text += Translations.GetString(creature.SpecialFeatureDescriptionKey) + "\n";
            }
            txtStrength.Text = ((creature.GetPersistentStats() as CreatureStats).strength.ToString());
            txtStrength.Hide(false);
            spriteStrengthBg.Hide(false);

            // Creatures place the description at x 2.2 and other cards at x 0, with y and z kept.
            txtDescription.transform.localPosition = new Vector3(2.2f, startingDescriptionPosition.y, startingDescriptionPosition.z);
        }
        else
        {
            txtStrength.Hide(true);
            spriteStrengthBg.Hide(true);
            txtDescription.transform.localPosition = new Vector3(0, startingDescriptionPosition.y, startingDescriptionPosition.z);
        }

        // The elite cost background is optional and is shown only for elite cards.
        if (spriteCostBgElite != null)
        {
            spriteCostBgElite.Hide(!card.IsElite);
        }

        txtAbilityDescription.Text = string.Empty;
        // Spells get no cost prefix. A resourceCost of 2 and a dominationCost of 1 give the prefix
        // 2# 1@ : while two zero costs add nothing.
        if (card.Ability != null && !(card is Spell))
        {
            bool abilityHasCost = false;
            if (card.Ability.resourceCost > 0)
            {
                txtAbilityDescription.Text += card.Ability.resourceCost + "# ";
                abilityHasCost = true;
            }
            if (card.Ability.dominationCost > 0)
            {
                txtAbilityDescription.Text += card.Ability.dominationCost + "@ ";
                abilityHasCost = true;
            }

            if (abilityHasCost)
            {
                txtAbilityDescription.Text += ": ";
            }
        }

        foreach (int id in card.GetAbilityDescriptionTranslationKeys())
        {
            // A key of 0 is skipped, so it adds neither text nor a trailing space.
            if (id == 0) continue;
            txtAbilityDescription.Text += Translations.GetString(id) + " ";
        }

        // One pip is shown per point of LoyaltyCost, up to three: a cost of 2 shows pips 0 and 1
        // and hides pip 2. Each visible pip is paused on its faction frame.
        for (int i = 0; i < 3; i++)
        {
            if (card.LoyaltyCost >= i + 1)
            {
                loyaltyCosts[i].PlayAnim(0, GetFactionAnimationFrame(card.Faction));
                loyaltyCosts[i].PauseAnim();
                loyaltyCosts[i].Hide(false);
            }
            else
            {
                loyaltyCosts[i].Hide(true);
            }
        }

        // Runs after the pips are shown or hidden, so the row is shifted for the current
        // LoyaltyCost.
        PositionLoyaltyCosts();

        if (card is Hero)
        {
            // Heroes of these three factions show two paused icons 0.6 above and below
            // heroFactionIconPosition; any other hero faction shows a single icon.
            if (card.Faction == GameConstants.Faction.PRIMAL || card.Faction == GameConstants.Faction.DOMINION || card.Faction == GameConstants.Faction.NETHER)
            {
                if (card.Faction == GameConstants.Faction.PRIMAL)
                {
                    heroFactionIcon.PlayAnim(0, 0);
                    heroFactionIcon2.PlayAnim(0, 3);
                }
                else if (card.Faction == GameConstants.Faction.DOMINION)
                {
                    heroFactionIcon.PlayAnim(0, 1);
                    heroFactionIcon2.PlayAnim(0, 2);
                }
                else if (card.Faction == GameConstants.Faction.NETHER)
                {
                    heroFactionIcon.PlayAnim(0, 4);
                    heroFactionIcon2.PlayAnim(0, 5);
                }
                heroFactionIcon.transform.localPosition = heroFactionIconPosition + new Vector3(0, .6f, 0);
                heroFactionIcon2.transform.localPosition = heroFactionIconPosition - new Vector3(0, .6f, 0);
                heroFactionIcon.PauseAnim();
                heroFactionIcon2.PauseAnim();
                heroFactionIcon.Hide(false);
                heroFactionIcon2.Hide(false);
                // Scale is set from the original scale, so assigning another hero keeps it at 80%.
                heroFactionIcon.transform.localScale = heroFactionIconScale * .8f;
                heroFactionIcon2.transform.localScale = heroFactionIcon2Scale * .8f;
                txtCost.Text = string.Empty;

                
                
                // Appends the hero ability text of the first hero from CardManager.GetAllHeroes
                // whose CardClass matches this card's.
                foreach (Hero hero in CardManager.GetAllHeroes())
                {
                    Hero thisHero = card as Hero;
                    if (thisHero.CardClass == hero.CardClass)
                    {
                        txtAbilityDescription.Text += Translations.GetString(hero.HeroAbilityDescriptionKey);
                        break;
                    }
                }
            }
            else
            {
                // Position and scale are reset because an earlier hero may have left the icon
                // offset and scaled down.
                heroFactionIcon.transform.localPosition = heroFactionIconPosition;
                heroFactionIcon.transform.localScale = heroFactionIconScale;
                heroFactionIcon2.Hide(true);
                heroFactionIcon.PlayAnim(0, GetFactionAnimationFrame(card.Faction));
                heroFactionIcon.PauseAnim();
                heroFactionIcon.Hide(false);
                txtCost.Text = string.Empty;
            }

        }
        else
        {
            // Cards that are not heroes show their resource cost in the elite or non-elite colour,
            // and hide both faction icons.
            txtCost.Text = card.ResourceCost.ToString();
            txtCost.SetColor(GetCostBGColor());
            heroFactionIcon.Hide(true);
            heroFactionIcon2.Hide(true);
        }

    }

    private void PositionLoyaltyCosts()
    {
        Transform loyaltyCostParentTransform = loyaltyCosts[0].transform.parent;
        Vector3 originalPosition = new Vector3(-8.45f, 12.7f, loyaltyCostParentTransform.localPosition.z);
        float xOffsetPerCost = .425f;
        // Shifts the pip row right by 0.425 for each unused slot, times the parent's x scale. A
        // LoyaltyCost of 1 moves it 0.85 times that scale from x -8.45, and a cost of 3 leaves it
        // there.
        loyaltyCostParentTransform.localPosition = originalPosition + new Vector3((xOffsetPerCost * (3 - card.LoyaltyCost)), 0, 0) * loyaltyCostParentTransform.localScale.x;
    }

    private Color GetRarityColor()
    {
        // Rarity is compared as an int, and unmatched values fall back to black.
        switch (card.Rarity)
        {
            case (int)GameConstants.CardRarity.COMMON:
                return COLOR_COMMON;
            case (int)GameConstants.CardRarity.UNCOMMON:
                return COLOR_UNCOMMON;
            case (int)GameConstants.CardRarity.RARE:
                return COLOR_RARE;
            default:
                return COLOR_DEFAULT;
        }
    }

    private Color GetCostBGColor()
    {
        return card.IsElite ? costColorElite : costColorNonElite;
    }

    public override void FadeIn(float time)
    {
        // The name fades to its rarity colour and the cost to its elite or non-elite colour, the
        // same colours FadeOut starts from.
        iTweenHelper.TweenToColor(txtName.gameObject, Color.clear, GetRarityColor(), time, 0);
        iTweenHelper.TweenToColor(txtDescription.gameObject, Color.clear, Color.black, time, 0);
        iTweenHelper.TweenToColor(txtAbilityDescription.gameObject, Color.clear, Color.black, time, 0);
        iTweenHelper.TweenToColor(txtCost.gameObject, Color.clear, GetCostBGColor(), time, 0);
        iTweenHelper.FadeInGameObject(txtStrength.gameObject, time, 0);
        iTweenHelper.FadeInGameObject(spriteLoyaltyCostHolder, time, 0);
        iTweenHelper.FadeInGameObject(spriteStrengthBg.gameObject, time, 0);
        iTweenHelper.FadeInGameObject(heroFactionIcon.gameObject, time, 0);
        iTweenHelper.FadeInGameObject(heroFactionIcon2.gameObject, time, 0);
        if (spriteCostBgElite != null) 
            iTweenHelper.FadeInGameObject(spriteCostBgElite.gameObject, time, 0, 1f, false);
        base.FadeIn(time);
    }
    public override void FadeOut(float time)
    {
        iTweenHelper.TweenToColor(txtName.gameObject, GetRarityColor(), Color.clear, time, 0);
        iTweenHelper.TweenToColor(txtDescription.gameObject, Color.black, Color.clear, time, 0);
        iTweenHelper.TweenToColor(txtAbilityDescription.gameObject, Color.black, Color.clear, time, 0);
        iTweenHelper.TweenToColor(txtCost.gameObject, GetCostBGColor(), Color.clear, time, 0);
        iTweenHelper.FadeOutGameObject(txtStrength.gameObject, time, 0);
        iTweenHelper.FadeOutGameObject(spriteLoyaltyCostHolder, time, 0);
        iTweenHelper.FadeOutGameObject(spriteStrengthBg.gameObject, time, 0);
        iTweenHelper.FadeOutGameObject(heroFactionIcon.gameObject, time, 0);
        iTweenHelper.FadeOutGameObject(heroFactionIcon2.gameObject, time, 0);
        if (spriteCostBgElite != null) 
            iTweenHelper.FadeOutGameObject(spriteCostBgElite.gameObject, time, 0, 0f, false);
        base.FadeOut(time);
    }

    /// <summary>
    /// Sets the final text colours directly, without a tween; the cost and the sprites are left as
    /// they are.
    /// </summary>
    public void RefreshColor()
    {
        txtName.Color = GetRarityColor();
        txtDescription.Color = Color.black;
        txtAbilityDescription.Color = Color.black;
    }

    // Data stuff
    public virtual Card Card
    {
        get
        {
            return card;
        }
        set
        {
            card = value;
            // The previous picture is destroyed first, so only one card sprite stays under
            // fadeParent.
            if (cardPicture != null)
            {
                Destroy(cardPicture);
                cardPicture = null;
            }
            cardPicture = CardToPrefab.GetFullCardSprite(card);
            cardPicture.transform.parent = fadeParent;
            cardPicture.transform.localPosition = Vector3.zero;
            cardPicture.transform.localScale = Vector3.one;
            // InitializeStats runs last, after card is set, because it reads every value from
            // card.
            InitializeStats();
        }
    }

    protected int GetFactionAnimationFrame(GameConstants.Faction faction)
    {
        // Lowers the faction value by one and closes a gap of two above 5. For example, value 3
        // gives frame 2, value 6 gives 5, and value 8 gives 7 and then 5.
        int frame = (int)faction - 1;
        if (frame > 5)
            frame -= 2;
        return frame;
    }
}
