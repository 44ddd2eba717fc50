// Stand-in for the engine's ParticleSystem (UnityEngine): play state and simulation speed, no particles.
namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear,
        StopEmitting,
    }

    public class ParticleSystem : Component
    {
        private bool m_IsPlaying;
        private float m_SimulationSpeed = 1f;

        public bool isPlaying { get { return m_IsPlaying; } }

        // A handle onto this system: setting a member of a copy writes through to the system.
        public MainModule main { get { return new MainModule(this); } }

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float simulationSpeed
            {
                get { return system.m_SimulationSpeed; }
                set { system.m_SimulationSpeed = value; }
            }
        }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.m_IsPlaying = true;
            }
        }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            // stopBehavior is ignored, since there are no particles: in the engine StopEmitting
            // lets live particles finish, while StopEmittingAndClear removes them at once.
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.m_IsPlaying = false;
            }
        }

        private ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }
    }
}
