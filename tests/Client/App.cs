// Tests of the UniNote client: the program started as the player starts it (settings, engine stand-in, scene 0),
// against the server replacement started in-process; a second member is a raw websocket client (Ws).
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UniNote.Tests
{
    /// <summary>
    /// Owns one program run and its own server; each test makes one and disposes it, since the
    /// engine state it resets is shared between runs.
    /// </summary>
    sealed class App : IDisposable
    {
        public readonly ServerRun server = new();
        public readonly Player player;
        public readonly GameManager gameManager;
        /// <summary>
        /// Captured before the program starts, so Dispose can put back the synchronization context
        /// the test thread had.
        /// </summary>
        readonly SynchronizationContext context = SynchronizationContext.Current;

        /// <summary>Starts the program signed in as that member; it waits for the member id and the dashboard.</summary>
        public App(string token = "token-1", string plateforme = "Desktop")
        {
            Engine.Reset();
            string ws = server.Url.Replace("http://", "ws://") + "/ws";
            // Each run gets its own data folder under the temp path, named by a fresh GUID, so
            // files stored by one test never reach the next.
            var settings = new Settings
            {
                websocketUrl = ws, apiUrl = server.Url, photosUrl = server.Url, versionUrl = server.Url + "/update/version.txt",
                installerUrl = server.Url + "/update/OrbProject_Setup.exe", accessToken = token, entityID = "1", userName = "Alice",
                plateforme = plateforme, cryptKey = "YOUR_32_BYTE_ENCRYPTION_KEY_HERE", dataFolder = Path.Combine(Path.GetTempPath(), "uninote-tests", Guid.NewGuid().ToString("N")),
            };
            player = Player.Start(settings);
            gameManager = UnityEngine.Object.FindFirstObjectByType<GameManager>();
            // The constructor fails the test if no scene whose name starts with "Dashboard" is
            // active within the 10 seconds Until allows.
            Assert.True(Until(() => SceneManager.GetActiveScene().name.StartsWith("Dashboard")), "not signed in");
        }

        public string Do(string command) => player.Execute(command);

        public static bool Until(Func<bool> condition, float seconds = 10) => Engine.RunUntil(condition, seconds);

        /// <summary>Runs frames until the member receives that action; its properties.</summary>
        public static string Receive(Ws member, string action)
        {
            string found = null;
            // The assignment inside the condition keeps the last Take result, so the value found
            // on the frame that ends the wait is the one returned.
            Assert.True(Until(() => (found = member.Take(action)) != null), "no \"" + action + "\"");
            return found;
        }

        public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindFirstObjectByType<T>();

        public void Dispose()
        {
            Engine.Reset();
            SynchronizationContext.SetSynchronizationContext(context);
            server.Dispose();
        }
    }
}
