using System.Collections.Generic;
using System.Linq;
using Io.Helpers;
using UnityEngine;

namespace Game.Tests.Social
{
    /// <summary>What the sound manager plays.</summary>
    public static class Sounds
    {
        /// <summary>The names of the clips playing now.</summary>
        public static string[] Playing()
        {
            return UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name).ToArray();
        }
    }

    /// <summary>An IVisualStatusAgent that keeps what it was told.</summary>
    public class StatusAgent : IVisualStatusAgent
    {
        public readonly List<bool> Reports = new List<bool>();

        public void OnVisualStatusChange(bool isVisible)
        {
            Reports.Add(isVisible);
        }
    }
}
