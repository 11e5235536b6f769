// Stand-in for the Unity engine, which is not on these machines: only the members that the game
// calls, and a player loop that runs its scene on simulated time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine {
    public class Object {
        public string name;
        internal bool destroyed;

        /// <summary>
        /// Copies the GameObject with its components and their field values into the scene.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation){
            GameObject copy = new GameObject(original.name + "(Clone)");
            copy.activeSelf = original.activeSelf;
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.transform.localScale = original.transform.localScale;
            foreach (Component component in original.components){
                Component clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                clone.started = false;
                copy.components.Add(clone);
            }
            return copy;
        }

        public static void Destroy(Object obj, float t = 0f){
            if (t > 0f){
                PlayerLoop.destroys.Add((obj, PlayerLoop.time + t));
                return;
            }
            obj.destroyed = true;
            if (obj is GameObject gameObject){
                PlayerLoop.objects.Remove(gameObject);
            }
            if (obj is Component component){
                component.gameObject.components.Remove(component);
            }
        }
    }

    public class GameObject : Object {
        internal List<Component> components = new List<Component>();
        public Transform transform { get; } = new Transform();
        public bool activeSelf { get; internal set; } = true;

        public GameObject(string name){
            this.name = name;
            PlayerLoop.objects.Add(this);
        }

        /// <summary>
        /// Finds an active GameObject by name, as Unity does.
        /// </summary>
        public static GameObject Find(string name){
            return PlayerLoop.objects.Find(o => o.activeSelf && o.name == name);
        }

        public T AddComponent<T>() where T : Component, new(){
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component {
            return components.Find(c => c is T) as T;
        }

        public void SetActive(bool value){
            activeSelf = value;
        }
    }

    public class Component : Object {
        internal bool started;
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() where T : Component {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component {
        public void StartCoroutine(IEnumerator routine){
            PlayerLoop.Resume(new PlayerLoop.Routine { owner = this, body = routine });
        }

        public void StartCoroutine(string methodName){
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            StartCoroutine((IEnumerator)method.Invoke(this, null));
        }
    }

    /// <summary>
    /// Runs the scene as Unity's player loop does: on each step new components of active objects get
    /// Awake, then Start; then time moves on a frame, and coroutines and delayed destroys come due.
    /// </summary>
    public static class PlayerLoop {
        public const float frame = 0.02f;
        public static float time;
        public static List<GameObject> objects = new List<GameObject>();
        internal static List<Routine> routines = new List<Routine>();
        internal static List<(Object target, float at)> destroys = new List<(Object, float)>();

        internal class Routine {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float resumeAt;
        }

        /// <summary>
        /// Empties the scene, and forgets the prefs read so far, as a new start of the game does.
        /// </summary>
        public static void Reset(){
            time = 0f;
            objects.Clear();
            routines.Clear();
            destroys.Clear();
            PlayerPrefs.prefs = null;
        }

        public static void Run(float seconds){
            for (int i = 0; i < Math.Round(seconds / frame); i++){
                Step();
            }
        }

        static void Step(){
            List<MonoBehaviour> fresh = new List<MonoBehaviour>();
            foreach (GameObject o in objects.ToArray()){
                foreach (Component c in o.components.ToArray()){
                    if (o.activeSelf && !c.started && c is MonoBehaviour behaviour){
                        c.started = true;
                        fresh.Add(behaviour);
                    }
                }
            }
            fresh.ForEach(b => Call(b, "Awake"));
            fresh.ForEach(b => Call(b, "Start"));
            time += frame;
            // Half a frame of slack keeps float sums from pushing a wait to the frame after.
            foreach (Routine routine in routines.ToArray()){
                if (routine.resumeAt <= time + frame / 2){
                    Resume(routine);
                }
            }
            foreach ((Object target, float at) destroy in destroys.ToArray()){
                if (destroy.at <= time + frame / 2){
                    destroys.Remove(destroy);
                    Object.Destroy(destroy.target);
                }
            }
        }

        static void Call(MonoBehaviour behaviour, string methodName){
            MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            if (!behaviour.destroyed && method != null){
                method.Invoke(behaviour, null);
            }
        }

        // A destroyed object's coroutines stop; `yield return null` resumes on the next frame.
        internal static void Resume(Routine routine){
            if (routine.owner.destroyed || routine.owner.gameObject.destroyed || !routine.body.MoveNext()){
                routines.Remove(routine);
                return;
            }
            WaitForSeconds wait = routine.body.Current as WaitForSeconds;
            routine.resumeAt = time + (wait == null ? 0f : wait.seconds);
            if (!routines.Contains(routine)){
                routines.Add(routine);
            }
        }
    }

    public class Transform {
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
    }

    public struct Vector2 {
        public float x, y;

        public Vector2(float x, float y){
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector3(Vector2 v){
            return new Vector3(v.x, v.y, 0f);
        }
    }

    public struct Vector3 {
        public float x, y, z;

        public Vector3(float x, float y, float z){
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    // Nothing in the game turns, so a rotation carries no value here.
    public struct Quaternion {
    }

    public struct Color {
        public static readonly Color red = new Color(1f, 0f, 0f, 1f);
        public static readonly Color white = new Color(1f, 1f, 1f, 1f);
        public float r, g, b, a;

        public Color(float r, float g, float b, float a){
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct Rect {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height){
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public class ScriptableObject : Object {
    }

    public class CreateAssetMenuAttribute : Attribute {
        public string fileName;
        public string menuName;
    }

    public class SerializeFieldAttribute : Attribute {
    }

    public class HideInInspectorAttribute : Attribute {
    }

    public class Sprite : Object {
    }

    public class SpriteRenderer : Component {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Camera : Component {
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
    }

    // The host sets the screen's size; a phone held upright by default.
    public static class Screen {
        public static int width = 1080;
        public static int height = 1920;
    }

    public static class Resources {
        /// <summary>
        /// Loads a sprite from the game's Resources folder, which the build copies beside the program;
        /// null when there is none, as in Unity.
        /// </summary>
        public static T Load<T>(string path) where T : Object {
            if (!File.Exists(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png"))){
                return null;
            }
            return new Sprite { name = Path.GetFileName(path) } as T;
        }
    }

    /// <summary>
    /// Kept in a file, so that a new start of the game restores them.
    /// </summary>
    public static class PlayerPrefs {
        public static string file = "playerprefs.json";
        internal static Dictionary<string, string> prefs;

        static Dictionary<string, string> Prefs {
            get {
                if (prefs == null){
                    prefs = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
                }
                return prefs;
            }
        }

        public static int GetInt(string key, int defaultValue){
            return Prefs.TryGetValue(key, out string value) ? int.Parse(value) : defaultValue;
        }

        public static void SetInt(string key, int value){
            Prefs[key] = value.ToString();
        }

        public static string GetString(string key, string defaultValue){
            return Prefs.TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void SetString(string key, string value){
            Prefs[key] = value;
        }

        public static void Save(){
            File.WriteAllText(file, JsonSerializer.Serialize(Prefs));
        }
    }

    public static class Random {
        static System.Random random = new System.Random();

        // The maximum is exclusive, and Range(0, 0) gives 0.
        public static int Range(int min, int max){
            return random.Next(min, max);
        }

        public static float Range(float min, float max){
            return min + (float)random.NextDouble() * (max - min);
        }
    }

    public static class Debug {
        public static void Log(object message){
            Console.WriteLine(message);
        }
    }

    public class WaitForSeconds {
        public float seconds;

        public WaitForSeconds(float seconds){
            this.seconds = seconds;
        }
    }

    public enum AndroidActivityIndicatorStyle {
        Large
    }

    // There is no device: the activity indicator shows nothing.
    public static class Handheld {
        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style){
        }

        public static void StartActivityIndicator(){
        }
    }

    public static class Application {
        // There is no browser: the URL is printed.
        public static void OpenURL(string url){
            Console.WriteLine("OpenURL " + url);
        }
    }

    public class WWW {
        public static string EscapeURL(string s){
            return WebUtility.UrlEncode(s);
        }
    }

    public class AudioClip : Object {
    }

    // There is no sound device: what plays is printed.
    public class AudioSource : Component {
        public AudioClip clip;
        public bool loop;

        public void Play(){
            Console.WriteLine("AudioSource plays " + clip.name + (loop ? " (loop)" : ""));
        }

        public void PlayOneShot(AudioClip clip){
            Console.WriteLine("AudioSource plays " + clip.name);
        }
    }
}

namespace UnityEngine.UI {
    public class Image : Component {
        public Sprite sprite;
        float fill = 1f;

        // Clamped to 0..1, as Unity does.
        public float fillAmount {
            get { return fill; }
            set { fill = Math.Clamp(value, 0f, 1f); }
        }
    }

    public class Text : Component {
        public string text = string.Empty;
    }

    public class InputField : Component {
        public string text = string.Empty;
    }
}

namespace UnityEngine.Assertions {
    // The game names the namespace only.
    public static class Assert {
    }
}
