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

        /// <summary>The last control whose tooltip is this key's string, maybe followed by its shortcut key: a HUD button or
        /// counter (Find also takes any text holding the string, such as a tutorial task or a loading hint).</summary>
        public GuiRecord Hud(string key) =>
            Controls.LastOrDefault(c => c.Tooltip == StringList.get(key) || c.Tooltip.StartsWith(StringList.get(key) + " ("));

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

        /// <summary>From the title: new game (past the tutorial suggestion a fresh profile gets) -> the planet, clicked
        /// under its name -> start, then runs until the colony ship has landed its crew.</summary>
        public GameRun NewGame(int planet = 0)
        {
            Run("press " + StringList.get("new_game"), "frames 2");
            if (Find(StringList.get("play_tutorial_suggestion")) != null)
            {
                Run("press " + StringList.get("no"), "frames 2");
            }
            Rect label = Find(PlanetList.get()[planet].getName()).Rect;
            float x = label.x + label.width / 2, y = Screen.height / 2;
            Run(FormattableString.Invariant($"click {x} {y}"), "seconds 1", "press " + StringList.get("start_game"));
            for (int i = 0; i < 90 && Hud("colonists") == null; i++)
            {
                Run("seconds 1");
            }
            return Run("seconds 1");
        }

        /// <summary>Clicks the middle of the control.</summary>
        public GameRun Click(GuiRecord control)
        {
            float x = control.Rect.x + control.Rect.width / 2, y = control.Rect.y + control.Rect.height / 2;
            return Run(FormattableString.Invariant($"click {x} {y}"), "frames 2");
        }

        /// <summary>Moves the camera with the move keys until the world point is well on screen and the camera has come
        /// to rest, then points at it (for this many frames) and clicks it.</summary>
        public GameRun ClickAt(Vector3 p, int hoverFrames = 1)
        {
            Vector3 s = Camera.main.WorldToScreenPoint(p);
            for (int i = 0; i < 200 && (s.x < 250 || s.x > 1030 || s.y < 150 || s.y > 520 || s.z < 0); i++)
            {
                string key = s.z < 0 || s.y < 150 ? "S" : s.y > 520 ? "W" : s.x < 250 ? "A" : "D";
                Run("keydown " + key, "frames 3", "keyup " + key);
                s = Camera.main.WorldToScreenPoint(p);
            }
            CameraAtRest();
            s = Camera.main.WorldToScreenPoint(p);
            return Run(FormattableString.Invariant($"move {s.x} {Screen.height - s.y}"), "frames " + hoverFrames, FormattableString.Invariant($"click {s.x} {Screen.height - s.y}"), "frames 3");
        }

        /// <summary>Runs frames until the camera has stopped moving.</summary>
        public GameRun CameraAtRest()
        {
            for (Vector3 last = Vector3.zero; (Camera.main.transform.position - last).sqrMagnitude > 1e-4f;)
            {
                last = Camera.main.transform.position;
                Run("frames 1");
            }
            return this;
        }

        /// <summary>A built module of this type on the first free spot around a point that can be linked to linkTo,
        /// linked to it (building is tested through the player's tools elsewhere; other jobs need a built base).</summary>
        public static Module Build<T>(Vector3 near, int size, Module linkTo = null) where T : ModuleType
        {
            Module module = Module.create(near, size, TypeList<ModuleType, ModuleTypeList>.find<T>());
            float floor = TerrainGenerator.getInstance().getFloorHeight();
            // A spot the link tool would accept first; else, in a crowded base, any free spot (the link is built anyway).
            for (int pass = 0; pass < 2; pass++)
            {
                for (int r = 10; r < 300; r += 2)
                {
                    for (int a = 0; a < 360; a += 15)
                    {
                        Vector3 p = near + Quaternion.Euler(0, a, 0) * Vector3.forward * r;
                        p.y = floor;
                        if (module.canPlaceModule(p, Vector3.up, Module.ValidSizes[size]) && (linkTo == null || pass == 1 || Connection.canLink(linkTo, module, linkTo.getPosition(), p)))
                        {
                            module.setPosition(p);
                            module.onUserPlaced();
                            module.onBuilt();
                            if (linkTo != null)
                            {
                                Connection connection = Connection.create(linkTo, module);
                                connection.onUserPlaced();
                                connection.onBuilt();
                            }
                            return module;
                        }
                    }
                }
            }
            throw new InvalidOperationException("no place for " + typeof(T).Name);
        }

        /// <summary>A built component of this type in the module, at the position.</summary>
        public static ConstructionComponent BuildComponent<T>(Module module, Vector3 position) where T : ComponentType
        {
            ConstructionComponent component = ConstructionComponent.create(module, TypeList<ComponentType, ComponentTypeList>.find<T>());
            component.setPosition(position);
            module.addComponent(component);
            component.onUserPlaced();
            component.onBuilt();
            return component;
        }
    }
}
