/*
 * Mutable value type holding one particle's alive flag, position, velocity and two timing fields.
 */
using Elf2D.Render;
using Elf2D.Maths;


namespace TheStory.Effects
{
    internal struct Particle
    {
        public bool dead;
        public Vector position;
        public Vector velocity;
        public float lifeTime;
        public float time;

    }
}
