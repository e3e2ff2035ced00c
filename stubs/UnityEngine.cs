// Stands in for the parts of Unity that the scripts call, and its frame loop; this is not Unity.
// Nothing is drawn or heard: each component keeps what it is given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Numerics = System.Numerics;

namespace UnityEngine;

public class SerializeField : Attribute
{
}

public class HeaderAttribute : Attribute
{
    public HeaderAttribute(string header)
    {
    }
}

public class Object
{
    public string name;

    // if (GetComponent<T>()) tests for a missing component
    public static implicit operator bool(Object obj) => obj is not null;

    // Copies a prefab, its components and their fields, into the scene
    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        var clone = new GameObject(original.name + "(Clone)") { tag = original.tag };
        // Copies are shallow: a field that points at one of the original's components still points
        // there, where Unity points it at the clone's.
        foreach (var component in original.components)
        {
            var copy = (Component)component.MemberwiseClone();
            copy.gameObject = clone;
            clone.components.Add(copy);
        }
        clone.transform.position = position;
        clone.transform.rotation = rotation;
        Scene.objects.Add(clone);
        return clone;
    }

    // Takes the object out of the scene at the end of the frame
    public static void Destroy(GameObject obj) => obj.destroyed = true;
}

public class GameObject : Object
{
    public string tag = "Untagged";
    public readonly Transform transform = new();
    internal readonly List<Component> components = new();
    internal bool destroyed;

    public GameObject(string name) => this.name = name;

    public bool activeSelf { get; private set; } = true;

    public void SetActive(bool value) => activeSelf = value;

    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        components.Add(component);
        return component;
    }

    public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

    // Both look among the scene's active objects
    public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
    /// <summary>
    /// A tag that is not defined gives none here, unlike Unity, which throws.
    /// </summary>
    public static GameObject[] FindGameObjectsWithTag(string tag) => Scene.objects.Where(o => o.activeSelf && o.tag == tag).ToArray();
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public string tag => gameObject.tag;

    public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
}

public class MonoBehaviour : Component
{
    internal bool started;
}

public class Transform
{
    public Vector3 position;
    public Quaternion rotation = Quaternion.identity;

    // No object has a parent here
    public Vector3 localPosition
    {
        get => position;
        set => position = value;
    }

    // Moves along the object's own rotation
    public void Translate(Vector3 translation)
    {
        var moved = Numerics.Vector3.Transform(new Numerics.Vector3(translation.x, translation.y, translation.z), rotation.value);
        position = new(position.x + moved.X, position.y + moved.Y, position.z + moved.Z);
    }
}

// An orthographic camera: world units to screen pixels and back
public class Camera : Component
{
    public float orthographicSize = 5;
    public Color backgroundColor;

    public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

    private float pixelsPerUnit => Screen.height / (2 * orthographicSize);

    public Vector3 WorldToScreenPoint(Vector3 position)
    {
        var center = transform.position;
        return new((position.x - center.x) * pixelsPerUnit + Screen.width / 2f, (position.y - center.y) * pixelsPerUnit + Screen.height / 2f, position.z - center.z);
    }

    public Vector3 ScreenToWorldPoint(Vector3 position)
    {
        var center = transform.position;
        return new((position.x - Screen.width / 2f) / pixelsPerUnit + center.x, (position.y - Screen.height / 2f) / pixelsPerUnit + center.y, position.z + center.z);
    }
}

public class SpriteRenderer : Component
{
    public Color color;
}

// A circle, for the frame loop's overlap test
public class Collider2D : Component
{
    public float radius;
}

public class ParticleSystem : Component
{
    private Color startColor;

    public MainModule main => new MainModule { system = this };

    // A handle on its system: setting it on a copy changes the system
    public struct MainModule
    {
        internal ParticleSystem system;

        public Color startColor
        {
            get => system.startColor;
            set => system.startColor = value;
        }
    }
}

public class AudioClip : Object
{
    public AudioClip(string name) => this.name = name;
}

// Records each clip played, for the program to print
public class AudioSource : Component
{
    public static readonly List<AudioClip> played = new();
    public float volume;

    public void PlayOneShot(AudioClip clip) => played.Add(clip);
}

