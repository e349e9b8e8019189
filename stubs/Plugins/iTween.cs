// A small working replacement for the iTween plug-in, written from its callers: it tweens nothing
// on screen, but calls the named callbacks by name over the time, as the game relies on.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
        easeOutQuad
    }

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        for (int i = 0; i < args.Length; i += 2)
            table[args[i]] = args[i + 1];
        return table;
    }

    /// <summary>Calls onupdate on onupdatetarget each frame, with ints when from and to are ints, ending on to.</summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.StartCoroutine(tween.valueTo(args));
    }

    public static void ShakeScale(GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.StartCoroutine(tween.shake(args));
    }

    public static void ShakeRotation(GameObject target, Hashtable args)
    {
        ShakeScale(target, args);
    }

    private IEnumerator valueTo(Hashtable args)
    {
        float start = Time.time;
        float from = Convert.ToSingle(args["from"]);
        float to = Convert.ToSingle(args["to"]);
        GameObject target = (GameObject)args["onupdatetarget"];
        float t = 0;
        while (t < 1)
        {
            t = Math.Min(1, (Time.time - start) / Convert.ToSingle(args["time"]));
            float value = from + (to - from) * t;
            target.SendMessage((string)args["onupdate"], args["from"] is int ? (object)(int)Math.Round(value) : value);
            yield return null;
        }
        Destroy(this);
    }

    private IEnumerator shake(Hashtable args)
    {
        yield return new WaitForSeconds(Convert.ToSingle(args["time"]));
        if (args.ContainsKey("oncomplete"))
            gameObject.SendMessage((string)args["oncomplete"], null);
        Destroy(this);
    }
}
