// A plain stand-in for the Unity engine: one scene of game objects and the player loop that the host
// (example/ and the tests) drives one frame at a time. No rendering, no physics, no audio: the host
// moves bodies and reports contacts with SendMessage, as Unity's physics would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public class Object
{
    public string name;

    /// <summary>
    /// Only null gives false here; in Unity a destroyed object is false as well.
    /// </summary>
    public static implicit operator bool(Object o) => o is not null;

    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
    {
        var copy = Source(original).Copy(null);
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        return Awaken(copy, original);
    }

    public static T Instantiate<T>(T original, Transform parent) where T : Object => Awaken(Source(original).Copy(parent), original);

    public static T FindObjectOfType<T>() => FindObjectsOfType<T>().FirstOrDefault();
    public static T[] FindObjectsOfType<T>() => GameObject.Live.SelectMany(o => o.components).OfType<T>().ToArray();

    static GameObject Source(Object original) => original as GameObject ?? ((Component)original).gameObject;

    static T Awaken<T>(GameObject copy, T original) where T : Object
    {
        copy.isPrefab = false;
        foreach (var component in copy.Hierarchy().SelectMany(o => o.components).ToArray())
        {
            if (component.gameObject.live)
            {
                component.Call("Awake");
            }
        }
        return (T)(original is GameObject ? copy : (Object)copy.components.First(original.GetType().IsInstanceOfType));
    }
}

public sealed class GameObject : Object
{
    internal static readonly List<GameObject> scene = new List<GameObject>();

    // Held outside the scene, as a prefab is: no query finds it or its children, and only copies wake.
    public bool isPrefab;
    public string tag = "Untagged";
    public readonly Transform transform;
    internal readonly List<Component> components = new List<Component>();

    public GameObject(string name = "GameObject")
    {
        this.name = name;
        transform = new Transform { gameObject = this };
        scene.Add(this);
    }

    public bool activeSelf { get; private set; } = true;
    internal bool live => activeSelf && !isPrefab && (!transform.parent || transform.parent.gameObject.live);
    internal static GameObject[] Live => scene.Where(o => o.live).ToArray();

    /// <summary>
    /// Only sets the flag; in Unity, activating an object also runs its components' OnEnable, and
    /// Awake if they have not yet woken.
    /// </summary>
    public void SetActive(bool value) => activeSelf = value;
    public T AddComponent<T>() where T : Component, new() => (T)Add(new T());
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public static GameObject[] FindGameObjectsWithTag(string tag) => Live.Where(o => o.tag == tag).ToArray();

    /// <summary>
    /// A missing receiver passes quietly here; Unity's default SendMessage logs an error when no
    /// component has the method.
    /// </summary>
    public void SendMessage(string methodName, object value = null)
    {
        foreach (var component in components.ToArray())
        {
            component.Call(methodName, value);
        }
    }

    Component Add(Component component)
    {
        component.gameObject = this;
        components.Add(component);
        if (live)
        {
            component.Call("Awake");
        }
        return component;
    }

    internal GameObject[] Children => scene.Where(o => o.transform.parent == transform).ToArray();
    internal IEnumerable<GameObject> Hierarchy() => Children.SelectMany(c => c.Hierarchy()).Prepend(this);

    // A copy outside the scene, of the components' fields and of the children.
    internal GameObject Copy(Transform parent)
    {
        var copy = new GameObject(name) { isPrefab = true, tag = tag, activeSelf = activeSelf };
        copy.transform.Place(transform, parent);
        components.ForEach(c => copy.Add(c.Clone()));
        foreach (var child in Children)
        {
            child.Copy(copy.transform).isPrefab = false;
        }
        return copy;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);

    internal Component Clone() => (Component)MemberwiseClone();

    internal void Call(string methodName, object value = null)
    {
        var method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : new[] { value }, null);
    }
}

// The position is kept as an offset from the parent; the rotation is about z, the object's own.
public class Transform : Component
{
    Vector3 _local;

    /// <summary>
    /// Setting it keeps the offset, so the object moves with its new parent; Unity's setter keeps
    /// the world position instead.
    /// </summary>
    public Transform parent { get; set; }
    public Quaternion rotation { get; set; } = Quaternion.identity;

    public Vector3 position
    {
        get => parent ? parent.position + _local : _local;
        set => _local = parent ? value - parent.position : value;
    }

    public Vector3 InverseTransformPoint(Vector3 point)
    {
        var p = point - position;
        var radians = -rotation.eulerAngles.z * MathF.PI / 180;
        return new Vector3(MathF.Cos(radians) * p.x - MathF.Sin(radians) * p.y, MathF.Sin(radians) * p.x + MathF.Cos(radians) * p.y, p.z);
    }

    internal void Place(Transform original, Transform parent)
    {
        _local = original._local;
        rotation = original.rotation;
        this.parent = parent;
    }
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    internal bool started;

    public void StartCoroutine(IEnumerator routine)
    {
        var coroutine = new Coroutine();
        coroutine.stack.Push(routine);
        if (coroutine.Resume())
        {
            PlayerLoop.coroutines.Add(coroutine);
        }
    }
}

public sealed class WaitForSeconds(float seconds)
{
    internal readonly float seconds = seconds;
}

public sealed class Coroutine
{
    internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
    float _wakeTime;

