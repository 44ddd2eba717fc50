// Stand-in for the engine's PlayableDirector (UnityEngine.Playables): a play state only; no timeline is evaluated.
namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused,
        Playing,
    }

    public class PlayableDirector : Behaviour
    {
        private PlayState m_State = PlayState.Paused;

        public PlayState state { get { return m_State; } }

        public void Play()
        {
            m_State = PlayState.Playing;
        }

        public void Pause()
        {
            m_State = PlayState.Paused;
        }

        // With no timeline to rewind, stopping is pausing.
        public void Stop()
        {
            m_State = PlayState.Paused;
        }
    }
}
