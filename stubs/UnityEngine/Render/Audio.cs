// Stand-in for the engine's audio mixer (UnityEngine.Audio): the exposed parameters the scene defines, in dB; no sound.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> exposed = new Dictionary<string, float>();

        // Scene data: declares an exposed parameter and its starting value.
        public void Expose(string name, float value)
        {
            exposed[name] = value;
        }

        public bool GetFloat(string name, out float value)
        {
            return exposed.TryGetValue(name, out value);
        }

        // False (and nothing kept) for a parameter the mixer does not expose.
        public bool SetFloat(string name, float value)
        {
            if (!exposed.ContainsKey(name))
            {
                return false;
            }
            exposed[name] = value;
            return true;
        }
    }

    public class AudioMixerGroup : Object
    {
        // Scene data: a group of the given mixer.
        public AudioMixerGroup(AudioMixer mixer)
        {
            audioMixer = mixer;
        }

        public AudioMixer audioMixer { get; private set; }
    }
}
