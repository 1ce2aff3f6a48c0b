// Part of the plain stand-in of the Unity engine: audio sources and clips; no sound is played.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public void Play()
        {
        }

        public void Stop()
        {
        }

        public void PlayOneShot(AudioClip clip)
        {
        }
    }

    public class AudioClip : Object
    {
    }
}
