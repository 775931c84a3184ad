/*
 * Shows a popup for a completed quest, queueing any quest that arrives while the popup or a reward
 * card is on screen and showing queued quests one at a time from a coroutine. Accepting sends a
 * reward-claimed progress update for the last quest in the quest manager's buffer. The reply marks
 * that quest claimed, may bring in a reward card, and then hides the popup. Hiding destroys the
 * popup only once the manager's buffer has no unclaimed quest.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GarbeRio.Extraordinaries.Server;
using GarbeRio.GameEngine;

public class QuestCompletePopup : MonoBehaviour
{	
	[SerializeField]
	private UIButton _acceptButton;

	[SerializeField]
	private SpriteText _questNameText;

	[SerializeField]
	private SpriteText _rewardAmountText;

	[SerializeField]
	private PackedSprite _influenceRewardIcon;

	[SerializeField]
	private PackedSprite _randomCardRewardIcon;

	private GameObject _cardRewardIcon;

	[SerializeField]
	private GameObject zoomedCardViewPrefab;

	[SerializeField]
	private GameObject container;

	public bool visible = false;
	
	/// <summary>
	/// Guards against starting a second RunBuffer while one is already draining questBuffer.
	/// </summary>
	private bool coroutineRunning = false;


	/// <summary>
	/// Queued quests in arrival order: RunBuffer shows index 0 first.
	/// </summary>
	private List<QuestManager.Quest> questBuffer = new List<QuestManager.Quest>();

	private int rewardCardId;
	
	/// <summary>
	/// because friends overlay background blocker's ZPosition is changing when ChallengesPopup and FriendsOverlay are both open
	/// </summary>
	private float blockerZoffset = 0;

	
	
	#region UNITY_FUNCTION

	void Awake()
	{
		// Subtracted from every blocker Z below, so the blocker is placed relative to the
		// overlay's own depth.
		blockerZoffset = FriendsOverlay.Instance.transform.position.z;

		_acceptButton.AddValueChangedDelegate(Confirm);

		container.SetActive(false);
	}
	
	void OnEnable()
	{
		Vector3 newPos = Vector3.zero;
		newPos.z = -37.5f;
		transform.position = newPos;
	}
	#endregion
	
	#region PUBLIC

	public void Show(QuestManager.Quest quest)
	{
		// if another card is already displayed as the result of ending a challenge or other reward, delay showing the panel
		if (visible || (XPManager.Instance.RewardCardViewer.DisplayedCard != null))
		{
			AddToBuffer(quest);
			return;
		}
		
		container.SetActive(true);

		AudioManager.Instance.PlaySfx(SFX.TurnStart);

		visible = true;

		_questNameText.Text = quest.Name;

		switch (quest.questReward.type) 
		{
		case QuestRewardType.INFLUENCE:
			_influenceRewardIcon.gameObject.SetActive(true);
			if(_cardRewardIcon != null)
			{
				_cardRewardIcon.SetActive(false);
			}
			_rewardAmountText.Text = quest.questReward.count.ToString();
			_randomCardRewardIcon.gameObject.SetActive(false);
			break;
		
		default:
			_rewardAmountText.Text = "NO REWARD SET";
			break;
		}
	
		
		// The blocker sits just behind the popup. With the popup at -37.5 and the overlay at -2,
		// it goes to -37.5 + 0.5 + 2 = -35.
		FriendsOverlay.Instance.EnableBackgroundBlocker(true, Color.white, transform.position.z + .5f - blockerZoffset);
	}

	public void Hide()
	{
		if(_cardRewardIcon != null)
		{
			Destroy(_cardRewardIcon);
		}

		visible = false;
		container.SetActive(false);

		// While unclaimed quests remain, the popup is kept alive for the next Show. Otherwise the
		// blocker is turned off, or moved back behind the challenge popup if that is still open.
		if (!QuestManager.Instance.BufferHasUnclaimedQuest)
		{
			if (!ChallengePopup.Visible)
			{
				FriendsOverlay.Instance.EnableBackgroundBlocker(false, Color.clear, 0.2f);
			}
			else
			{
				FriendsOverlay.Instance.EnableBackgroundBlocker(true, Color.white, -34.5f - blockerZoffset);
			}
			Destroy(gameObject);
		}
	}

	public void AddToBuffer(QuestManager.Quest quest)
	{
		questBuffer.Add(quest);

		if (!coroutineRunning)
		{
			StartCoroutine(RunBuffer());
		}
	}

	IEnumerator RunBuffer()
	{
		coroutineRunning = true;
		while (questBuffer.Count > 0)
		{
			// if another card is already displayed as the result of ending a challenge or other reward or
			// the quest was just accepted, delay showing the panel
			while (visible || (XPManager.Instance.RewardCardViewer.DisplayedCard != null))
			{
				// Waits frame by frame until this popup is hidden and no reward card is displayed.
				yield return null;
			}
			
			yield return new WaitForSeconds(.05f);
			
			// If a reward card appears during the short wait, Show appends the quest again, and
			// RemoveAt(0) drops the original copy.
			Show(questBuffer[0]);
			questBuffer.RemoveAt(0);
		}
		coroutineRunning = false;
	}
	#endregion //PUBLIC
	#region UI_CALLBACK

	private void Confirm(IUIObject obj)
	{
		GlobalUIController.playSoundEffect();
		LoaderIcon.Get().SetFeedbackText(Translations.GetString(1050), false);
		MessageCreator._UpdateQuestProgress(HandleUpdateQuest,QuestManager.Instance.LastQuestPartInBuffer.currentCount,(int)PROGRESS_CHANGE_TYPE.REWARD_CLAIMED,QuestManager.Instance.LastQuestPartInBuffer.questPartId, QuestManager.Instance.LastQuestInBuffer.questId);
	}
	
	private void HandleUpdateQuest(string error, QuestRewardData rewardData)
	{
		if (string.IsNullOrEmpty(error))
		{			
			// reward has been claimed - set status in buffer to CLAIMED
			QuestManager.Instance.LastQuestInBuffer.status = QuestStatus.CLAIMED;
			
			LoaderIcon.Get().Hide(string.Empty, 0);
			
			// The manager is given this placeholder with every field at -1 rather than the
			// server's rewardData; any card reward is handled just above it.
			QuestRewardData blank = new QuestRewardData();
			blank.cardId = -1;
			blank.influence = -1;
			blank.type = -1;
			
			// A cardId of 0 or less means there is no card to show.
			if(rewardData.cardId > 0)
			{
				XPManager.Instance.RewardCardViewer.BringIn(CardManager.GetCopyOfCard(rewardData.cardId), -10f);
				XPManager.Instance.RewardCardViewer.SetYourReward(true);
			}
			
			QuestManager.Instance.UpdateQuestProgressReply(null, blank);
		}
		else
		{
			Debug.LogError(error);
			LoaderIcon.Get().Hide(Translations.GetString(1345), 3f);
		}

		// Runs on both success and error, so a failed claim still closes the popup.
		Hide();
	}
	#endregion //UI_CALLBACK
}
