// Stand-in for the Unity engine (plain .NET, nothing is drawn): the host side that tests and the example drive.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Host
    {
        public const float DeltaTime = 0.02f;

        public static readonly List<string> LoadedLevels = new List<string>();
        public static readonly List<string> OpenedUrls = new List<string>();
        public static readonly List<string> Errors = new List<string>();
        public static readonly List<string> GuiLabels = new List<string>();

        public static string LoadedLevelName
        {
            get { return Application.s_LoadedLevelName; }
            set { Application.s_LoadedLevelName = value ?? ""; }
        }

        public static string PersistentDataPath
        {
            get { return Application.persistentDataPath; }
            set
            {
                Directory.CreateDirectory(value);
                Application.s_PersistentDataPath = value;
                PlayerPrefs.Forget();
            }
        }

        public static void Reset()
        {
            StandInScene.Reset();
            Time.Reset();
            Input.Reset();
            GUILayout.BeginFrame();
            GUILayout.s_Clicks.Clear();
            LoadedLevels.Clear();
            OpenedUrls.Clear();
            Errors.Clear();
            Application.s_LoadedLevelName = "";
            PlayerPrefs.Forget();
            Seed(0);
        }

        public static void Seed(int seed) { Random.s_Random = new System.Random(seed); }

        /// <summary>
        /// Each frame adds exactly 0.02 s of real time and 0.02 × timeScale of game time, so at
        /// timeScale 0.5 deltaTime is 0.01. Unity instead measures how long the previous frame
        /// really took.
        /// </summary>
        public static void Frame()
        {
            Time.s_FrameCount++;
            Time.s_Real += DeltaTime;
            Time.s_DeltaTime = DeltaTime * Time.timeScale;
            Time.s_Time += Time.s_DeltaTime;
            Input.BeginFrame();
            GUILayout.BeginFrame();

            StandInScene.RunStarts();
            // This runs as many fixed steps as fit into the game time that has passed, with no
            // cap. Unity limits this per-frame catch-up through Time.maximumDeltaTime.
            while (Time.fixedDeltaTime > 0f && Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1e-4f)
            {
                Time.s_FixedTime += Time.fixedDeltaTime;
                float delta = Time.s_DeltaTime;
                Time.s_DeltaTime = Time.fixedDeltaTime;
                StandInScene.Broadcast("FixedUpdate");
                Time.s_DeltaTime = delta;
            }
            StandInScene.RunStarts();
            StandInScene.Broadcast("Update");
            StandInScheduler.RunInvokes();
            StandInScheduler.Run();
            StandInScene.Broadcast("LateUpdate");
            StandInScene.Broadcast("OnGUI");
            StandInScene.EndOfFrame();

            Input.EndFrame();
            GUILayout.s_Clicks.Clear();
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Frame();
        }

        // Whole frames until that many seconds of real time have passed (also when timeScale is 0).
        public static void Advance(float seconds)
        {
            Frames((int)Math.Ceiling(seconds / DeltaTime - 1e-3));
        }

        // Mouse and keys take effect during the next Frame().
        public static void MouseDown(Vector3 world)
        {
            Input.s_MousePosition = world;
            Input.s_NextDown = true;
        }

        public static void MouseUp(Vector3 world)
        {
            Input.s_MousePosition = world;
            Input.s_NextUp = true;
        }

        // Down during one frame, up during the next; runs both frames.
        public static void Click(Vector3 world)
        {
            MouseDown(world);
            Frame();
            MouseUp(world);
            Frame();
        }

        public static void PressKey(KeyCode key) { Input.s_NextKeys.Add(key); }

        public static void ClickGuiButton(string text) { GUILayout.s_NextClicks.Add(text); }

        public static void Quit()
        {
            StandInScene.SendToAll("OnApplicationQuit");
            PlayerPrefs.Save();
            StandInScene.Unload();
        }

        // Takes go (and its children) out of the scene: not found, no messages. Call it before adding components,
        // or their Awake will already have run in the scene.
        public static GameObject MakePrefab(GameObject go)
        {
            bool was = go.activeInHierarchy;
            go.transform.parent = null;
            go.m_IsPrefab = true;
            StandInScene.ActiveChanged(go, was);
            return go;
        }

        public static Sprite MakeSprite(string name, Vector2 size)
        {
            return new Sprite { name = name, bounds = new Bounds(Vector3.zero, size) };
        }
    }
}
