using System;
using System.IO;
using DRIVE.Metagame.Core;
using PlayFab.StandIn;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DRIVE.Tests
{
    /// <summary>
    /// Base of the tests that run on the engine's frame loop: each test class gets its own
    /// persistentDataPath, and each test starts with one empty scene, an empty Insta, an empty
    /// game server and the repo's content.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        private readonly string dataPath;

        protected EngineTest()
        {
            // Per process, so that test runs of several checkouts at once keep apart.
            dataPath = Path.Combine(Path.GetTempPath(), "drive-tests", Environment.ProcessId.ToString(), GetType().Name);
            if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
            Environment.SetEnvironmentVariable(Application.PersistentDataPathVariable, dataPath);
            // The repo's content/ unless the test points elsewhere.
            Environment.SetEnvironmentVariable(ContentDatabase.ContentPathVariable, null);
            EngineLoop.Reset();
            Insta.Reset();
            PlayFabBackend.Reset();
        }

        public virtual void Dispose()
        {
            EngineLoop.Reset();
            Insta.Reset();
            try
            {
                if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
            }
            catch (IOException)
            {
                // A file the game is still writing; the folder is emptied at the next start.
            }
        }
    }
}
