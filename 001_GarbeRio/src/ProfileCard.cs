/*
 * Fills and toggles one profile panel. Awake makes the latest panel the static Instance and hides
 * it until Show copies a ProfileInformation into the text slots, with the level computed from SP
 * experience, and reveals it. Hide plays the click sound and hides it again, and Visible tracks
 * which of the two ran last.
 */
using UnityEngine;
using GarbeRio.Extraordinaries.Server;

/// <summary>
/// The panel that shows a player's profile.
/// </summary>
public class ProfileCard : MonoBehaviour
{
	private static ProfileCard _instance;

	[SerializeField]
	private GameObject _card;
	[SerializeField]
	private SpriteText _username;
	[SerializeField]
	private SpriteText _level;
	[SerializeField]
	private SpriteText _rating;
	[SerializeField]
	private SpriteText _rank;
	[SerializeField]
	private SpriteText _wins;
	[SerializeField]
	private SpriteText _losses;
	[SerializeField]
	private SpriteText _joinDate;

	public static ProfileCard Instance
	{
		get { return _instance; }
	}

	public static bool Visible { get; private set; }

	private void Awake()
	{
		_instance = this;
		_card.SetActive(false);
	}

	public void Show(ProfileInformation info)
	{
		_username.Text = info.username;
		_level.Text = Translations.GetString(1381, SPConfig.GetLevelWithXP(info.SPexperience));
		// The int cast drops the fraction, so a rating of 1499.7 shows as 1499.
		_rating.Text = ((int)info.rating).ToString();
		_rank.Text = info.rank.ToString();
		_wins.Text = info.wins.ToString();
		_losses.Text = info.losses.ToString();
		_joinDate.Text = info.joinDate.ToShortDateString();
		_card.SetActive(true);
		Visible = true;
	}

	public void Hide()
	{
		GlobalUIController.playSoundEffect();
		_card.SetActive(false);
		Visible = false;
	}
}
