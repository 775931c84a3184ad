using UnityEngine;
using System.Collections;
using System.Globalization;

public class NewsItem : MonoBehaviour
{
	[SerializeField]
	private SimpleSprite _image;
	[SerializeField]
	private SpriteText _title;
	[SerializeField]
	private SpriteText _date;
	[SerializeField]
	private SpriteText _content;
	[SerializeField]
	private SpriteText _url;
	[SerializeField]
	private UIButton _linkButton;

	private float _height;
	public float Height { get { return _height; } }

	private News _news;

	public void SetNews (News news)
	{
		_news = news;

		// Update texts
		_title.Text = _news.Title;
		System.DateTime dateLocal = _news.Date + (System.DateTime.Now - System.DateTime.UtcNow);
		_date.Text = dateLocal.ToString ("d",
		                                 new CultureInfo (Translations.CurrentLanguage.ToString ().Replace ("_", "-")))
			+ " " + dateLocal.ToShortTimeString();
		_content.Text = _news.Content;

		// If url is valid then show link to url
		_news.Url = Validation.ValidateUrl (_news.Url);
		if (!string.IsNullOrEmpty(_news.Url))
		{
			_url.Text = Translations.GetString(1804);
		}
		else
		{
			_url.Text = "";
		}

		UpdateLinkButton ();

		UpdateHeight ();

		// Finally, download image and update it
		DownloadImage ();
		if (imageDownload != null)
		{
			StartCoroutine (UpdateImage ());
		}
	}

	private void UpdateLinkButton()
	{
		// Position it under content
		Vector3 pos = _content.transform.localPosition;
		pos.y -= GetTextHeight (_content) + _content.characterSize * _content.lineSpacing;
		_linkButton.transform.localPosition = pos;

		// Update BoxCollider size
        float TW = _url.TotalWidth*0.6f;
		float height = _url.BaseHeight;
		float width = TW * (TW / _url.TotalWidth) * 1.4f;
		BoxCollider boxCollider = _linkButton.GetComponent<BoxCollider> ();
		boxCollider.extents = new Vector3 (TW, height, 0.1f);
		boxCollider.center = new Vector3 (width, -height * 0.75f, 0);
	}

	private void GoToLink()
	{
		if(_news.Url != null)
		{
			_url.SetColor(Color.gray);
			MainSupport.OpenURL (_news.Url);
		}
	}

	private void UpdateHeight()
	{
		// Content + url height calculations
		_height = 0;
		_height += GetTextHeight (_title);
		_height += GetSpaceBetween (_title, _date);
		_height += GetTextHeight (_date);
		_height += GetSpaceBetween (_date, _content);
		_height += GetTextHeight (_content);
		_height += GetSpaceBetween (_content, _url);
		_height += GetTextHeight (_url);

		_height = _title.transform.position.y - _title.BottomRight.y
			- (_url.transform.position.y + _url.BottomRight.y);

		// Center image
		Vector3 pos = _image.transform.localPosition;
		pos.y = -0.5f * _height;
	}

	private float GetSpaceBetween(SpriteText above, SpriteText below)
	{
		float positionBelowTop = above.transform.position.y - 
            GetTextHeight (above) / 2;

		float spaceBetween = positionBelowTop - below.transform.position.y;

		return spaceBetween;
	}

	private float GetTextHeight(SpriteText text)
	{
		return Mathf.Abs(text.BottomRight.y);
	}

	WWW imageDownload;
	Texture2D image;
	IEnumerator UpdateImage()
	{
		yield return imageDownload;
		try
		{
			if (string.IsNullOrEmpty(imageDownload.error))
			{
				Texture2D image = imageDownload.texture;

				if (image != null)
				{
					float multiplier = (float)image.height / (float)image.width;
					
					_image.width = 5;
					_image.height = _image.width * multiplier;
					_image.SetTexture(image);
					_image.SetPixelDimensions(image.width, image.height);
					_image.SetLowerLeftPixel(0, image.height);
				}
				else
				{
					Debug.LogWarning("Image downloaded but it was null.");
				}
			}
			else
			{
				Debug.LogWarning("Couldn't download image, error: " + imageDownload.error);
			}
		}
		catch (System.Exception e)
		{
			Debug.LogError("UpdateImageCoroutine failed");
			System.Exception ex = e;
			do
			{
				Debug.LogError(ex.ToString());
				ex = ex.InnerException;
			} while (ex != null);
			throw;
		}
	}

	private void DownloadImage()
	{
		imageDownload = new WWW (_news.Image);
	}

	private void OnEnable()
	{
		if (_news != null)
		{
			if (imageDownload == null)
			{
				DownloadImage();
			}
			
			if (image == null)
			{
				StartCoroutine(UpdateImage());
			}
		}
	}
}
