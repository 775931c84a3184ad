/*
 * Flashes the turn banner. Start parks it at its start position fully transparent.
 * ShowBannerCoroutine waits until the game board renders, then ShowBanner moves the banner to its
 * middle position and fades sprite and text in over 0.5 s. On completion, HideBanner holds 1.5 s
 * and fades them out over 0.5 s. iTween calls UpdateAlpha and HideBanner by name.
 */
using UnityEngine;
using System.Collections;

public class YourTurnBanner : MonoBehaviour {

	private Vector3 startpos;
	private Vector3 endpos;
	private Vector3 midpos;
    [SerializeField]
	private GameObject gameBoard;
	private SpriteText _text;
	private PackedSprite _banner;
	private float zPos = 3f;
	
	void Start()
	{
		startpos = new Vector3(0f, 19.5f, zPos);
		midpos = new Vector3(0f, 14.25f, zPos);
		endpos = new Vector3(0f, 19.5f, zPos);
		_banner = GetComponentInChildren<PackedSprite>();
		_text = GetComponentInChildren<SpriteText>();
		transform.position = startpos;
		UpdateAlpha(0f);
	}

	public IEnumerator ShowBannerCoroutine()
	{
		
		if(gameBoard != null)
		{
			//Wait until game board is visible
			while(!gameBoard.renderer.isVisible)
			{
				yield return new WaitForSeconds(0.5f);
			}
		}
		ShowBanner();
	}
	
	private void NormalizeScale()
	{
		Vector3 loc = transform.localScale;
		// Scales y by the distance from the start position relative to the start-to-middle
		// distance, giving 1 at midpos and 0 at startpos.
		loc.y = Vector3.Distance(transform.position, startpos) / Vector3.Distance(midpos, startpos);
		transform.localScale = loc;
	}
	
	private void UpdateAlpha(float alpha)
	{
		Color c = _banner.Color;		
		c.a = alpha;
		_banner.SetColor(c);
		c = _text.Color;
		c.a = alpha;
		_text.SetColor(c);
	}
	
	public void ShowBanner()
	{
		transform.position = midpos;
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.5f, "onupdate", "UpdateAlpha", "oncomplete", "HideBanner"));
	}
	
	private void HideBanner()
	{
		transform.position = midpos;
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 1, "to", 0, "time", 0.5f, "onupdate", "UpdateAlpha", "delay", 1.5f));
	}
	
	private void Resetbanner()
	{ 
		transform.position = startpos;
	}
}
