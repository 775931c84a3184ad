using System;
using System.Collections.Generic;
using GenericServer;

/// <summary>
/// One request to the server: the message sent, its protocol and retries, the reply or error, and
/// the callers' delegates, each handed to the reply handler once.
/// </summary>
public class ConnectionRequest
{
	private DelegateRequest requestDelegate;
	private List<Delegate> delegates = new List<Delegate>();

	public Protocol Protocol { get; private set; }
	public Message RequestMessage { get; private set; }

	/// <summary>
	/// How many more times a failed transport is tried again.
	/// </summary>
	public int TryReconnect { get; set; }

	/// <summary>
	/// Set for a reply that carries an error too, so handlers can read its other fields.
	/// </summary>
	public Message ReplyMessage { get; set; }
	public string Error { get; set; }

	public ConnectionRequest(DelegateRequest reqDel, Protocol protocol, Message msg)
	{
		requestDelegate = reqDel;
		Protocol = protocol;
		RequestMessage = msg;
		TryReconnect = GarbeRio.GameEngine.GameConstants.DEFAULT_RETRYCOUNT;
	}

	public void AddDelegate(Delegate del)
	{
		delegates.Add(del);
	}

	/// <summary>
	/// Hands the reply to the internal delegate (MessageReplyHandler._ServerReply).
	/// </summary>
	public void CallRequestDelegate()
	{
		requestDelegate(this);
	}

	/// <summary>
	/// Takes out the first delegate that can be called as a type: one of that type, or one with
	/// the same parameters, which is given back as that type. Null when there is none.
	/// </summary>
	public Delegate GetNextDelegate(Type type)
	{
		for (int i = 0; i < delegates.Count; i++)
		{
			Delegate del = delegates[i];
			if (type.IsInstanceOfType(del))
			{
				delegates.RemoveAt(i);
				return del;
			}
			if (SameParameters(del.Method, type.GetMethod("Invoke")))
			{
				delegates.RemoveAt(i);
				return Delegate.CreateDelegate(type, del.Target, del.Method);
			}
		}
		return null;
	}

	/// <summary>
	/// Calls the next delegate, whatever its type, with error and the default of each other
	/// parameter.
	/// </summary>
	public void CallDelegateResult(string error)
	{
		if (delegates.Count == 0)
		{
			return;
		}

		Delegate del = delegates[0];
		delegates.RemoveAt(0);

		System.Reflection.ParameterInfo[] parameters = del.Method.GetParameters();
		object[] args = new object[parameters.Length];
		for (int i = 0; i < parameters.Length; i++)
		{
			Type t = parameters[i].ParameterType;
			args[i] = t.IsValueType ? Activator.CreateInstance(t) : null;
		}
		if (args.Length > 0)
		{
			args[0] = error;
		}
		del.DynamicInvoke(args);
	}

	public void ConnectionFailedToDelegate()
	{
		CallDelegateResult(ConnectionManager.ConnectionFailedError);
	}

	private static bool SameParameters(System.Reflection.MethodInfo a, System.Reflection.MethodInfo b)
	{
		System.Reflection.ParameterInfo[] pa = a.GetParameters();
		System.Reflection.ParameterInfo[] pb = b.GetParameters();
		if (pa.Length != pb.Length || a.ReturnType != b.ReturnType)
		{
			return false;
		}
		for (int i = 0; i < pa.Length; i++)
		{
			if (pa[i].ParameterType != pb[i].ParameterType)
			{
				return false;
			}
		}
		return true;
	}
}
