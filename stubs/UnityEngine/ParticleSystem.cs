// Stands in for Unity's ParticleSystem: no particles, only the timing the effects wait for.
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [Serializable]
        public class MainModule
        {
            public float duration = 1f;
            public float startLifetimeMultiplier = 1f;
        }

        public MainModule main = new MainModule();

        public void Play()
        {
        }

        public void Stop()
        {
        }
    }
}
