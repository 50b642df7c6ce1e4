// Stand-in for UnityEngine.Audio's AudioMixer (the engine is not here): a mixer asset with named
// groups, keeping the values set on its exposed parameters. Nothing is mixed.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Audio
{
    /// <summary>A mixer: groups that sources play through, and exposed parameters.</summary>
    public class AudioMixer : Object
    {
        private readonly List<AudioMixerGroup> groups;
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        /// <summary>Stands for the mixer asset: a group for each name.</summary>
        public AudioMixer(params string[] groupNames)
        {
            groups = groupNames.Select(n => new AudioMixerGroup { name = n }).ToList();
        }

        /// <summary>The groups whose name contains the given path.</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            return groups.Where(g => g.name.Contains(subPath)).ToArray();
        }

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }
    }

    /// <summary>A group of a mixer.</summary>
    public class AudioMixerGroup : Object
    {
    }
}
