// Stands in for Unity's Animator and AnimationCurve (linear between keys).
using System;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public void SetTrigger(string name)
        {
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        /// <summary>
        /// Interpolates linearly between keys and holds the end values outside them; Unity's curve
        /// follows the keys' tangents.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0)
                return 0f;
            if (time <= keys[0].time)
                return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                Keyframe a = keys[i - 1], b = keys[i];
                if (time <= b.time)
                    return b.time > a.time ? a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time) : b.value;
            }
            return keys[keys.Length - 1].value;
        }
    }
}
