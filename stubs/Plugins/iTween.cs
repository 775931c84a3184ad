// Stands in for iTween: each tween ends at once ("delay" and "time" are ignored: nothing waits), sets the end value, then sends "oncomplete".
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// "onupdate" gets one call, with the end value ("to"; numbers as float). "oncomplete" goes by
// SendMessage to "oncompletetarget" (default: the tweened GameObject), with "oncompleteparams" if
// given. Easing does not matter when there is no in-between. Tweens that complete into each other
// in a circle (A's oncomplete starts B, B's starts A) would never end at once: the chain stops
// when it comes back to a callback already running.
public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad,
        easeOutQuad,
        easeOutQuart,
        easeInExpo,
        easeInOutExpo,
        linear
    }

    static readonly List<KeyValuePair<GameObject, string>> completing = new List<KeyValuePair<GameObject, string>>();

    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Tween Error: Hash requires an even number of arguments!");
            return null;
        }
        for (int i = 0; i < args.Length; i += 2)
            hash.Add(args[i], args[i + 1]);
        return hash;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        MoveTo(target, Hash("position", position, "time", time));
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Transform t = target.transform;
        if (IsLocal(args))
            t.localPosition = EndValue(args, "position", t.localPosition);
        else
            t.position = EndValue(args, "position", t.position);
        Complete(target, args);
    }

    public static void MoveBy(GameObject target, Vector3 amount, float time)
    {
        MoveBy(target, Hash("amount", amount, "time", time));
    }

    public static void MoveBy(GameObject target, Hashtable args)
    {
        target.transform.position += EndValue(args, "amount", Vector3.zero);
        Complete(target, args);
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        target.transform.localScale = EndValue(args, "scale", target.transform.localScale);
        Complete(target, args);
    }

    // A shake ends where it started.
    public static void ShakePosition(GameObject target, Hashtable args)
    {
        Complete(target, args);
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        string onupdate = args["onupdate"] as string;
        if (!string.IsNullOrEmpty(onupdate))
        {
            object to = args["to"];
            if (to is int || to is double || to is float)
                to = System.Convert.ToSingle(to);
            GameObject receiver = args["onupdatetarget"] as GameObject ?? target;
            receiver.transform.SendMessage(onupdate, to, SendMessageOptions.DontRequireReceiver);
        }
        Complete(target, args);
    }

    // Tweens end as they start, so none is ever running to stop.
    public static void Stop(GameObject target)
    {
    }

    public static void StopByName(GameObject target, string name)
    {
    }

    static bool IsLocal(Hashtable args)
    {
        return args.Contains("islocal") && (bool)args["islocal"];
    }

    // The whole vector under key, if given, then any single "x", "y", "z".
    static Vector3 EndValue(Hashtable args, string key, Vector3 current)
    {
        Vector3 v = args.Contains(key) ? (Vector3)args[key] : current;
        if (args.Contains("x"))
            v.x = System.Convert.ToSingle(args["x"]);
        if (args.Contains("y"))
            v.y = System.Convert.ToSingle(args["y"]);
        if (args.Contains("z"))
            v.z = System.Convert.ToSingle(args["z"]);
        return v;
    }

    static void Complete(GameObject target, Hashtable args)
    {
        string oncomplete = args["oncomplete"] as string;
        if (string.IsNullOrEmpty(oncomplete))
            return;
        GameObject receiver = args["oncompletetarget"] as GameObject ?? target;
        KeyValuePair<GameObject, string> call = new KeyValuePair<GameObject, string>(receiver, oncomplete);
        foreach (KeyValuePair<GameObject, string> c in completing)
            if (ReferenceEquals(c.Key, receiver) && c.Value == oncomplete)
                return;
        completing.Add(call);
        try
        {
            receiver.transform.SendMessage(oncomplete, args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
        }
        finally
        {
            completing.Remove(call);
        }
    }
}
