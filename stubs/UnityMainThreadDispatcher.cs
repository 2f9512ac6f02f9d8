// Stands in for the third-party UnityMainThreadDispatcher script: queued actions run in the next Update.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Instance creates a dispatcher on first use, whereas the real script throws when the scene has
/// none.
/// </summary>
public class UnityMainThreadDispatcher : MonoBehaviour
{
    static UnityMainThreadDispatcher instance;
    readonly Queue<Action> queue = new Queue<Action>();

    internal static void ResetState()
    {
        instance = null;
    }

    public static UnityMainThreadDispatcher Instance()
    {
        if (instance == null)
            instance = new GameObject("UnityMainThreadDispatcher").AddComponent<UnityMainThreadDispatcher>();
        return instance;
    }

    public void Enqueue(Action action)
    {
        lock (queue)
            queue.Enqueue(action);
    }

    void Update()
    {
        Action[] actions;
        lock (queue)
        {
            actions = queue.ToArray();
            queue.Clear();
        }
        foreach (Action action in actions)
            action();
    }
}
