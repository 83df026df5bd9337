using System;
using System.IO;
using DRIVE.Start;
using DRIVE.UI.Windows;
using TMPro;
using UnityEngine.StandIn;
using Xunit;

namespace DRIVE.Tests.Garage
{
    /// <summary>
    /// Starts the game as the player does and goes to the garage. "Two cars" is the repo's content
    /// with a second car laid over it (Garage/Content/: Rally02, its class D unlocked for sale, A
    /// and S locked, and its parts), built once in a temporary folder.
    /// </summary>
    internal static class GarageStart
    {
        private static string twoCars;

        public static string TwoCars => twoCars ??= LayOver(Path.Combine(GameStart.TestContent(".."), "Garage", "Content"));

        /// <summary>Boots over the content (the repo's when null), with Steam running as when it
        /// launched the game: buying counts a store stat.</summary>
        public static void Run(string content = null)
        {
            GameStart.Run(content, "player");
        }

        /// <summary>From the start to the main menu, then the garage button.</summary>
        public static void ToGarage()
        {
            Assert.True(EngineLoop.RunUntil(() => HomeWindow.Get.Visible || WelcomePopup.Get.Visible));
            if (WelcomePopup.Get.Visible) GameStart.Press("WelcomePopup/backButton");
            Assert.True(EngineLoop.RunUntil(() => HomeWindow.Get.Visible));
            EngineLoop.RunFrames(5);
            GameStart.Press("HomeWindow/garageButton");
            Assert.True(GarageWindow.Get.Visible);
        }

        /// <summary>The text shown by the object at the path.</summary>
        public static string Text(string path) => Boot.Find(path).GetComponent<TMP_Text>().text;

        private static string LayOver(string extra)
        {
            var folder = Path.Combine(Path.GetTempPath(), "drive-tests", $"garage-content-{Environment.ProcessId}");
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
            Copy(GameStart.RepoContent, folder);
            Copy(extra, folder);
            AppDomain.CurrentDomain.ProcessExit += (_, _) => Directory.Delete(folder, true);
            return folder;
        }

        private static void Copy(string from, string to)
        {
            foreach (var file in Directory.EnumerateFiles(from, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
        }
    }
}
