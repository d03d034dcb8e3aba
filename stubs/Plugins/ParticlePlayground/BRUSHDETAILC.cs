// Stand-in for Particle Playground: BRUSHDETAILC, the painted-density setting of a brush preset (src/ names no value of it).
namespace ParticlePlayground
{
    public enum BRUSHDETAILC
    {
    }
}
