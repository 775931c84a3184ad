using System;
using System.Collections.Generic;

public class News
{
	private DateTime _date;
	public DateTime Date
	{
		get { return _date; }
		set { _date = value; }
	}
	
	private string _title;
	public string Title
	{
		get
		{
			string result = "";
			
			if (_titleDictionary == null)
			{
				return _title;
			}
			
			if (_titleDictionary.ContainsKey(Translations.CurrentLanguage))
			{
				_titleDictionary.TryGetValue(Translations.CurrentLanguage,
				                             out result);
			}
			else
			{
				_titleDictionary.TryGetValue(Languages.en_US,
				                             out result);
			}
			
			return result;
		}
		set { _title = value; }
	}

    private Dictionary<Languages, string> _titleDictionary;

	private string _content;
	public string Content
	{
		get
		{
			string result = "";
			
			if (_contentDictionary == null)
			{
				return _content;
			}
			
			if (_contentDictionary.ContainsKey(Translations.CurrentLanguage))
			{
				_contentDictionary.TryGetValue(Translations.CurrentLanguage,
				                               out result);
			}
			else
			{
				_contentDictionary.TryGetValue(Languages.en_US,
				                               out result);
			}
			
			return result;
		}

		set { _content = value; }
	}

    private Dictionary<Languages, string> _contentDictionary;

	private string _url;
	public string Url
	{
		get { return _url; }
		set { _url = value; }
	}

	private string _image;
	public string Image
	{
		get { return _image; }
		set { _image = value; }
	}

	public News() { }
	public News(DateTime date, string title, string content, string url, string image)
	{
		_date = date;
		_title = title;
		_content = content;
		_url = url;
		_image = image;
	}

	public void AddTitle(Languages language, string title)
	{
		if (_titleDictionary == null)
		{
			_titleDictionary = new Dictionary<Languages, string>();
		}

		_titleDictionary.Add(language, title);
	}

    public void AddContent(Languages language, string content)
	{
		if (_contentDictionary == null)
		{
			_contentDictionary = new Dictionary<Languages, string>();
		}

		_contentDictionary.Add(language, content);
	}
}
