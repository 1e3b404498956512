// Drives the game in-process through the host program's own loop (stubs/Player Host), as the Player does,
// with $HOME set to a fresh scratch folder. Tests share the game's singletons and the engine's scene, so they run
// one at a time and each GameRun starts from a clean game.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Planetbase;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public sealed class GameRun
    {
        readonly StringWriter mOutput = new StringWriter();

        public Host Host { get; }
        public static readonly string Home = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        public GameRun(bool restart = false)
        {
            // The last run's game state tears itself down as on a state switch, then every manager is dropped.
            if (Singleton<GameManager>.mInstance != null)
            {
                GameManager.getInstance().setGameStateTitle();
                PlayerLoop.RunFrame();
            }
            foreach (Type type in typeof(GameManager).Assembly.GetTypes())
            {
                if (!type.IsAbstract && type.BaseType is { IsGenericType: true } b && b.GetGenericTypeDefinition() == typeof(Singleton<>))
                {
                    b.GetMethod("destroyInstance").Invoke(null, null);
                }
            }

            // As in a fresh process, the error screen's record of a fault in the last run is gone.
            foreach (string field in new[] { "mFatalErrorString", "mErrorMessage" })
            {
                typeof(ErrorManager).GetField(field, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            }

            // The game fixes its files folder (under $HOME/Documents) once a process, so each run empties it,
            // unless it is a restart of the program that must find the last run's profile and saves.
            Environment.SetEnvironmentVariable("HOME", Home);
            if (!restart && Directory.Exists(Path.Combine(Home, "Documents")))
            {
                Directory.Delete(Path.Combine(Home, "Documents"), true);
            }
            Directory.CreateDirectory(Path.Combine(Home, "Documents"));

            Host = new Host(mOutput);
            Host.BuildScene();
        }

        /// <summary>The controls the last frame drew.</summary>
        public IReadOnlyList<GuiRecord> Controls => GUI.lastFrameControls;

        /// <summary>The last control drawn with this text or tooltip, or null.</summary>
        public GuiRecord Find(string text) =>
            Controls.LastOrDefault(c => c.Text.Contains(text) || (c.Tooltip != null && c.Tooltip.Contains(text)));

        /// <summary>Runs script lines; fails the test with the host's errors once the game faults.</summary>
        public GameRun Run(params string[] lines)
        {
            foreach (string line in lines)
            {
                Host.Execute(line);
                if (Host.ExitCode != 0)
                {
                    Assert.Fail("game faulted at \"" + line + "\": " + string.Join("\n", Host.Errors) + "\n" + mOutput);
                }
            }
            return this;
        }

        /// <summary>Runs frames until the title menu is drawn (after the logo).</summary>
        public GameRun Title()
        {
            for (int i = 0; i < 20 * Host.FramesPerSecond; i++)
            {
                if (Run("frames 1").Find(StringList.get("quit")) != null)
                {
                    return this;
                }
            }
            Assert.Fail("no title menu after 20 s:\n" + string.Join("\n", Controls));
            return this;
        }
    }
}
