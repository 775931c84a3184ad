// Stands in for the Everyplay SDK (game-play recording and sharing): nothing is recorded, every call is a no-op.
using UnityEngine;

public class Everyplay : MonoBehaviour
{
    public static void StartRecording() { }
    public static void StopRecording() { }
    public static void PlayLastRecording() { }
    public static void Show() { }
    public static void SetMetadata(string key, object val) { }
}
