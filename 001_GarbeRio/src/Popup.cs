using UnityEngine;

/// <summary>
/// A popup that reports which of its buttons was pressed (DelegatePopupInput).
/// </summary>
public class Popup : MonoBehaviour
{
}
