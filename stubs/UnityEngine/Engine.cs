// A stand-in for the Unity engine: objects, the loop that the host drives, time, input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public static class Engine
{
    public static readonly List<Action> scenes = new();
    public static readonly List<GameObject> objects = new();
    internal static readonly List<(MonoBehaviour behaviour, string method, double time)> invokes = new();

    public static void LoadScene(int index)
    {
        foreach (GameObject g in objects.Where(g => !g.kept).ToList()) { Object.Destroy(g); }
        scenes[index]();
    }

    public static void Frame(float realSeconds)
    {
        Time.deltaTime = realSeconds * Time.timeScale;
        Time.time += Time.deltaTime;
        foreach (MonoBehaviour b in objects.Where(g => g.activeSelf).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
        {
            // Awake and Start both run on an object's first active frame, just before its first
            // Update. Unity calls Awake as soon as an active object is created.
            if (!b.started) { b.started = true; b.Call("Awake"); b.Call("Start"); }
            b.Call("Update");
        }
        foreach (var i in invokes.Where(i => i.time <= Time.time + 1e-6).ToList())
        {
            invokes.Remove(i);
            i.behaviour.Call(i.method);
        }
        Physics.Step(Time.deltaTime);
        Input.mouseDown = false;
        Input.key = KeyCode.None;
    }

    internal static IEnumerable<T> Active<T>() where T : Component => objects.Where(g => g.activeSelf).Select(g => g.GetComponent<T>()).Where(c => c);
}

public static class Time
{
    public static float timeScale = 1, fixedDeltaTime = 0.02f, deltaTime;
    public static double time;
}

public enum KeyCode { None, Escape }

// The host presses the mouse button or a key for one frame.
public static class Input
{
    public static bool mouseDown;
    public static KeyCode key;
    public static Vector3 mousePosition;

    public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
    public static bool GetKeyDown(KeyCode k) => key == k;
}

public static class Application
{
    public static bool quitCalled;

    public static void Quit() { quitCalled = true; }
}

public static class Random
{
    static readonly System.Random random = new();

    public static int Range(int min, int max) => random.Next(min, max);
    public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
}

public class Object
{
    public virtual string name { get; set; }

    /// <summary>
    /// Only null gives false here, while Unity's operator also gives false for a destroyed object.
    /// </summary>
    public static implicit operator bool(Object o) => o is not null;

    /// <summary>
    /// Removal is immediate and leaves the children in the object list. Unity destroys at the end
    /// of the frame and takes the children too.
    /// </summary>
    public static void Destroy(GameObject g)
    {
        Engine.objects.Remove(g);
        Engine.invokes.RemoveAll(i => i.behaviour.gameObject == g);
    }

    public static void DontDestroyOnLoad(GameObject g) { g.kept = true; }
}

public class GameObject : Object
{
    public string tag = "Untagged";
    public int layer;
    internal bool kept;
    internal readonly List<Component> components = new();

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        Engine.objects.Add(this);
    }

    public Transform transform { get; }
    public bool activeSelf = true;

    public void SetActive(bool value) { activeSelf = value; }

    public T AddComponent<T>() where T : Component, new()
    {
        T c = new T { gameObject = this };
        components.Add(c);
        return c;
    }

    public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
}

public class Component : Object
{
    public GameObject gameObject;

    public Transform transform => gameObject.transform;
    public string tag { get => gameObject.tag; set => gameObject.tag = value; }
    public override string name => gameObject.name;

    public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
}

// Nothing turns, and forward is set as a direction. A transform moves its children with it.
public class Transform : Component, IEnumerable
{
    Vector3 at;
    public Transform parent;
    public Vector3 localScale;
    public Vector3 forward = new Vector3(0, 0, 1);

    public Vector3 position
    {
        get { return at; }
        set
        {
            foreach (Transform t in this) { t.position = t.position + value - at; }
            at = value;
        }
    }

    public void Translate(float x, float y, float z)
    {
        position = position + new Vector3(forward.z, 0, -forward.x) * x + Vector3.up * y + forward * z;
    }

    public IEnumerator GetEnumerator() => Engine.objects.Select(g => g.transform).Where(t => t.parent == this).ToArray().GetEnumerator();
}

public class MonoBehaviour : Component
{
    internal bool started;

    public void Invoke(string methodName, float time)
    {
        Engine.invokes.Add((this, methodName, Time.time + time));
    }

    internal void Call(string method, params object[] args)
    {
        GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
    }
}

public class Animator : Component
{
    public bool enabled = true;
    public readonly List<string> triggers = new();

    public void SetTrigger(string name) { triggers.Add(name); }
}

public class AudioSource : Component
{
    public float pitch;
    public readonly List<AudioClip> played = new();

    public void PlayOneShot(AudioClip clip) { played.Add(clip); }
}

public class AudioClip : Object { }

public class Texture2D : Object { }

public class Camera : Component
{
    public static Camera main => Engine.objects.FirstOrDefault(g => g.tag == "MainCamera")?.GetComponent<Camera>();

    /// <summary>
    /// The screen point is added to the camera's position as world units, while Unity reads it as
    /// pixels and projects it through the camera.
    /// </summary>
    public Ray ScreenPointToRay(Vector3 point) => new Ray { origin = transform.position + new Vector3(point.x, point.y, 0), direction = transform.forward };
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

    public static Vector3 up => new Vector3(0, 1, 0);
    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
    public float this[int i] => i == 0 ? x : i == 1 ? y : z;

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
}
