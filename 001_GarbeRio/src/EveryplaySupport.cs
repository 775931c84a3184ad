using System;
using UnityEngine;

/// <summary>
/// Tells whether this device can record matches. Recording is unsupported here.
/// </summary>
public class EveryplaySupport : MonoBehaviour
{
	private static EveryplaySupport _instance;

	/// <summary>
	/// Called with RecordingSupported whenever the device's answer changes.
	/// </summary>
	public static Action<bool> RecordingSupportedInfoUpdated = delegate {};

	public bool RecordingSupported = false;

	public static EveryplaySupport Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("EveryplaySupport");
				go.AddComponent<EveryplaySupport>();
			}
			return _instance;
		}
	}

	void Awake()
	{
		_instance = this;
		DontDestroyOnLoad(gameObject);
	}
}
