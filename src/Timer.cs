/*
 * Fires the static onSecondTickCallback once per second, starting one second after Start runs.
 */
using UnityEngine;

public class Timer : MonoBehaviour
{
    public static Callback.Simple onSecondTickCallback;
    public static Timer instance;

    private void Start()
    {
        instance = this;

        InvokeRepeating("secondTick", 1, 1);
    }

    void secondTick()
    {
        // The null check lets ticks pass harmlessly when no listener is assigned.
        if (onSecondTickCallback != null)
        {
            onSecondTickCallback();
        }
    }
}
