/*
 * Starts XPManager's Refresh coroutine with true when this object starts.
 */
using UnityEngine;

public class XPBarUpdateHelper : MonoBehaviour 
{
	void Start ()
	{
		StartCoroutine(XPManager.Instance.Refresh(true));
	}
}
