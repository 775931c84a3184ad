using UnityEngine;

/// <summary>
/// One row of the help list: a title, a subtitle and a checkmark for a finished tutorial.
/// </summary>
public class HelpListItem : MonoBehaviour
{
	public SpriteText itemTitle;
	public SpriteText itemSubTitle;
	public GameObject symbol;

	public void SetItemTitle(string title)
	{
		itemTitle.Text = title;
	}

	public void SetItemSubTitle(string subTitle)
	{
		itemSubTitle.Text = subTitle;
	}

	public void SetSymbol(bool show)
	{
		symbol.SetActive(show);
	}
}
