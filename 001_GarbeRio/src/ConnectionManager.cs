using UnityEngine;
using GenericServer;

/// <summary>
/// Sends the queued requests to the game server one at a time, and polls it for pushed messages.
/// </summary>
public class ConnectionManager : MonoBehaviour
{
	public const string ConnectionFailedError = "Connection failed";

	/// <summary>
	/// The game server's address, a setting: the scene or the player sets it.
	/// </summary>
	public static string ServerURL;

	/// <summary>
	/// -1 while there is no session (not logged in, or offline).
	/// </summary>
	public static int SessionId = -1;

	private static ConnectionManager _instance;

	/// <summary>
	/// While true (offline play) no request is sent.
	/// </summary>
	public bool disableConnections;

	public static ConnectionManager Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("ConnectionManager");
				go.AddComponent<ConnectionManager>();
			}
			return _instance;
		}
	}

	void Awake()
	{
		_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public static void ResetSession()
	{
		SessionId = -1;
	}

	public static void _AddRequestToBuffer(ConnectionRequest request)
	{
		throw new System.NotImplementedException();
	}

	public void AddRequestAsFirstInBuffer(ConnectionRequest request)
	{
		throw new System.NotImplementedException();
	}

	public static bool isEmptyBuffer()
	{
		throw new System.NotImplementedException();
	}

	public static void _StartPoll(Protocol protocol, DelegateResult del)
	{
		throw new System.NotImplementedException();
	}

	public static void _StopPoll()
	{
		throw new System.NotImplementedException();
	}

	public void GetCardXML(DelegateXml del)
	{
		throw new System.NotImplementedException();
	}
}
