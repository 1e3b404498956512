// The host program: it plays the engine's part for this game and nothing more. It builds the scene the engine
// would load (the main camera and the root object with GameBehaviour and ResourceList), runs frames at 50 a second
// through the engine stand-in's PlayerLoop and feeds them the input of a script, one command a line:
//   frames N | seconds S | move X Y | click X Y [right|middle] | drag X1 Y1 X2 Y2 [right|middle] | scroll X Y LINES
//   press TEXT | key NAME | keydown NAME | keyup NAME | type TEXT | screen | quit
// A run fails (exit code 1) on an unhandled exception or once the game's ErrorManager has recorded an error.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Planetbase;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Player
{
    public class Host
    {
        public const int FramesPerSecond = 50;

        readonly TextWriter mOut;
        readonly List<string> mErrors = new List<string>();
        bool mComponentsRigged;

        public bool Finished { get; private set; }
        public int ExitCode { get; private set; }
        public IReadOnlyList<string> Errors => mErrors;

        public Host(TextWriter output)
        {
            mOut = output;
        }

        /// <summary>Builds a fresh scene: the main camera and the game's root object.</summary>
        public void BuildScene()
        {
            PlayerLoop.ResetAll();
            HostInput.Reset();
            Screen.SetResolution(1280, 720, true);
            // The user's documents folder, where the game keeps its profile and saves.
            Directory.CreateDirectory(Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? ".", "Documents"));
            Application.logMessageReceived -= onLog;
            Application.logMessageReceived += onLog;

            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();

            // The scene's root as the engine would load it: its serialized art fields as blank placeholders.
            GameObject template = Resources.Load<GameObject>("Scene/Game");
            template.GetComponent<ResourceList>();
            GameObject root = Object.Instantiate(template);
            root.name = "Game";
            root.AddComponent<GameBehaviour>();
            rigPlaceholders(root.GetComponent<ResourceList>());
        }

        /// <summary>The art is blank placeholders: gives them the named anchors and the behaviours that the game
        /// looks up in the real prefabs.</summary>
        static void rigPlaceholders(ResourceList list)
        {
            for (int i = 1; i <= 4; i++)
            {
                PlanetDefinition definition = Resources.Load<GameObject>("Prefabs/Planets/PrefabPlanetDefinition" + i).GetComponent<PlanetDefinition>();
                foreach (string anchor in new[] { "SunPosPlanet", "MenuShip", "SunPosShip", "TitleLocation", "MenuLocation", "SettingsLocation" })
                {
                    definition.TitleScene.transform.FindChild(anchor);
                }
                // The menus' screen anchors (x, y in -1..1, y up), placed as in the art: every control stays on screen.
                definition.TitleScene.transform.FindChild("TitleLocation").position = new Vector3(0f, 0.8f, 0f);
                definition.TitleScene.transform.FindChild("MenuLocation").position = new Vector3(0.5f, 0.3f, 0f);
                definition.TitleScene.transform.FindChild("SettingsLocation").position = new Vector3(0.85f, 0.7f, 0f);
            }
            // Meteors fly straight along the line the game aims them on.
            foreach (GameObject meteor in list.PrefabMeteors)
            {
                meteor.GetComponent<MeteorBehaviour>();
                meteor.GetComponent<Rigidbody>().useGravity = false;
            }
            list.Thunder.GetComponent<ThunderBehaviour>();
            // The anti-meteor laser turns its head (tagged DomeMobile), whose barrel holds the beam's anchor point.
            Transform barrel = Resources.Load<GameObject>("Prefabs/Modules/PrefabAntiMeteorLaser2").transform.FindChild("Head/Barrel");
            barrel.parent.gameObject.tag = "DomeMobile";
            barrel.FindChild("Beam").gameObject.tag = "AnchorPoint";
            // The lightning rod's mast (tagged DomeStatic) glows as it releases a strike's power; its mesh sizes the repair reach.
            for (int i = 0; i < 2; i++)
            {
                GameObject mast = Resources.Load<GameObject>("Prefabs/Modules/PrefabLightningRod" + (i + 1)).transform.FindChild("Mast").gameObject;
                mast.tag = "DomeStatic";
                mast.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, Vector3.one * Module.ValidSizes[i]) };
            }
            // The remotely operated modules animate as their operator arrives, then as the operator leaves.
            foreach (string module in new[] { "Telescope", "RadioAntenna" })
            {
                for (int i = 1; i <= Module.ValidSizes.Length; i++)
                {
                    Animation animation = Resources.Load<GameObject>("Prefabs/Modules/Prefab" + module + i).AddComponent<Animation>();
                    animation.AddClip(new AnimationClip(), "Activate");
                    animation.AddClip(new AnimationClip(), "Deactivate");
                }
            }
            // The sound list holds a sound for each action of each module.
            Resources.Load<GameObject>("Prefabs/Misc/PrefabSoundList").GetComponent<SoundList>().Modules =
                (from ModuleName module in Enum.GetValues(typeof(ModuleName)) from ModuleAction action in Enum.GetValues(typeof(ModuleAction))
                 select new ModuleSoundDefinition { Module = module, ModuleAction = action }).ToArray();
            // Each ship model holds an engine (tagged ShipEngine) with a nozzle for its particles.
            foreach (System.Reflection.FieldInfo field in typeof(ShipPrefabs).GetFields())
            {
                object value = field.GetValue(list.Ships);
                foreach (GameObject ship in value as GameObject[] ?? new[] { (GameObject)value })
                {
                    Transform engine = ship.transform.FindChild("Engine");
                    engine.gameObject.tag = "ShipEngine";
                    engine.FindChild("Nozzle");
                    // Its hull: the collider that clicks and placement checks hit.
                    BoxCollider hull = ship.AddComponent<BoxCollider>();
                    hull.center = new Vector3(0f, 2f, 0f);
                    hull.size = new Vector3(6f, 4f, 6f);
                }
            }
            // Each resource model holds the collider that clicks and placement checks hit.
            foreach (Type type in typeof(ResourceType).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(ResourceType))))
            {
                BoxCollider box = Resources.Load<GameObject>("Prefabs/Resources/Prefab" + type.Name).AddComponent<BoxCollider>();
                box.center = new Vector3(0f, 0.5f, 0f);
                box.size = Vector3.one;
            }
            // Each character model holds its body (tagged CharacterBody), picked by clicks, and the anchor point
            // (tagged AnchorPoint) where it carries a resource.
            List<string> models = new List<string> { "Astronaut", "MaleTracksuit", "FemaleTracksuit" };
            foreach (Type type in typeof(Specialization).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Specialization))))
            {
                models.AddRange(new[] { "HumanMale" + type.Name, "HumanFemale" + type.Name, "Bot" + type.Name });
            }
            foreach (string model in models)
            {
                foreach (string tag in new[] { "CharacterBody", "AnchorPoint" })
                {
                    Resources.Load<GameObject>("Prefabs/Characters/Prefab" + model).transform.FindChild(tag).gameObject.tag = tag;
                }
            }
            // The airlock's walk points along its axis: inside (entry, forward), then out past the ground it blocks (exit).
            Transform airlock = Resources.Load<GameObject>("Prefabs/Modules/PrefabAirlock1").transform;
            airlock.FindChild("entry_point").localPosition = new Vector3(0f, 0f, 2f);
            airlock.FindChild("change_point").localPosition = new Vector3(0f, 0f, 0.5f);
            airlock.FindChild("decompression_point").localPosition = new Vector3(0f, 0f, -2f);
            airlock.FindChild("exit_point").localPosition = new Vector3(0f, 0f, -6f);
            // Each module model holds its floor (tagged DomeFloor): the collider that clicks and placement checks hit.
            foreach (Type type in typeof(ModuleType).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(ModuleType))))
            {
                for (int i = 0; i < Module.ValidSizes.Length; i++)
                {
                    GameObject floor = Resources.Load<GameObject>("Prefabs/Modules/Prefab" + type.Name.Replace("ModuleType", "") + (i + 1)).transform.FindChild("Floor").gameObject;
                    floor.tag = "DomeFloor";
                    floor.AddComponent<BoxCollider>().size = new Vector3(Module.ValidSizes[i], 2f * Module.FloorHeight, Module.ValidSizes[i]);
                }
            }
            // The components that throw sparks hold two particle points: where the sparks hit, then where they start.
            foreach (string component in new[] { "BotAutoRepair", "SparesWorkshop", "ArmsWorkshop" })
            {
                Transform model = Resources.Load<GameObject>("Prefabs/Components/Prefab" + component).transform;
                model.FindChild("SparksHit").gameObject.tag = "ParticlePoint";
                model.FindChild("SparksStart").gameObject.tag = "ParticlePoint";
            }
        }

        /// <summary>Each component model (the prefab its type loads: its own prefab name, else Prefab&lt;ClassName&gt;) holds
        /// a mesh whose bounds clicks hit and, unless the game makes one itself, the anchor point (tagged AnchorPoint)
        /// where its user stands: before its front, just outside its radius and the character's, facing it.</summary>
        static void rigComponents()
        {
            foreach (ComponentType type in TypeList<ComponentType, ComponentTypeList>.get())
            {
                string prefab = (string)typeof(ComponentType).GetField("mPrefabName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(type);
                GameObject model = Resources.Load<GameObject>("Prefabs/Components/" + (prefab ?? "Prefab" + type.GetType().Name));
                model.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(new Vector3(0f, 0.5f, 0f), Vector3.one) };
                if (!type.hasFlag(ComponentType.FlagAutoAnchor))
                {
                    Transform anchor = model.transform.FindChild("AnchorPoint");
                    anchor.gameObject.tag = "AnchorPoint";
                    anchor.localPosition = new Vector3(0f, 0f, type.getRadius() + 0.3f);
                    anchor.localRotation = Quaternion.Euler(0f, 180f, 0f);
                }
            }
        }

        void onLog(string message, string stackTrace, LogType type)
        {
            if (type == LogType.Exception || type == LogType.Error || type == LogType.Assert)
            {
                mErrors.Add(message);
                mOut.WriteLine("[" + type + "] " + message + (string.IsNullOrEmpty(stackTrace) ? "" : "\n" + stackTrace));
            }
        }

        /// <summary>Runs frames until done, the game quits or a fault is seen.</summary>
        public void RunFrames(int count)
        {
            for (int i = 0; i < count && !Finished; i++)
            {
                PlayerLoop.RunFrame();
                // The component types are made once the first frame has loaded the profile and the strings they read.
                if (!mComponentsRigged)
                {
                    mComponentsRigged = true;
                    rigComponents();
                }
                if (PlayerLoop.QuitRequested)
                {
                    PlayerLoop.Quit();
                    Finished = true;
                }
                if (mErrors.Count > 0 || ErrorManager.hasErrorOcurred())
                {
                    ExitCode = 1;
                    Finished = true;
                }
            }
        }

        /// <summary>Runs one script command; false once the run is over.</summary>
        public bool Execute(string line)
        {
            string text = line.TrimStart();
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                return !Finished;
            }
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string argument = space < 0 ? "" : line.Substring(space + 1).Trim();
            string[] words = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (command)
            {
                case "frames": RunFrames(int.Parse(argument)); break;
                case "seconds": RunFrames((int)Math.Round(float.Parse(argument, CultureInfo.InvariantCulture) * FramesPerSecond)); break;
                case "move": HostInput.SetMousePosition(number(words[0]), number(words[1])); RunFrames(1); break;
                case "click": click(number(words[0]), number(words[1]), button(words, 2)); break;
                case "drag": drag(number(words[0]), number(words[1]), number(words[2]), number(words[3]), button(words, 4)); break;
                case "scroll": HostInput.SetMousePosition(number(words[0]), number(words[1])); HostInput.Scroll(number(words[2])); RunFrames(1); break;
                case "press": press(argument); break;
                case "key": HostInput.KeyDown(key(argument)); RunFrames(1); HostInput.KeyUp(key(argument)); RunFrames(1); break;
                case "keydown": HostInput.KeyDown(key(argument)); RunFrames(1); break;
                case "keyup": HostInput.KeyUp(key(argument)); RunFrames(1); break;
                // The text as written, with its leading and trailing spaces.
                case "type": HostInput.TypeText(text.Length > command.Length ? text.Substring(command.Length + 1) : ""); RunFrames(1); break;
                case "screen": printScreen(); break;
                case "quit": PlayerLoop.Quit(); Finished = true; break;
                default: throw new ArgumentException("unknown command: " + line);
            }
            return !Finished;
        }

        /// <summary>Runs a whole script; returns the exit code.</summary>
        public int Run(IEnumerable<string> script)
        {
            foreach (string line in script)
            {
                if (!Execute(line))
                {
                    break;
                }
            }
            return ExitCode;
        }

        /// <summary>A click is a drag that doesn't move.</summary>
        void click(float x, float y, int button) => drag(x, y, x, y, button, 0);

        /// <summary>The mouse is at the first point for a frame before the button goes down, as a user's is; it moves to
        /// the second over this many frames, and the button goes up there.</summary>
        void drag(float x1, float y1, float x2, float y2, int button, int steps = 10)
        {
            HostInput.SetMousePosition(x1, y1);
            RunFrames(1);
            HostInput.MouseDown(button);
            RunFrames(1);
            for (int i = 1; i <= steps; i++)
            {
                HostInput.SetMousePosition(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps);
                RunFrames(1);
            }
            HostInput.MouseUp(button);
            RunFrames(1);
        }

        static int button(string[] words, int index) => words.Length <= index ? 0 : words[index] == "right" ? 1 : words[index] == "middle" ? 2 : 0;

        void press(string text)
        {
            GuiRecord control = GUI.lastFrameControls.LastOrDefault(c => c.Text.Contains(text) || (c.Tooltip != null && c.Tooltip.Contains(text)));
            if (control == null)
            {
                throw new ArgumentException("no control with text or tooltip \"" + text + "\" on screen");
            }
            Rect r = control.VisibleRect;
            click(r.x + r.width / 2, r.y + r.height / 2, 0);
        }

        void printScreen()
        {
            foreach (GuiRecord control in GUI.lastFrameControls)
            {
                mOut.WriteLine(control);
            }
        }

        static float number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        static KeyCode key(string name) => (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            Host host = new Host(Console.Out);
            host.BuildScene();
            List<string> script = new List<string>();
            for (string line = input.ReadLine(); line != null; line = input.ReadLine())
            {
                script.Add(line);
            }
            try
            {
                return host.Run(script);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                return 1;
            }
        }
    }
}
