// Stand-in for UnityEngine.ParticleSystem: emission settings kept, no particles.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public Color startColor { get; set; } = Color.white;
        public float startRotation { get; set; }
        public float emissionRate { get; set; } = 10f;
    }
}
