/*
 * Maps each friends-overlay view state to the Transform shown for it. The mapping is kept in two
 * parallel serialized lists so Unity saves it, and a lookup dictionary is rebuilt from those lists
 * when needed.
 */
using System.Collections.Generic;
using UnityEngine;

public class FriendListViewContainer : MonoBehaviour
{
	/// <summary>
	/// Built lazily from the two lists and not serialized, so it stays null after loading until
	/// Pairs or UpdateList rebuilds it.
	/// </summary>
	private Dictionary<FriendsOverlay.ViewState, Transform> _pairs;
	
	[HideInInspector, SerializeField]
	private List<FriendsOverlay.ViewState> _states = new List<FriendsOverlay.ViewState>();
	
	[HideInInspector, SerializeField]
	private List<Transform> _views = new List<Transform>();
	
	public Dictionary<FriendsOverlay.ViewState, Transform> Pairs
	{
		get
		{
			if (_pairs == null)
			{
				UpdatePairs();
			}
			return _pairs;
		}
	}
	
	public void SetViewsActive(bool active)
	{
		foreach (Transform t in _views)
		{
			t.gameObject.SetActive(active);
		}
	}
	
	/// <summary>
	/// Expects views to be at least as long as states. A repeated state is skipped, so the first
	/// view given for it wins: states {A,B,A} with views {x,y,z} keep A→x and B→y.
	/// </summary>
	public void UpdateList(FriendsOverlay.ViewState[] states, Transform[] views)
	{
		_states.Clear();
		_views.Clear();
		
		for (int i = 0; i < states.Length; ++i)
		{
			if (!_states.Contains(states[i]))
			{
				_states.Add(states[i]);
				_views.Add(views[i]);
			}
		}
		
	 	UpdatePairs();
	}
	
	private void UpdatePairs()
	{
		_pairs = new Dictionary<FriendsOverlay.ViewState, Transform>();
		
		for (int i = 0; i < _states.Count; ++i)
		{
			if (!_pairs.ContainsKey(_states[i]))
			{
				_pairs.Add(_states[i], _views[i]);
			}
		}
	}
	
	/// <summary>
	/// Scans the lists instead of the dictionary, so it works before Pairs is built. An unknown
	/// state logs an error and yields null.
	/// </summary>
	public Transform GetView(FriendsOverlay.ViewState state)
	{
		for (int i = 0; i < _states.Count; ++i)
		{
			if (_states[i] == state)
			{
				return _views[i];
			}
		}
		
		Debug.LogError("Returned null friend view!!!");
		return null;
	}
}
