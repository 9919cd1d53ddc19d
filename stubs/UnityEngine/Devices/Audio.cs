// Stand-in for the engine's audio: no sound is made; an AudioSource plays its clip for the clip's length of scaled time
// (a blank clip has length 0), or until stopped when it loops.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>Seconds of sound; the art is not in the project, so a blank clip has none.</summary>
        public float length { get; internal set; }
    }

    public partial class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool playOnAwake = true;
        public bool loop;
        public bool mute;
        public float volume = 1f;
        public float pitch = 1f;
        public int priority = 128;
        bool playing;
        float startTime;

        /// <summary>True from Play until the clip's length (at this pitch) has passed after its delay; a looping source plays until stopped.</summary>
        public bool isPlaying
        {
            get
            {
                if (!playing || !isActiveAndEnabled)
                {
                    return false;
                }
                float length = clip == null ? 0f : clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f);
                return loop || Time.time < startTime + length;
            }
        }

        public void Play()
        {
            PlayDelayed(0f);
        }

        public void PlayDelayed(float delay)
        {
            playing = true;
            startTime = Time.time + delay;
        }

        /// <summary>A separate voice: it does not change this source's own playback.</summary>
        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f)
        {
        }

        public void Stop()
        {
            playing = false;
        }
    }

    public class AudioListener : Behaviour
    {
    }
}
