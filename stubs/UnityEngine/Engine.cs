// Stands in for the Unity engine API: time, chance, logging, saved preferences, input, the screen and the
// components the game reads and sets. Nothing is drawn; what would be drawn is kept so it can be read.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get { return 0.02f; } }
        public static float fixedDeltaTime { get { return 0.02f; } }
        public static float time { get { return (float)(Host.frameCount * 0.02); } }
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static float Range(float min, float max) { return min + (float)(random.Next() / (double)(int.MaxValue - 1)) * (max - min); }
        public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
    }

    public static class Debug
    {
        public static void Log(object message) { System.Console.WriteLine(message); }
    }

    // Kept in a plain text file, one key a line; the environment variable UNITY_PLAYERPREFS names another file.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> prefs;
        static string loadedFrom;

        static Dictionary<string, string> Prefs
        {
            get
            {
                string path = System.Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") ?? "PlayerPrefs.txt";
                if (prefs == null || loadedFrom != path)
                {
                    loadedFrom = path;
                    prefs = new Dictionary<string, string>();
                    if (File.Exists(path))
                        foreach (string line in File.ReadAllLines(path))
                            prefs[line.Split('\t')[0]] = line.Substring(line.IndexOf('\t') + 1);
                }
                return prefs;
            }
        }

        static void Set(string key, string value)
        {
            Prefs[key] = value;
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pref in prefs)
                lines.Add(pref.Key + "\t" + pref.Value);
            File.WriteAllLines(loadedFrom, lines);
        }

        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { int value; return HasKey(key) && int.TryParse(prefs[key], out value) ? value : defaultValue; }
        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static string GetString(string key) { return HasKey(key) ? prefs[key] : ""; }
        public static void SetString(string key, string value) { Set(key, value); }
    }

    public static class Application
    {
        public static void Quit() { Host.quit = true; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    // Holds what the host sets: the mouse and the fingers on the screen.
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool mouseHeld;
        public static Touch[] touches = new Touch[0];
        static bool mouseWasHeld;

        public static int touchCount { get { return touches.Length; } }
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseHeld && !mouseWasHeld; }

        internal static void EndFrame()
        {
            mouseWasHeld = mouseHeld;
            List<Touch> held = new List<Touch>();
            foreach (Touch touch in touches)
                if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
                    held.Add(new Touch { position = touch.position, phase = TouchPhase.Stationary });
            touches = held.ToArray();
        }
    }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public class Sprite : Object { }

    public class Material
    {
        public Color color = Color.white;
        public Vector2 mainTextureScale = Vector2.one;

        internal Material Copy() { return (Material)MemberwiseClone(); }
    }

    public class Renderer : Component
    {
        public Material material = new Material();

        internal override void Cloned() { material = material.Copy(); }
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;
    }

    public class ParticleSystem : Component
    {
        public float startLifetime = 5f;
    }

    public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }

    public class Animator : Behaviour
    {
        Dictionary<string, float> floats = new Dictionary<string, float>();
        public float lookAtWeight;
        public Vector3 lookAtPosition;
        public AvatarIKGoal goal;
        public float ikPositionWeight;
        public float ikRotationWeight;
        public Vector3 ikPosition;
        public Quaternion ikRotation;

        internal override void Cloned() { floats = new Dictionary<string, float>(floats); }

        public float GetFloat(string name) { return floats.ContainsKey(name) ? floats[name] : 0f; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public void SetLookAtWeight(float weight) { lookAtWeight = weight; }
        public void SetLookAtPosition(Vector3 lookAtPosition) { this.lookAtPosition = lookAtPosition; }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { this.goal = goal; ikPositionWeight = value; }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { this.goal = goal; ikRotationWeight = value; }
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { this.goal = goal; ikPosition = goalPosition; }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { this.goal = goal; ikRotation = goalRotation; }
    }

    // An orthographic camera: a screen point becomes a ray along the camera's forward.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                GameObject camera = GameObject.FindWithTag("MainCamera");
                return camera == null ? null : camera.GetComponent<Camera>();
            }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float right = (position.x / Screen.width - 0.5f) * 2f * orthographicSize * Screen.width / Screen.height;
            float up = (position.y / Screen.height - 0.5f) * 2f * orthographicSize;
            Quaternion rotation = transform.rotation;
            return new Ray(transform.position + rotation * Vector3.right * right + rotation * Vector3.up * up, rotation * Vector3.forward);
        }
    }
}
