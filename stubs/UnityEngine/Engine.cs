// Stands in for the Unity engine API: time, chance, logging, saved preferences, input, the screen and the
// components the game reads and sets. Nothing is drawn; what would be drawn is kept so it can be read.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime => 0.02f;
        public static float fixedDeltaTime => 0.02f;
        public static float time => (float)(Host.frameCount * 0.02);
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static float Range(float min, float max) => min + (float)(random.Next() / (double)(int.MaxValue - 1)) * (max - min);
        public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);
    }

    public static class Debug
    {
        public static void Log(object message) => System.Console.WriteLine(message);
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
                if (loadedFrom != path)
                    prefs = File.Exists(loadedFrom = path) ? File.ReadAllLines(path).Select(l => l.Split('\t', 2)).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
                return prefs;
            }
        }

        static void Set(string key, string value)
        {
            Prefs[key] = value;
            File.WriteAllLines(loadedFrom, prefs.Select(p => p.Key + "\t" + p.Value));
        }

        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => HasKey(key) && int.TryParse(prefs[key], out int value) ? value : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static string GetString(string key) => HasKey(key) ? prefs[key] : "";
        public static void SetString(string key, string value) => Set(key, value);
    }

    public static class Application
    {
        public static void Quit() => Host.quit = true;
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

        public static int touchCount => touches.Length;
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseHeld && !mouseWasHeld;

        internal static void EndFrame()
        {
            mouseWasHeld = mouseHeld;
            touches = touches.Where(t => t.phase < TouchPhase.Ended).Select(t => new Touch { position = t.position, phase = TouchPhase.Stationary }).ToArray();
        }
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
    }

    public class Sprite : Object { }

    public class Material
    {
        public Color color = Color.white;
        public Vector2 mainTextureScale = Vector2.one;

        internal Material Copy() => (Material)MemberwiseClone();
    }

    public class Renderer : Component
    {
        public Material material = new Material();

        internal override void Cloned() => material = material.Copy();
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

        internal override void Cloned() => floats = new Dictionary<string, float>(floats);

        public float GetFloat(string name) => floats.ContainsKey(name) ? floats[name] : 0f;
        public void SetFloat(string name, float value) => floats[name] = value;
        public void SetLookAtWeight(float weight) => lookAtWeight = weight;
        public void SetLookAtPosition(Vector3 lookAtPosition) => this.lookAtPosition = lookAtPosition;
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { this.goal = goal; ikPositionWeight = value; }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { this.goal = goal; ikRotationWeight = value; }
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { this.goal = goal; ikPosition = goalPosition; }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { this.goal = goal; ikRotation = goalRotation; }
    }

    // An orthographic camera: a screen point becomes a ray along the camera's forward.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>();

        public Ray ScreenPointToRay(Vector3 position)
        {
            float right = (position.x / Screen.width - 0.5f) * 2f * orthographicSize * Screen.width / Screen.height;
            float up = (position.y / Screen.height - 0.5f) * 2f * orthographicSize;
            Quaternion rotation = transform.rotation;
            return new Ray(transform.position + rotation * Vector3.right * right + rotation * Vector3.up * up, rotation * Vector3.forward);
        }
    }
}
