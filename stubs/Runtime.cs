// Stand-in for the Unity engine (not Unity itself): time, input, logging, settings, scenes,
// animators, audio and sprites, as the game's scripts call them.
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale
        {
            get { return Engine.timeScale; }
            set { Engine.timeScale = value; }
        }

        public static float deltaTime => Engine.deltaTime;
    }

    public enum KeyCode { None, A, B, D, F, G, T, X, Y, Z, Escape, Space, Return, LeftArrow, RightArrow, UpArrow, DownArrow }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.down.Contains(key);

        public static bool GetKey(KeyCode key) => Engine.held.Contains(key) || Engine.down.Contains(key);

        /// <summary>
        /// Only "Horizontal" gives a value here, read from the arrow and A/D keys, and any other
        /// name reads 0; Unity reads the axes set up in its input manager and throws for one that
        /// is not set up.
        /// </summary>
        public static float GetAxisRaw(string axisName)
        {
            if (axisName != "Horizontal") return 0f;
            float v = 0f;
            if (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A)) v -= 1f;
            if (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D)) v += 1f;
            return v;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Log.Add(message?.ToString() ?? "Null");

        public static void LogError(object message) => Engine.Log.Add("Error: " + message);

        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Application
    {
        public static void Quit() => Engine.QuitRequested = true;
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in this dictionary for the life of the process, unlike Unity, which
        /// saves them between runs.
        /// </summary>
        internal static readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public static void SetFloat(string key, float value) => values[key] = value;

        public static float GetFloat(string key, float defaultValue = 0f) => values.TryGetValue(key, out var v) ? v : defaultValue;
    }

    public class AsyncOperation
    {
        public float progress { get; private set; }
        public bool isDone { get; private set; }
        public bool allowSceneActivation = true;
        internal int scene;

        internal void Tick()
        {
            if (progress < 0.9f) progress = System.Math.Min(0.9f, progress + 0.3f);
            else if (allowSceneActivation)
            {
                progress = 1f;
                isDone = true;
                Engine.pendingAsync = null;
                Engine.RequestLoad(scene);
            }
        }
    }

    public class Animator : Behaviour
    {
        public readonly List<string> Triggers = new List<string>();
        public readonly Dictionary<string, bool> Bools = new Dictionary<string, bool>();
        public readonly Dictionary<string, float> Floats = new Dictionary<string, float>();
        public string State = "";
        public AnimatorUpdateMode updateMode;

        public void SetTrigger(string name) => Triggers.Add(name);

        public void SetBool(string name, bool value) => Bools[name] = value;

        public bool GetBool(string name) => Bools.TryGetValue(name, out var v) && v;

        public void SetFloat(string name, float value) => Floats[name] = value;

        public void Play(string stateName) => State = stateName;

        /// <summary>
        /// The layer index is ignored, so every layer reports the one State string; Unity keeps a
        /// state for each layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(State);
    }

    public enum AnimatorUpdateMode { Normal, UnscaledTime }

    public struct AnimatorStateInfo
    {
        readonly string state;

        internal AnimatorStateInfo(string state) { this.state = state; }

        public bool IsName(string name) => state == name;
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool isPlaying { get; private set; }

        /// <summary>Every clip played on this source, in order, for the host to read.</summary>
        public readonly List<AudioClip> Played = new List<AudioClip>();

        public void Play()
        {
            isPlaying = true;
            if (clip != null) Played.Add(clip);
        }

        public void Stop() => isPlaying = false;

        public void PlayOneShot(AudioClip c)
        {
            if (c != null) Played.Add(c);
        }
    }

    public class Sprite : Object { }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, unlike Unity, which returns null when no shader of
        /// that name is found.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader { get; }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader?.name;
        }
    }

    public class Renderer : Behaviour
    {
        public Material material;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public bool flipX;
        public Color color = Color.white;
    }

    public class Canvas : Behaviour { }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.activeScene };

        public static void LoadScene(int sceneBuildIndex) => Engine.RequestLoad(sceneBuildIndex);

        public static void LoadScene(string sceneName)
        {
            int index = Engine.SceneIndex(sceneName);
            if (index < 0) Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings");
            else Engine.RequestLoad(index);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var op = new AsyncOperation { scene = sceneBuildIndex };
            Engine.pendingAsync = op;
            return op;
        }
    }
}
