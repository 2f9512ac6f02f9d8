/*
 * Assigning a float sets how many seconds have already passed, and reading it back gives seconds
 * since then; for example, assigning 0 at time 5 and reading at time 8 gives 3.
 */
using UnityEngine;

public struct TimeSince
{
    float time;

    public static implicit operator float(TimeSince timeSince)
    {
        return Time.time - timeSince.time;
    }

    public static implicit operator TimeSince(float seconds)
    {
        return new TimeSince { time = Time.time - seconds };
    }
}
