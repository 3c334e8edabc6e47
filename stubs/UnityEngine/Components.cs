// Stand-in for the Unity engine (UnityEngine): the built-in components the game touches (audio, animator, camera,
// canvas, particles, renderers, physics, TextMesh), which only record their values; Application, Input, Random,
// the inspector attributes and enums; UnityEngine.SceneManagement (no scenes in this build).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }
        public float time { get; set; }
        public float volume { get; set; } = 1f;

        /// <summary>
        /// Only flags isPlaying; unlike Unity, it stays true after the clip would end, and time
        /// never advances.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; time = 0f; }
        public void Pause() { isPlaying = false; }
        public void UnPause() { isPlaying = true; }
        public void PlayOneShot(AudioClip clip) { }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; set; }
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// Values are only stored: no state machine reads them, and a trigger stays set rather than
        /// being consumed as in Unity.
        /// </summary>
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public float speed { get; set; } = 1f;
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public void SetTrigger(string name) { parameters[name] = true; }
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) => new AnimatorClipInfo[0];
    }

    /// <summary>
    /// Camera.main here ignores the MainCamera tag that Unity requires.
    /// </summary>
    public class Camera : Behaviour
    {
        // The first enabled camera on an active object.
        public static Camera main => EngineLoop.components.OfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.activeInHierarchy);
        /// <summary>
        /// Unity projects the point through the camera; this returns it unchanged.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases() { }
    }

    public class CanvasGroup : Behaviour
    {
        public bool blocksRaycasts { get; set; } = true;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
    }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
        }

        /// <summary>
        /// No particles ever exist here: IsAlive is false and GetParticles gives 0.
        /// </summary>
        public bool IsAlive(bool withChildren) => false;
        public int GetParticles(Particle[] particles) => 0;
        public void SetParticles(Particle[] particles, int size) { }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial { get; set; }
        public bool enabled { get; set; } = true;
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
        public Sprite sprite { get; set; }
    }

    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        /// <summary>
        /// Force is ignored; Impulse adds to velocity as if the mass were 1, and no physics step
        /// moves the body.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode) { if (mode == ForceMode2D.Impulse) velocity = velocity + force; }
    }

    public enum TextAnchor { MiddleCenter = 4 }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text { get; set; }
        public Font font { get; set; }
        public int fontSize { get; set; }
        public TextAnchor anchor { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum KeyCode { None = 0, Return = 13, KeypadEnter = 271, RightShift = 303, LeftShift = 304 }

    public static class Application
    {
        static string dataPath;

        // Settable by the host or tests; the getter creates the folder.
        public static string persistentDataPath
        {
            get
            {
                // Unlike Unity, the path can be set, and by default it lies under the system temp
                // folder.
                var path = dataPath ?? Path.Combine(Path.GetTempPath(), "unity-standin", productName);
                Directory.CreateDirectory(path);
                return path;
            }
            set { dataPath = value; }
        }
        public static string productName { get; set; } = "Game";
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

        public static bool CanStreamedLevelBeLoaded(string levelName) => false;
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
        public static void Quit()
        {
            // Only sets the flag and logs; nothing shuts down here.
            EngineLoop.quitRequested = true;
            Debug.Log("Application.Quit");
        }
    }

    // No input device in this build.
    public static class Input
    {
        public static bool GetKey(KeyCode key) => false;
        public static bool GetKeyDown(KeyCode key) => false;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        static float Unit() => (float)(random.Next(int.MaxValue) / (double)(int.MaxValue - 1));

        public static float value => Unit();
        public static int Range(int min, int max) => min >= max ? min : random.Next(min, max);
        public static float Range(float min, float max) => min + Unit() * (max - min);
        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = random.NextDouble() * 2.0 * Math.PI, radius = Math.Sqrt(random.NextDouble());
                return new Vector2((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)));
            }
        }
    }

    public abstract class PropertyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : PropertyAttribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min;
        public readonly float max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : PropertyAttribute
    {
        public TextAreaAttribute() { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>
        /// No scenes here: LoadScene only logs, and UnloadSceneAsync unloads nothing.
        /// </summary>
        public static int sceneCountInBuildSettings => 0;
        public static Scene GetActiveScene() => new Scene { name = "Main" };
        public static void LoadScene(string sceneName) => Debug.Log("SceneManager.LoadScene: " + sceneName);
        public static AsyncOperation UnloadSceneAsync(Scene scene) => AsyncOperation.Completed();
    }

    public static class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int buildIndex) => "";
    }
}
