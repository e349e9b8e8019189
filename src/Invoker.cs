/*
 * Runs queued actions on Unity's main thread: any thread may call Add, and each FixedUpdate drains
 * the whole queue in FIFO order. The static instance is set on construction so callers such as
 * UserVO.change can reach it without a scene lookup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Invoker : MonoBehaviour
{
    public static Invoker instance;

    Queue<Action> work;

    public Invoker()
    {
        work = new Queue<Action>();
        instance = this;
    }

    public void Add(Action a)
    {
        lock (work)
        {
            work.Enqueue(a);
        }
    }

    void FixedUpdate ()
    {
        // The lock is taken only when work is pending, and actions queued while the queue is
        // draining still run in the same pass.
        if (work.Count > 0)
        {
            lock (work) 
            {
                while (work.Count > 0) 
                {
                    Action a = work.Dequeue();
                    a ();
                }
            }
        }
    }
}
