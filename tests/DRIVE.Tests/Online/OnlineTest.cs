using System;
using System.IO;
using Cysharp.Threading.Tasks;
using DRIVE.PlayFab.Core;
using DRIVE.PlayFab.Services.Authentication;
using DRIVE.PlayFab.Services.Cache;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace DRIVE.Tests.Online
{
    /// <summary>
    /// Tests of the game's server and the stores: each test starts with an empty server; a start
    /// is the game's next run as a new process (its server services are made afresh) over the
    /// class's saves, launched by a Steam client with the user logged in.
    /// </summary>
    public abstract class OnlineTest : EngineTest
    {
        private readonly string dataPath;

        /// <summary>The class's folder is this process's own, so that runs of the tests from
        /// other checkouts at the same time do not write into it.</summary>
        protected OnlineTest()
        {
            dataPath = Path.Combine(Path.GetTempPath(), "drive-tests", $"{GetType().Name}-{Environment.ProcessId}");
            if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
            Environment.SetEnvironmentVariable(Application.PersistentDataPathVariable, dataPath);
        }

        public override void Dispose()
        {
            base.Dispose();
            if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
        }

        /// <summary>Boots the game, launched through Steam by this user.</summary>
        protected static void Start(string steamUser = "Driver")
        {
            GameStart.Run(steamUser: steamUser);
        }

        /// <summary>Runs until the boot's login has answered and the player's characters are
        /// known.</summary>
        protected static void LogIn()
        {
            Assert.True(EngineLoop.RunUntil(() => PFService.Get<AuthService>().IsLoggedIn
                                                  && PFService.Get<CacheService>().Stats.Get("d") != null, 300));
        }

        /// <summary>Runs the call on the loop until its task ends, and gives its result.</summary>
        protected static T Await<T>(Func<UniTask<T>> call)
        {
            var done = false;
            T result = default;
            EngineLoop.Run(() => Run().Forget());
            Assert.True(EngineLoop.RunUntil(() => done, 600), "The call did not end.");
            return result;

            async UniTaskVoid Run()
            {
                result = await call();
                done = true;
            }
        }
    }
}
