using UnityEngine;

/// <summary>
/// The password recovery panel of the login screen.
/// </summary>
public class RecoverPassword : MonoBehaviour
{
}
