using UnityEngine;

public class PushNotificationsIOS : MonoBehaviour
{
}