// Keeps each bool and trigger set; there are no animation states
public class Animator : Component
{
    private readonly Dictionary<string, bool> parameters = new();

    public bool GetBool(string name) => parameters.GetValueOrDefault(name);
    public void SetBool(string name, bool value) => parameters[name] = value;
    /// <summary>
    /// A trigger stays on until reset here; Unity clears it when a transition uses it.
    /// </summary>
    public void SetTrigger(string name) => parameters[name] = true;
    public void ResetTrigger(string name) => parameters[name] = false;
}

// The loaded scene, and the frame loop that Unity runs over it
public static class Scene
{
    public static readonly List<GameObject> objects = new();
    private static HashSet<(Collider2D, Collider2D)> overlapping = new();

    // Empties the scene, the input and the sounds heard
    public static void Clear()
    {
        objects.Clear();
        AudioSource.played.Clear();
        Input.mouseButtonHeld = false;
        Input.touch = null;
    }

    public static void RunFrame()
    {
        var scripts = objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
        foreach (var script in scripts.Where(s => s.gameObject.activeSelf && !s.started))
        {
            script.started = true;
            Send(script, "Start");
        }
        foreach (var script in scripts.Where(s => s.gameObject.activeSelf && s.started))
            Send(script, "Update");

        // Triggers, once when two circles begin to overlap
        var colliders = objects.Where(o => o.activeSelf).Select(o => o.GetComponent<Collider2D>()).OfType<Collider2D>().ToList();
        // Any two circles fire here; Unity also needs a Rigidbody2D and a trigger collider among
        // the pair.
        HashSet<(Collider2D, Collider2D)> touching = new(
            from a in colliders
            from b in colliders.Skip(colliders.IndexOf(a) + 1)
            let x = a.transform.position.x - b.transform.position.x
            let y = a.transform.position.y - b.transform.position.y
            where x * x + y * y < (a.radius + b.radius) * (a.radius + b.radius)
            select (a, b));
        foreach (var (a, b) in touching.Except(overlapping))
        {
            Trigger(a.gameObject, b);
            Trigger(b.gameObject, a);
        }
        overlapping = touching;

        objects.RemoveAll(o => o.destroyed);
    }

    private static void Trigger(GameObject obj, Collider2D other)
    {
        foreach (var script in obj.components.OfType<MonoBehaviour>().ToList())
            Send(script, "OnTriggerEnter2D", other);
    }

    // Calls a script's message method when it has one
    private static void Send(MonoBehaviour script, string message, params object[] arguments)
    {
        script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(script, BindingFlags.DoNotWrapExceptions, null, arguments, null);
    }
}

public static class Time
{
    // A fixed step of 1/60 s
    public static float deltaTime => 1f / 60;
}

public static class Screen
{
    public static int width => 1920;
    public static int height => 1080;
}

// The mouse and one touch, set by the start
public static class Input
{
    public static Vector3 mousePosition;
    public static bool mouseButtonHeld;
    public static Touch? touch;

    public static int touchCount => touch.HasValue ? 1 : 0;

    public static Touch GetTouch(int index) => touch.Value;
    public static bool GetMouseButton(int button) => button == 0 && mouseButtonHeld;
}

public record struct Touch(Vector2 position);

// Keeps each int in a file beside the program
public static class PlayerPrefs
{
    private static string PathOf(string key) => Path.Combine(AppContext.BaseDirectory, "PlayerPrefs." + key);

    public static bool HasKey(string key) => File.Exists(PathOf(key));
    public static int GetInt(string key) => HasKey(key) ? int.Parse(File.ReadAllText(PathOf(key))) : 0;
    public static void SetInt(string key, int value) => File.WriteAllText(PathOf(key), value.ToString());

    public static void DeleteAll()
    {
        foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "PlayerPrefs.*"))
            File.Delete(file);
    }
}

public static class Application
{
    // Major and minor of the version that the game's build file sets
    public static string version => Assembly.Load("Assembly-CSharp").GetName().Version.ToString(2);

    public static event Action quitting;

    // The start ends on this event
    public static void Quit() => quitting?.Invoke();
}
