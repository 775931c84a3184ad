/*
 * Sets the title and subtitle SpriteText strings, and on request has each one's FontLoader refresh
 * its font.
 */
using UnityEngine;

public class MenuHeader : MonoBehaviour {
	
	public SpriteText		Title;
	
	public SpriteText		Subtitle;
	
	public void SetTitleText( string text )
	{
		Title.Text = text;
	}
		
	public void SetSubtitleText( string text )
	{
		Subtitle.Text = text;
	}
		
	public void UpdateFonts()
	{
		Title.GetComponent<FontLoader>().UpdateFont();
		Subtitle.GetComponent<FontLoader>().UpdateFont();
	}
}
