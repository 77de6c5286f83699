// Stand-in for UnityEngine's ParticleSystem (Unity engine): emits nothing; keeps a playing flag
// and the loop setting.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool loop = true;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
}
