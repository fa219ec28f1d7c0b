// A plain stand-in for the Unity engine: renderers, animation, sound, time, keys and scenes, with no real drawing or audio.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public bool flipX;
    }

    // Keeps the state that plays, for the host to read.
    public class Animator : Behaviour
    {
        public float speed = 1f;
        public string state;

        public void Play(string stateName) => state = stateName;
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => System.Console.WriteLine("sound " + clip.name);
    }

    public class Camera : Behaviour
    {
        public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>();
    }

    public struct Keyframe
    {
        public float time, value;

        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    // Linear between its keys, held at the ends.
    public class AnimationCurve
    {
        readonly Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) => this.keys = keys;

        public float Evaluate(float time)
        {
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                    return keys[i - 1].value + (keys[i].value - keys[i - 1].value) * (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time);
            return keys[keys.Length - 1].value;
        }
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public enum KeyCode { W, A, S, D, UpArrow, DownArrow, LeftArrow, RightArrow, Space, R, Z, Escape }

    // A key is down on the first frame it is held.
    public static class Input
    {
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        // Every key counts as up again, so that the next frame's keys are down anew.
        public static void ResetInputAxes() => held.Clear();
    }

    public static class Application
    {
        // Set by Quit, for the host to read.
        public static bool quit;

        public static void Quit() => quit = true;
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // At the end of the frame the scene goes and the one the host registered under this name is built.
        public static void LoadScene(string sceneName) => Engine.requested = sceneName;
    }
}