    // Runs to the next yield, a nested IEnumerator first; false once it has ended.
    internal bool Resume()
    {
        while (Time.time >= _wakeTime && stack.Count > 0)
        {
            if (!stack.Peek().MoveNext())
            {
                stack.Pop();
            }
            else if (stack.Peek().Current is IEnumerator nested)
            {
                stack.Push(nested);
            }
            else
            {
                _wakeTime = stack.Peek().Current is WaitForSeconds wait ? Time.time + wait.seconds : Time.time;
                return true;
            }
        }
        return stack.Count > 0;
    }
}

// The host's side: a Frame runs the fixed steps, coroutines and Update, then loads a scene asked for.
public static class PlayerLoop
{
    public static Action<string> sceneBuilder;
    internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
    static float _fixedTime;

    public static void Frame(float seconds)
    {
        Time.realtimeSinceStartup += seconds;
        Time.deltaTime = seconds * Time.timeScale;
        Time.time += Time.deltaTime;
        Time.timeSinceLevelLoad += Time.deltaTime;
        // Time.deltaTime keeps the frame's value during FixedUpdate here; in Unity it reads the
        // fixed step there.
        for (_fixedTime += Time.deltaTime; _fixedTime > 0.02f - 1e-6f; _fixedTime -= 0.02f)
        {
            Send("FixedUpdate");
        }
        // Coroutines resume before Update here; Unity resumes them after Update.
        foreach (var coroutine in coroutines.ToArray().Where(c => !c.Resume()))
        {
            coroutines.Remove(coroutine);
        }
        Send("Update");
        Input.pressed.Clear();
        if (SceneManager.pending != null)
        {
            GameObject.scene.Clear();
            coroutines.Clear();
            Time.timeSinceLevelLoad = 0;
            SceneManager.active.name = SceneManager.pending;
            SceneManager.pending = null;
            sceneBuilder(SceneManager.active.name);
        }
    }

    static void Send(string message)
    {
        foreach (var behaviour in Object.FindObjectsOfType<MonoBehaviour>())
        {
            if (behaviour.enabled && behaviour.gameObject.live)
            {
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    behaviour.Call("Start");
                }
                behaviour.Call(message);
            }
        }
    }
}

public static class Time
{
    public static float time, deltaTime, timeSinceLevelLoad, realtimeSinceStartup, timeScale = 1;
}

public enum KeyCode { Escape }

public static class Input
{
    // The host holds button 0 and places the pointer, in pixels, and presses keys for the next frame.
    public static bool mouseHeld;
    public static Vector3 mousePosition;
    internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

    public static void PressKey(KeyCode key) => pressed.Add(key);
    public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
    public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
}

public static class Screen
{
    /// <summary>
    /// The size is fixed here; Unity reports the real window's size.
    /// </summary>
    public const int width = 800, height = 600;
}

public class Camera : Behaviour
{
    public float orthographicSize = 5;

    public static Camera main => FindObjectOfType<Camera>();

    public Vector3 ScreenToWorldPoint(Vector3 point)
    {
        var unit = orthographicSize * 2 / Screen.height;
        return transform.position + new Vector3((point.x - Screen.width / 2f) * unit, (point.y - Screen.height / 2f) * unit, point.z);
    }
}

public static class PlayerPrefs
{
    static readonly Dictionary<string, int> _ints = new Dictionary<string, int>();

    /// <summary>
    /// Values are kept in memory for this process only; Unity's PlayerPrefs are saved between runs.
    /// </summary>
    public static int GetInt(string key) => _ints.GetValueOrDefault(key);
    public static void SetInt(string key, int value) => _ints[key] = value;
    public static void DeleteAll() => _ints.Clear();
}

public static class AudioListener
{
    public static float volume = 1;
}

public static class Application
{
    public static bool hasQuit;

    /// <summary>
    /// Only sets the flag and the loop goes on, while a Unity player closes.
    /// </summary>
    public static void Quit() => hasQuit = true;
}

public static class Gizmos
{
    public static Color color;

    /// <summary>
    /// Draws nothing; Unity draws the cube in the editor's Scene view.
    /// </summary>
    public static void DrawCube(Vector3 center, Vector3 size) { }
}

public enum CollisionDetectionMode2D { Discrete }

// Physics parts are data alone: a body's position is its transform's, and nothing simulates them.
public class Rigidbody2D : Component
{
    public CollisionDetectionMode2D collisionDetectionMode;

    public Vector2 position
    {
        get => transform.position;
        set => transform.position = new Vector3(value.x, value.y, transform.position.z);
    }

    /// <summary>
    /// Moves the body at once; Unity's MovePosition moves it during the next physics step.
    /// </summary>
    public void MovePosition(Vector2 position) => this.position = position;
    public void MoveRotation(float angle) => transform.rotation = Quaternion.Euler(0, 0, angle);
}

public class Collider2D : Component
{
}

public class Collision2D
{
    public Rigidbody2D rigidbody;
}

public class DistanceJoint2D : Component
{
    public float distance;
    public bool autoConfigureDistance = true, maxDistanceOnly;
    public Rigidbody2D connectedBody;
}

public class LineRenderer : Component
{
    public Gradient colorGradient;
    public int positionCount;
    Vector3[] _positions;

    public void SetPositions(Vector3[] positions) => _positions = (Vector3[])positions.Clone();
    public Vector3 GetPosition(int index) => _positions[index];
}
