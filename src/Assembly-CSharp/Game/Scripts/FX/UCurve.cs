/*
 * Maps a progress value to an eased value between 0 and 1, clamping the input first so that
 * out-of-range times never overshoot.
 */
using UnityEngine;

namespace Lorlara {
    public static class UCurve {
        public enum Curve {
            Flat,
            In,
            Out,
            InOut
        }

        public static float EaseIn(float t) {
            t = Mathf.Clamp(t, 0f, 1f);
            // Quadratic ease-in, slow at the start: 0.5 maps to 0.25.
            return t * t;
        }

        public static float EaseOut(float t) {
            t = Mathf.Clamp(t, 0f, 1f);
            // The mirror of ease-in, slow at the end: 0.5 maps to 0.75.
            return t * (2f - t);
        }

        public static float EaseInOut(float t) {
            t = Mathf.Clamp(t, 0f, 1f);
            // Smoothstep, 3t² − 2t³, slow at both ends: 0.25 maps to 0.15625 and 0.5 to 0.5.
            return t * t * (3f - 2f * t);
        }

        public static float Ease(Curve curve, float t) {
            switch (curve) {
                case Curve.In:
                    return EaseIn(t);
                case Curve.Out:
                    return EaseOut(t);
                case Curve.InOut:
                    return EaseInOut(t);
                // Flat, and any unlisted value, return the clamped input unchanged, which is a
                // linear curve.
                default:
                    return Mathf.Clamp(t, 0f, 1f);
            }
        }
    }
}
