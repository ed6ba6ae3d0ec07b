// Stand-in for Unity's ParticleSystem: Play and Stop are accepted; no particles.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public void Play(bool withChildren = true)
        {
        }

        public void Stop(bool withChildren = true)
        {
        }
    }
}
