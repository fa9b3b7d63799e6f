using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// The started game: the host's scene, driven by the same command lines the start takes, with
    /// its save folder in a temporary directory.
    /// </summary>
    public sealed class Play : IDisposable
    {
        private readonly StringWriter output = new StringWriter();
        private readonly string saveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        private readonly Session session;

        public Play()
        {
            StandIn.PersistentDataPath = saveFolder;
            session = new Session(output);
            session.Start();
        }

        public string BootOutput => output.ToString();

        /// <summary>
        /// Runs the command lines and returns what they printed.
        /// </summary>
        public string Do(params string[] lines)
        {
            int start = output.GetStringBuilder().Length;
            foreach (string line in lines) session.Execute(line);
            return output.ToString().Substring(start);
        }

        public string Screen => string.Join("\n", StandIn.Screen);

        public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindFirstObjectByType<T>();

        public void Dispose()
        {
            StandIn.Reset();
            if (Directory.Exists(saveFolder)) Directory.Delete(saveFolder, true);
        }
    }
}
