using UnityEngine;
using GarbeRio.Extraordinaries.Server;
using GarbeRio.GameEngine;

/// <summary>
/// Shows the cards rewarded for a new level: one slot a rarity (common, uncommon, rare). A locked
/// slot can be unlocked, each card can be redrawn once, and accepting puts the cards into the pool
/// and goes on to the next queued reward.
/// </summary>
public class LevelUpView : MonoBehaviour
{
	[SerializeField]
	private SpriteText _levelText;

	// One of each per rarity: 0 common, 1 uncommon, 2 rare.
	[SerializeField]
	private SpriteText[] _cardNames;

	[SerializeField]
	private UIButton[] _redrawButtons;

	[SerializeField]
	private UIButton[] _unlockButtons;

	[SerializeField]
	private UIButton _acceptButton;

	private RewardCards rewards;

	void Awake()
	{
		for (int i = 0; i < 3; i++)
		{
			// The server numbers the rarities from 1.
			int rarity = i + 1;
			_redrawButtons[i].AddValueChangedDelegate(delegate(IUIObject obj) { Redraw(rarity); });
			_unlockButtons[i].AddValueChangedDelegate(delegate(IUIObject obj) { Unlock(rarity); });
		}
		_acceptButton.AddValueChangedDelegate(Accept);
	}

	public void InitRewards(RewardCards rewards)
	{
		this.rewards = rewards;
		_levelText.Text = Translations.GetString(1381, rewards.level);
		SetCard(1, rewards.common);
		SetCard(2, rewards.uncommon);
		SetCard(3, rewards.rare);
	}

	private int? Card(int rarity)
	{
		return rarity == 1 ? rewards.common : rarity == 2 ? rewards.uncommon : rewards.rare;
	}

	// A slot without a card shows its unlock button instead of the card and its redraw button.
	private void SetCard(int rarity, int? cardClass)
	{
		if (rarity == 1)
			rewards.common = cardClass;
		else if (rarity == 2)
			rewards.uncommon = cardClass;
		else
			rewards.rare = cardClass;

		_cardNames[rarity - 1].Text = cardClass.HasValue ? CardManager.GetReferenceCard(cardClass.Value).Name : string.Empty;
		_redrawButtons[rarity - 1].gameObject.SetActive(cardClass.HasValue);
		_unlockButtons[rarity - 1].gameObject.SetActive(!cardClass.HasValue);
	}

	private void Redraw(int rarity)
	{
		GlobalUIController.playSoundEffect();
		// A card is redrawn once.
		_redrawButtons[rarity - 1].controlIsEnabled = false;
		MessageCreator._RedrawCardReward(delegate(string error, int cardclass) { CardReceived(rarity, error, cardclass); }, rarity, rewards.level);
	}

	private void Unlock(int rarity)
	{
		GlobalUIController.playSoundEffect();
		MessageCreator._UnlockCardReward(delegate(string error, int cardclass) { CardReceived(rarity, error, cardclass); }, rarity, rewards.level);
	}

	private void CardReceived(int rarity, string error, int cardclass)
	{
		if (error == null)
		{
			SetCard(rarity, cardclass);
		}
		else
		{
			Debug.LogError(error);
			SimplePopup._PopupSmall().Initialize(null, string.Empty, MainSupport.TranslationFromError(error), true, -40, false, false, true, true);
		}
	}

	private void Accept(IUIObject obj)
	{
		GlobalUIController.playSoundEffect();
		_acceptButton.controlIsEnabled = false;
		MessageCreator._AcceptCardRewards(Accepted, rewards.level);
	}

	private void Accepted(string error, RewardCards accepted)
	{
		if (error != null)
		{
			Debug.LogError(error);
			_acceptButton.controlIsEnabled = true;
			return;
		}

		foreach (int? cardClass in new int?[] { accepted.common, accepted.uncommon, accepted.rare })
		{
			if (cardClass.HasValue)
				CardStorage.Instance.AddCardToPool(cardClass.Value);
		}
		Destroy(gameObject);
		XPManager.Instance.RewardsClaimed();
	}
}
