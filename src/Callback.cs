/*
 * Declares the parameterless, void delegate type that Timer uses for its per-second callback.
 */
using UnityEngine;

public class Callback
{
    public delegate void Simple();
}
