/*
 * Sets up the play menu's buttons from online status, player level and replay recording support.
 * Offline, the online match, quest log and leaderboard buttons are grayed and disabled. Online, it
 * requests the player's rank, whose reply fills the online match subtitles. It either keeps online
 * play locked below level 3, plays the unlock fade once, or triggers the unlocked quest. While
 * enabled it listens for changes in recording support to show or hide the replays button and lay
 * out the bottom row.
 */
using UnityEngine;

public class PlayMenu : MonoBehaviour
{
	[SerializeField]
	UIButton _onlineMatch;
	[SerializeField]
	UIButton _singlePlayer;
	[SerializeField]
	UIButton _howToPlay;
	[SerializeField]
	UIButton _replays;
	[SerializeField]
	UIButton _leaderboards;
	[SerializeField]
	UIButton _questLog;

	[SerializeField]
	SpriteText _onlineMatchSubtitleLeft;
	[SerializeField]
	SpriteText _onlineMatchSubtitleRight;
	[SerializeField]
	GameObject _onlineMatchIcon;
	[SerializeField]
	GameObject _lockIcon;


	void Awake()
	{
		if( SinglePlayerGame.offlineGame )
		{
			_onlineMatch.BroadcastMessage( "SetColor", Color.gray, SendMessageOptions.DontRequireReceiver );
			_onlineMatch.transform.GetComponent<UIButton>().controlIsEnabled = false;
			_questLog.BroadcastMessage( "SetColor", Color.gray, SendMessageOptions.DontRequireReceiver );
			_questLog.transform.GetComponent<UIButton>().controlIsEnabled = false;
			_leaderboards.BroadcastMessage( "SetColor", Color.gray, SendMessageOptions.DontRequireReceiver );
			_leaderboards.transform.GetComponent<UIButton>().controlIsEnabled = false;
			
			_lockIcon.SetActive(false);
		}
		else
		{
			// Rank arrives later through GetRankReply, which may run after this menu is gone.
			MessageCreator._GetRank(GetRankReply);
			// is this the first time we have been >= level 3?
			if( XPManager.Instance.currentLevel < 3 )
			{
				// Below level 3 the button is only grayed and shows the lock; it is not disabled
				// here.
				_onlineMatch.BroadcastMessage( "SetColor", Color.gray, SendMessageOptions.DontRequireReceiver );
				_lockIcon.SetActive(true);
				_onlineMatchIcon.SetActive(false);
			}
			else
			{
				// The saved flag makes the unlock fade play only the first time level 3 is
				// reached.
				if( !SaveManager.UnlockedOnlinePlay )
				{
					SaveManager.UnlockedOnlinePlay = true;
					OnlineMatchUnlock();
				}
				else
				{
					_lockIcon.SetActive(false);
					QuestManager.Instance.Trigger( QuestManager.Triggers.UNLOCKED_ONLINE_PLAY, XPManager.Instance.currentLevel );
				}
			}
		}
	}


	void OnEnable()
	{
		// Applies the current state first, since the event only reports later changes.
		EveryplayUpdated( EveryplaySupport.Instance.RecordingSupported );


		EveryplaySupport.RecordingSupportedInfoUpdated += EveryplayUpdated;
	}
	
	
	void OnDisable()
	{
		// Unsubscribing stops a disabled or destroyed menu from receiving the static event.
		EveryplaySupport.RecordingSupportedInfoUpdated -= EveryplayUpdated;
	}


	void EveryplayUpdated( bool enabled )
	{
		if( enabled )
		{
			// With replays shown the bottom row fits three buttons; without them the remaining two
			// spread to x of -5 and 5.
			_leaderboards.transform.localPosition = new Vector3( -8f, -14f, 0f );
			_questLog.transform.localPosition = new Vector3( 0f, -14f, 0f );
			_replays.gameObject.SetActiveRecursively( true );
		}
		else
		{
			_leaderboards.transform.localPosition = new Vector3( -5f, -14f, 0f );
			_questLog.transform.localPosition = new Vector3( 5f, -14f, 0f );
			_replays.gameObject.SetActiveRecursively( false );
		}
	}


	void OnlineMatchUnlock()
	{
		_lockIcon.SetActive(true);
		_onlineMatchIcon.SetActive(true);
		
		// iTween calls UpdateLockColor on this object each step, fading the lock from white to
		// clear.
		iTween.ValueTo( _lockIcon, iTween.Hash( "from", Color.white, "to", Color.clear, "onupdate", "UpdateLockColor", "onupdatetarget", this.gameObject ) );
	}
	
	
	void UpdateLockColor( Color color )
	{
		_lockIcon.GetComponent<PackedSprite>().SetColor( color );
	}


	void UpdateRating( int rating )
	{
		string formattedRating;
		if( rating < 10000 )
			formattedRating = rating.ToString();
		else
			formattedRating = rating.ToString( "### ### ##0" );
		formattedRating = formattedRating.Trim();
		
		_onlineMatchSubtitleRight.Text = Translations.GetString( 1147 ) + " " + formattedRating;
	}


	void GetRankReply( string error, int rank, int rating )
	{
		// The subtitle check skips the reply when the menu was destroyed before it arrived.
		if( error != null || _onlineMatchSubtitleLeft == null )
			return;
		
		// A rank of 0 hides the rank subtitle and leaves the rating and stored rank untouched.
		if( rank == 0 )
		{
			_onlineMatchSubtitleLeft.Hide( true );
			return;
		}
		else
		{
			_onlineMatchSubtitleLeft.Hide( false );
		}
		
		MainSupport.playerRank = rank;
		string formattedRank;
		if( rank < 10000 )
			formattedRank = rank.ToString();
		else
			formattedRank = rank.ToString( "### ### ##0" );
		formattedRank = formattedRank.Trim();

		_onlineMatchSubtitleLeft.Text = Translations.GetString( 1146 ) + " " + formattedRank;
		
		UpdateRating( rating );
	}


	// used for Everyplay only
	void ReplaysPressed()
	{
		Everyplay.Show();
	}
}
