// Stand-in for UnityEngine's AudioSource (Unity engine): plays nothing. Play starts a clip that
// lasts ClipSeconds of game time (or until Stop, if it loops), so isPlaying turns false as a
// finished sound's would.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public const float ClipSeconds = 1f;

        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public AudioRolloffMode rolloffMode;
        public Audio.AudioMixerGroup outputAudioMixerGroup;

        bool playing;
        float endTime;

        public bool isPlaying { get { return playing && (loop || Time.time < endTime); } }
        public void Play() { playing = true; endTime = Time.time + ClipSeconds; }
        public void Stop() { playing = false; }
    }
}
