// Stand-in for the engine's PlayableDirector (UnityEngine.Playables): a timeline clock that runs in unscaled time while playing.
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
        private double m_Time;

        public PlayState state { get { return m_State; } }

        public void Play()
        {
            m_State = PlayState.Playing;
        }

        public void Pause()
        {
            m_State = PlayState.Paused;
        }

        // Stopping rewinds the timeline.
        public void Stop()
        {
            m_State = PlayState.Paused;
            m_Time = 0d;
        }

        private void Update()
        {
            if (m_State == PlayState.Playing)
            {
                m_Time += Time.unscaledDeltaTime;
            }
        }
    }
}
