using UnityEngine;

/// <summary>
/// A count badge, hidden while the count is 0.
/// </summary>
public class NotificationIndicator : MonoBehaviour 
{
	[SerializeField]
	private SpriteText _amount;

	private int _notifications = 0;

	public int Notifications
	{
		get { return _notifications; }
	}

	public void Show(int count)
	{
		_notifications = count;
		_amount.Text = count.ToString();
		gameObject.SetActive(count > 0);
	}
}
