using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NewsView : MonoBehaviour
{
	public static event System.Action NewsRead = delegate {};

	[SerializeField]
	private ScrollBar _scrollBar;
	[SerializeField]
	private UnityEngine.Object _newsItemPrefab;
	[SerializeField]
	private MenuBackgroundAnimation _backgroundAnimation;

	[SerializeField]
	private Transform _newsContainer;
	[SerializeField]
	private Transform _viewBottom;

	[SerializeField]
	private Vector3 _offPosition;
	[SerializeField]
	private Vector3 _visiblePosition;
	
	private float _moveTime = 0.5f;

	private IList<News> _news;

	private bool _visible;
	public bool Visible { get { return _visible; } }

	[SerializeField]
	private UIScrollList _scrollList;

	private void Start()
	{
		transform.localPosition = _offPosition;
		_backgroundAnimation.Animate = false;
	}

	private void OnEnable()
	{
		NewsManager.NewsDownloaded += UpdateNews;
	}

	private void OnDisable()
	{
		NewsManager.NewsDownloaded -= UpdateNews;
	}

	private void Update()
	{
		if (_visible)
		{
			_scrollBar.UpdateBarPosition(_scrollList.ScrollPosition);
		}
	}
	
	private void UpdateNews(System.Collections.Generic.List<News> news)
	{
		if (NewNewsAcquired (news))
		{
			_scrollList.ClearList(true);
			
			_news = news;

			// Instantiate prefabs
			for (int i = 0; i < _news.Count; ++i)
			{
				GameObject go = Instantiate(_newsItemPrefab) as GameObject;
				NewsItem item = go.GetComponent<NewsItem>();
				item.SetNews(_news[i]);
				_scrollList.AddItem(go);
			}

			_scrollBar.Initialize(_scrollList.viewableArea.y,
			          _scrollList.viewableArea.y + _scrollList.UnviewableArea,
			          false);
		}
	}

	private bool NewNewsAcquired(List<News> newList)
	{
		if(_news == null)
		{
			return true;
		}
		else
		{
			return System.DateTime.Compare(_news[0].Date, newList[0].Date) <= 0;
		}
	}

	public void Show ()
	{
		iTween.MoveTo (gameObject,
		               iTween.Hash ("position", _visiblePosition,
		             "time", _moveTime,
		             "islocal", true,
		             "oncomplete", "Shown"));
		
		SaveManager.SaveLastReadMessagesTime (NewsManager.LastUpdated);

		_visible = true;

		NewsRead ();
	}

	public void Hide ()
	{
        GlobalUIController.playSoundEffect();
		iTween.MoveTo (gameObject, 
		               iTween.Hash ("position", _offPosition, 
		             "time", _moveTime,
		             "islocal", true));

		_backgroundAnimation.Animate = false;

		_visible = false;
	}

	private void Shown()
	{
		_backgroundAnimation.Animate = true;
	}
}
