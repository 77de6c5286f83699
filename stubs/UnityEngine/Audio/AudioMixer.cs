// Stand-in for UnityEngine.Audio's AudioMixer and AudioMixerGroup (Unity engine): no mixing;
// SetFloat records the exposed parameter's value, GetFloat reads it back.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { parameters[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return parameters.TryGetValue(name, out value); }
    }

    public class AudioMixerGroup : Object { }
}
