using UnityEngine;
using System;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;

public class NewsManager : MonoBehaviour
{
	/// <summary>
	/// The address of the news XML, a setting: the scene or the player sets it.
	/// </summary>
	public static string urlNewsXml;

	private List<News> _newsList = new List<News>();
	public List<News> NewsList { get { return _newsList; } }
	
	private static DateTime _lastUpdated;
	public static DateTime LastUpdated { get { return _lastUpdated; } }

	public static event Action<List<News>> NewsDownloaded = delegate {};
	
	[SerializeField]
	private NewsView _newsView;
	
	[SerializeField]
	private SpriteText _newsStatus;

	private void Start()
	{
        _lastUpdated = Convert.ToDateTime(SaveManager.LoadLastReadMessages());
		UpdateLastUpdatedText();
		StartCoroutine (DownloadNewsCoroutine ());
	}

	private bool _downloading;
	
	public void AddNews(News news)
	{
		bool added = false;
		for (int i = 0; i < _newsList.Count; ++i)
		{
			if (System.DateTime.Compare(_newsList[i].Date, news.Date) <= 0)
			{
				_newsList.Insert (i, news);
				added = true;
				break;
			}
		}

		if (!added)
		{
			_newsList.Add(news);
		}
	}

	private void DownloadNews ()
	{
        if(_downloading)
        {
            return;
        }

        GlobalUIController.playSoundEffect();
		StartCoroutine (DownloadNewsCoroutine());
	}
	
	private void ShowNews ()
	{
        GlobalUIController.playSoundEffect();
		_newsView.Show ();
	}

	private IEnumerator DownloadNewsCoroutine()
	{
        WWW download = null;

		// Establish connection, start downloading
		try
		{
			_downloading = true;
			_newsStatus.Text = Translations.GetString(1042);
			
			download = new WWW (urlNewsXml);
		}
		catch (System.Exception e)
		{
			Debug.LogError("DownloadNewsCoroutine failed");
			Exception ex = e;
			do
			{
				Debug.LogError(ex.ToString());
				ex = ex.InnerException;
			} while (ex != null);
			throw;
		}
		
		while (!download.isDone)
		{
			yield return 0;
		}
		
		// Download finished, see if success
		DownloadCompleteHandler (download);
	}

	private void DownloadCompleteHandler(WWW result)
	{
		// Parse 
		try
		{
			if (string.IsNullOrEmpty(result.error))
			{
				_newsList.Clear();
				NewsXmlParser parser = new NewsXmlParser(this);
				parser.Parse (result.text);

				// Notify, only if parsing was ok and at least 1 news were parsed
				if (_newsList.Count > 0)
				{
					NewsDownloaded(_newsList);
				}

				_lastUpdated = DateTime.UtcNow;
				UpdateLastUpdatedText ();
			}
			else
			{
				_newsStatus.Text = Translations.GetString(1220)
					+ ": " + result.error;
			}
			
			_downloading = false;
		}
		catch (System.Exception e)
		{
			Debug.LogError("DownloadCompleteHandler failed");
			Exception ex = e;
			do
			{
				Debug.LogError(ex.ToString());
				ex = ex.InnerException;
			} while (ex != null);
			throw;
		}
	}
	
	private void UpdateLastUpdatedText()
	{
		CultureInfo ci = new CultureInfo (Translations.CurrentLanguage.ToString ().Replace ("_", "-"));

		// Get date time in local time
		DateTime dateLocal = _lastUpdated;
			if (_lastUpdated != DateTime.MinValue)
			{
				dateLocal = _lastUpdated + (DateTime.Now - DateTime.UtcNow);
			}

		// Date
		string parsedDateTime = dateLocal.ToString ("d", ci);
		
		// Time
		parsedDateTime += " " + dateLocal.ToShortTimeString();

		_newsStatus.Text = string.Format (Translations.GetString(1732), parsedDateTime);
	}
}
