/*
 * Update drives the flow. While nothing is in flight, it sends the first buffered request the
 * session allows, or a poll once the interval has passed. When the WWW finishes, any reply that
 * parses, even one carrying an error, goes to the request's delegate. A transport failure is
 * resent while retries remain, then reported to MessageReplyHandler.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GenericServer;

/// <summary>
/// Sends the queued requests to the game server one at a time, and polls it for pushed messages.
/// </summary>
public class ConnectionManager : MonoBehaviour
{
	/// <summary>
	/// Given as the error to a caller's delegate once a request has failed for good.
	/// </summary>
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

	// Requests wait here; only login and register go out before a session exists.
	private List<ConnectionRequest> buffer = new List<ConnectionRequest>();
	/// <summary>
	/// Null means Update may send the next request.
	/// </summary>
	private ConnectionRequest currentRequest;
	private WWW currentWWW;

	private bool polling;
	private DelegateResult pollDelegate;
	/// <summary>
	/// Set to now when polling starts, and PollInterval after each poll completes.
	/// </summary>
	private float nextPollTime;
	private const float PollInterval = 1f;

	/// <summary>
	/// While true (offline play) no request is sent.
	/// </summary>
	public bool disableConnections;

	public static ConnectionManager Instance
	{
		get
		{
			// AddComponent runs Awake, which sets _instance, so the getter returns the new
			// component.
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
		Instance.buffer.Add(request);
	}

	/// <summary>
	/// Goes out next, provided the session allows it.
	/// </summary>
	public void AddRequestAsFirstInBuffer(ConnectionRequest request)
	{
		buffer.Insert(0, request);
	}

	public static bool isEmptyBuffer()
	{
		// Also true when no instance exists yet, since nothing can then be pending.
		return _instance == null || (_instance.buffer.Count == 0 && _instance.currentRequest == null);
	}

	public static void _StartPoll(Protocol protocol, DelegateResult del)
	{
		Instance.polling = true;
		Instance.pollDelegate = del;
		Instance.nextPollTime = Time.time;
	}

	public static void _StopPoll()
	{
		if (_instance != null)
		{
			_instance.polling = false;
			_instance.pollDelegate = null;
		}
	}

	public void GetCardXML(DelegateXml del)
	{
		StartCoroutine(DownloadCardXML(del));
	}

	private IEnumerator DownloadCardXML(DelegateXml del)
	{
		WWW www = new WWW(ServerURL + "cards.xml");
		yield return www;
		del(www.error, www.error == null ? www.text : null);
	}

	private static bool IsLoginOrRegister(Message msg)
	{
		return msg is LoginMessage || msg is RegisterMessage;
	}

	private ConnectionRequest NextRequest()
	{
		for (int i = 0; i < buffer.Count; i++)
		{
			// Without a session, only login or register may leave; the other requests keep their
			// order and wait.
			if (SessionId != -1 || IsLoginOrRegister(buffer[i].RequestMessage))
			{
				ConnectionRequest request = buffer[i];
				buffer.RemoveAt(i);
				return request;
			}
		}
		return null;
	}

	private void Send(ConnectionRequest request)
	{
		ToServerMessage msg = request.RequestMessage as ToServerMessage;

		// A request held through a re-login goes out with the new session.
		if (msg != null && !IsLoginOrRegister(msg))
		{
			msg.sessionId = SessionId;
		}

		currentRequest = request;
		currentWWW = new WWW(ServerURL, System.Text.Encoding.UTF8.GetBytes(MessageSerializer.serialize(request.RequestMessage)));
	}

	void Update()
	{
		if (currentRequest == null)
		{
			if (disableConnections)
			{
				return;
			}

			ConnectionRequest request = NextRequest();

			// Polls fill only the gaps when no buffered request can go out.
			if (request == null && polling && SessionId != -1 && Time.time >= nextPollTime)
			{
				request = new ConnectionRequest(new DelegateRequest(MessageReplyHandler._ServerReply), Protocol.Https, new PollMessage(SessionId));
				if (pollDelegate != null)
				{
					request.AddDelegate(pollDelegate);
				}
			}

			if (request != null)
			{
				Send(request);
			}
			return;
		}

		if (!currentWWW.isDone)
		{
			return;
		}

		ConnectionRequest done = currentRequest;
		WWW www = currentWWW;
		// Cleared first, so a resend below can set them again through Send.
		currentRequest = null;
		currentWWW = null;

		if (done.RequestMessage is PollMessage)
		{
			nextPollTime = Time.time + PollInterval;
		}

		Message reply = null;
		// Reset so that a resent request carries no result from an earlier attempt.
		done.Error = null;
		done.ReplyMessage = null;

		if (www.error == null)
		{
			try
			{
				reply = MessageDeserializer.deserialize(www.text);
			}
			catch (MessageErrorException e)
			{
				done.Error = e.Message;
				// The server's error reply is still delivered, with Error set, rather than treated
				// as a transport failure.
				reply = e.msg;
			}
		}

		if (reply == null)
		{
			Debug.LogWarning("Request " + done.RequestMessage.GetType().Name + " failed: " + (www.error != null ? www.error : "no reply"));

			// With TryReconnect 2, for example, the request is sent up to three times before the
			// failure is reported.
			if (done.TryReconnect > 0)
			{
				done.TryReconnect--;
				Send(done);
			}
			else
			{
				MessageReplyHandler._ConnectionFailed(done);
			}
			return;
		}

		done.ReplyMessage = reply;
		done.CallRequestDelegate();
	}
}
