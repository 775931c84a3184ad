using UnityEngine;

public class NewMessagesIndicator : MonoBehaviour 
{
	[SerializeField]
	private GameObject _newMessagesIndicator;
	[SerializeField]
	private SpriteText _newMessagesAmount;

	private void Start()
	{
		_newMessagesIndicator.SetActiveRecursively(false);
	}

	private void OnEnable()
	{
		NewsManager.NewsDownloaded += ShowIndicator;
		NewsView.NewsRead += HideIndicator;
	}

	private void OnDisable()
	{
		NewsManager.NewsDownloaded -= ShowIndicator;
		NewsView.NewsRead -= HideIndicator;
	}

	private void HideIndicator()
	{
		_newMessagesIndicator.SetActiveRecursively(false);
	}

	private void ShowIndicator(System.Collections.Generic.List<News> news)
	{
		int newMessages = GetNewMessagesCount(news);

		if (newMessages > 0)
		{
			_newMessagesAmount.Text = newMessages.ToString ();
			_newMessagesIndicator.SetActiveRecursively(true);
		}
		else
		{
			HideIndicator();
		}
	}

	private int GetNewMessagesCount(System.Collections.Generic.List<News> news)
	{
		int count = 0;

		for (int i = 0; i < news.Count; ++i)
		{
			if (System.DateTime.Compare(NewsManager.LastUpdated, news[i].Date) < 0)
			{
				count++;
			}
			else
			{
				break;
			}
		}

		return count;
	}
}
