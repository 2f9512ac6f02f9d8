// Stands in for Unity's AudioSource: keeps its values, plays nothing.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;

        public void Play()
        {
        }

        public void Stop()
        {
        }
    }
}
