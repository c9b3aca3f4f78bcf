using System;
using System.IO;
using System.Linq;
using Host;
using IXBERO.Storage;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // A player's session on the host's scenes, with its own save folder.
    public class Play : IDisposable
    {
        public readonly Player Player = new Player();
        public readonly string SaveDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        readonly bool events;

        /// <summary>A new player; the special events setting starts off unless asked, so the date the tests run on doesn't matter.</summary>
        public Play(string scene = "LoadingScreen", bool events = false)
        {
            this.events = events;
            Start(scene);
        }

        void Start(string scene)
        {
            EngineRuntime.Reset();
            EngineRuntime.DataPath = SaveDir;
            Storage.Reset();
            var settings = Storage.Get(StorageLifecycle.Player).Root;
            if (!settings.ContainsKey("TimedEventsEnabled")) settings["TimedEventsEnabled"] = events;
            Scenes.Register();
            Player.Start(scene);
            Player.Wait(1);
        }

        /// <summary>Quits and starts again on the same save folder.</summary>
        public void Restart()
        {
            EngineRuntime.Quit();
            Start("LoadingScreen");
        }

        public T Get<T>() where T : Component => Player.Find<T>() ?? EngineRuntime.AllObjects.Select(o => o.GetComponent<T>()).First(c => c != null);

        public string Show() => Player.Show();

        public void Tap(string type, string method, params string[] args) => Player.Tap(type, method, args);

        public decimal Balance(string currency) => Get<CIGGameState>().Balance.GetValue(currency);

        public void EndTutorial()
        {
            Tap("HUDView", "OnQuitTutorialClicked");
            Tap("GenericPopupView", "OnGreenButtonClicked");
            Player.Wait(2);
        }

        public void CloseRewards()
        {
            while (Player.Find<ReceiveRewardPopupView>() != null) Tap("ReceiveRewardPopupView", "OnCloseClicked");
        }

        /// <summary>Starts placing the building and confirms the spot.</summary>
        public CIGBuilding Place(string prefabName)
        {
            Get<CityIsland>().StartBuilding(BuildingManager.Instance.GetBuilding(prefabName));
            Tap("HUDConfirmView", "OnOKButtonClicked");
            return Get<CityIsland>().grid.Tiles.OfType<CIGBuilding>().Last(b => b.CachedName == prefabName);
        }

        /// <summary>Points the game, until disposed, at a copy of the bundled server folder whose pull answer has these lines added.</summary>
        public static IDisposable Server(params string[] apiLines)
        {
            var dir = Directory.CreateTempSubdirectory("server-").FullName;
            foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Server")))
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            File.AppendAllLines(Path.Combine(dir, "api.properties"), apiLines);
            CIGWebService.ServerBaseUrl = new Uri(dir + "/").AbsoluteUri;
            return new Undo(() => { CIGWebService.ServerBaseUrl = null; Directory.Delete(dir, true); });
        }

        sealed class Undo(Action undo) : IDisposable
        {
            public void Dispose() => undo();
        }

        /// <summary>What the program prints while run runs (tracked events, opened URLs, ads).</summary>
        public static string Printed(Action run)
        {
            var (old, text) = (Console.Out, new StringWriter());
            Console.SetOut(text);
            try { run(); } finally { Console.SetOut(old); }
            return text.ToString();
        }

        public void Dispose()
        {
            EngineRuntime.Reset();
            Storage.Reset();
            if (Directory.Exists(SaveDir)) Directory.Delete(SaveDir, true);
        }
    }
}
