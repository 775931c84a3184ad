/*
 * Hero is a card with a fixed rating of 50 plus its own ID and ability description fields.
 */
namespace GarbeRio.GameEngine
{
public class Hero : Card
{
	private string heroAbilityDescription = null;	
	private int heroAbilityDescriptionKey;
	private int heroID;
	
	public Hero ()
	{
	}
	public Hero(Hero copy, bool AI_copy) :base(copy,AI_copy)
    {		
    }
	public Hero (Hero copy) :base(copy,false)
	{
		
	}
	
	public override int Rating 
	{
		get 
		{
			return 50;		
		}
	} 
	
	/// <summary>
	/// The copy constructors only pass to the base card, so the hero's own fields are copied here.
	/// </summary>
	public override object Clone ()
	{
		Hero clone = new Hero(this);
		clone.heroID = heroID;
		clone.heroAbilityDescription = heroAbilityDescription;
		clone.heroAbilityDescriptionKey = heroAbilityDescriptionKey;
		return clone;
	}  
	
	public string HeroAbilityDescription      
	{
		get {return heroAbilityDescription;}
		set {heroAbilityDescription = value;}
	}	
	
	public int HeroAbilityDescriptionKey      
	{
		get {return heroAbilityDescriptionKey;}
		set {heroAbilityDescriptionKey = value;}
	}	
	
	public int HeroID      
	{
		get {return heroID;}
		set {heroID = value;}
	}
	
}
}
