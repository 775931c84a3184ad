/*
 * Clears every selection when the background is clicked.
 */
using UnityEngine;

public class MainGameBackgroundClick : MonoBehaviour
{
	void click ()
	{
		MainGameUIController.Instance.DeselectAll();
	}
}
