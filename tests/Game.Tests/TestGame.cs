using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Starts the game as the host does (scene, installer, frames) with a save folder of its own, and gives the
    /// player's commands; frames run without waiting for the wall clock.
    /// </summary>
    public sealed class TestGame : IDisposable
    {
        public readonly Host.Game Game;
        public readonly Player Player = new Player { Output = _ => { } };
        public readonly string SaveDir;

        public TestGame(OligarchType type = OligarchType.Tramp, bool tutorial = true, string saveDir = null)
        {
            SaveDir = saveDir ?? Directory.CreateTempSubdirectory("game-test").FullName;
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", SaveDir);
            Debug.output = null;
            Debug.lines.Clear();
            // The game's chances (golden bill, drops, sounds) draw the same numbers on every run.
            UnityEngine.Random.InitState(1);
            AdsManager.forceBlockAds = false;
            AdsManager.TimeWait = 0;
            Game = Scene.Load(type, tutorial);
            Player.Frames(1);
        }

        /// <summary>A game whose save has the tutorial played (and whatever else <paramref name="setup"/> sets).</summary>
        public static TestGame AfterTutorial(Action<GlobalStat> setup = null, OligarchType type = OligarchType.Tramp)
        {
            var dir = Directory.CreateTempSubdirectory("game-test").FullName;
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
            var stat = GlobalStat.LoadStats();
            stat.tutor_played = 1;
            setup?.Invoke(stat);
            PersistentData.Save(stat, "data");
            return new TestGame(type, true, dir);
        }

        public GlobalStat Stat => Game.GlobalStat;

        public GameController Controller => Game.GameController;

        public bool Logged(string text) => Debug.lines.Any(l => l.Contains(text));

        public void Dispose()
        {
            Assert.Empty(Engine.exceptions);
            Engine.Reset();
        }
    }
}
