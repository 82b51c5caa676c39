// Stand-in for the Unity engine: only what the scripts, the example and the tests call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class SerializeField : Attribute { }

public class HeaderAttribute : Attribute
{
    public HeaderAttribute(string header) { }
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

public static class Time
{
    /// <summary>
    /// Fixed at 0.02 s a frame, so 50 frames are one second; Unity measures each frame's real
    /// length.
    /// </summary>
    public static float deltaTime => 0.02f;
    public static float time;
}

public static class Random
{
    public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)System.Random.Shared.NextDouble() * (maxInclusive - minInclusive);
}

public static class Mathf
{
    // A critically damped spring, solved exactly over one frame.
    public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime)
    {
        // Uses the exact exponential and no maximum speed; Unity's SmoothDamp approximates the
        // exponential and clamps to maxSpeed.
        float omega = 2 / Math.Max(0.0001f, smoothTime), change = current - target;
        float temp = (currentVelocity + omega * change) * Time.deltaTime, decay = MathF.Exp(-omega * Time.deltaTime);
        currentVelocity = (currentVelocity - omega * temp) * decay;
        return target + (change + temp) * decay;
    }
}

public struct Quaternion { }

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public float magnitude => MathF.Sqrt(x * x + y * y);
    public Vector2 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : default;
    public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);

    public static Vector2 SmoothDamp(Vector2 current, Vector2 target, ref Vector2 currentVelocity, float smoothTime) =>
        new(Mathf.SmoothDamp(current.x, target.x, ref currentVelocity.x, smoothTime), Mathf.SmoothDamp(current.y, target.y, ref currentVelocity.y, smoothTime));
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 one => new(1, 1, 1);
    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
    public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : default;
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator /(Vector3 a, float d) => a * (1 / d);
    public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
    public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");

    public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime) =>
        new(Mathf.SmoothDamp(current.x, target.x, ref currentVelocity.x, smoothTime), Mathf.SmoothDamp(current.y, target.y, ref currentVelocity.y, smoothTime), Mathf.SmoothDamp(current.z, target.z, ref currentVelocity.z, smoothTime));
}

public record struct Color(float r, float g, float b, float a)
{
    public static Color white => new(1, 1, 1, 1);
    public static Color red => new(1, 0, 0, 1);
    public static Color magenta => new(1, 0, 1, 1);
    public static Color yellow => new(1, 0.92f, 0.016f, 1);
}

public enum KeyCode { R, LeftShift, RightShift, Space, E, W, A, S, D, Mouse0, Mouse1 }

public static class Input
{
    internal static HashSet<KeyCode> held = new(), down = new();
    public static Vector3 mousePosition;
    public static bool GetKey(KeyCode key) => held.Contains(key);
    public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
    /// <summary>
    /// Gives a raw -1, 0 or 1 straight from W/S or D/A, with none of the smoothing of Unity's
    /// configured axes.
    /// </summary>
    public static float GetAxis(string axisName) => axisName == "Horizontal" ? Axis(KeyCode.D, KeyCode.A) : Axis(KeyCode.W, KeyCode.S);
    static float Axis(KeyCode plus, KeyCode minus) => (GetKey(plus) ? 1 : 0) - (GetKey(minus) ? 1 : 0);
}

public class Object
{
    internal static List<GameObject> scene = new();

    /// <summary>
    /// Removes a GameObject from the scene at once and does nothing for a component; Unity destroys
    /// at the end of the frame and can destroy components.
    /// </summary>
    public static void Destroy(Object obj) => scene.Remove(obj as GameObject);

    /// <summary>
    /// Checks only each object's own activeSelf, so children of an inactive parent are still found;
    /// Unity skips objects that are inactive in the hierarchy.
    /// </summary>
    public static T[] FindObjectsOfType<T>() => scene.Where(g => g.activeSelf).SelectMany(g => g.components).OfType<T>().ToArray();
    public static T FindObjectOfType<T>() => FindObjectsOfType<T>().FirstOrDefault();
}

public class GameObject : Object
{
    public string tag = "Untagged";
    public bool activeSelf = true;
    public Transform transform;
    internal List<Component> components = new();

    public GameObject()
    {
        scene.Add(this);
        transform = AddComponent<Transform>();
    }

    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T { gameObject = this };
        components.Add(component);
        return component;
    }

    public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();
    public T GetComponentInChildren<T>() where T : class => GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
    public void SetActive(bool value) => activeSelf = value;

    // Unity's messages: by name, to each component with such a method, private ones too.
    internal void SendMessage(string methodName, params object[] args)
    {
        foreach (Component component in components.ToArray()) component.SendMessage(methodName, args);
    }
}

public class Component : Object
{
    public GameObject gameObject;
    internal bool started;
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();

    internal void SendMessage(string methodName, params object[] args)
    {
        if (gameObject.activeSelf && scene.Contains(gameObject))
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
    }
}

public class MonoBehaviour : Component { }

public class Transform : Component
{
    Vector3 localPosition;
    public Quaternion rotation;
    public Transform parent;
    internal List<Transform> children = new();
    Vector3 facing = new(0, 0, 1);

    public Vector3 position
    {
        // Only the parent's position is added: rotation and scale play no part, and forward is
        // stored apart from rotation.
        get => parent == null ? localPosition : parent.position + localPosition;
        set => localPosition = parent == null ? value : value - parent.position;
    }

    public Vector3 forward { get => facing; set => facing = value.normalized; }
    public Transform GetChild(int index) => children[index];

    public void SetParent(Transform newParent)
    {
        // Does not take the transform out of an earlier parent's children, as Unity would.
        parent = newParent;
        newParent.children.Add(this);
    }
}

// Looks straight down with screen up toward world -z: one unit a pixel, (0, 0) under the camera.
public class Camera : Component
{
    public Vector3 WorldToScreenPoint(Vector3 position)
    {
        Vector3 eye = transform.position;
        return new(eye.x - position.x, eye.z - position.z, eye.y - position.y);
    }
}

public class Material
{
    public Color color = Color.white;

    public void SetColor(string name, Color value)
    {
        if (name == "_Color") color = value;
    }
}

public class Renderer : Component
{
    public Material material = new();
}

public class Collider : Component
{
    public bool isTrigger, enabled = true;
    public float radius = 0.5f;
    public Rigidbody attachedRigidbody => GetComponent<Rigidbody>();
    internal bool Overlaps(Collider other) => (transform.position - other.transform.position).magnitude < radius + other.radius;
}

public class ControllerColliderHit
{
    public Collider collider;
    public Vector3 moveDirection;
}

public class CharacterController : Collider
{
    public Vector3 velocity;
    public bool isGrounded => transform.position.y <= 0;

    public void Move(Vector3 motion)
    {
        Vector3 from = transform.position, to = from + motion;
        transform.position = new(to.x, Math.Max(to.y, 0), to.z);
        Vector3 moved = transform.position - from;
        velocity = moved / Time.deltaTime;
        foreach (Collider other in FindObjectsOfType<Collider>())
            if (other != this && !other.isTrigger && Overlaps(other))
                gameObject.SendMessage("OnControllerColliderHit", new ControllerColliderHit { collider = other, moveDirection = moved.normalized });
    }
}

public class Rigidbody : Component
{
    public float mass = 1;
    public bool isKinematic;
    public Vector3 velocity;
    /// <summary>
    /// Adds force/mass straight to velocity and ignores the position and isKinematic. Unity's
    /// default force mode scales by the time step, and this body has no gravity.
    /// </summary>
    public void AddForceAtPosition(Vector3 force, Vector3 position) => velocity += force / mass;
    void Update() => transform.position += velocity * Time.deltaTime;
}

// A bool parameter turning true starts its clip; when the clip has played, its event goes to the object.
public class Animator : Component
{
    public Dictionary<string, object> parameters = new();
    public Dictionary<string, (float length, string function)> clips = new();
    public string state;
    Dictionary<string, float> playing = new();

    public void SetFloat(string name, float value) => parameters[name] = value;
    public void SetInteger(string name, int value) => parameters[name] = value;
    public void Play(string stateName) => state = stateName;

    public void SetBool(string name, bool value)
    {
        if (value && !Equals(parameters.GetValueOrDefault(name), true) && clips.ContainsKey(name)) playing[name] = clips[name].length;
        parameters[name] = value;
    }

    void Update()
    {
        foreach ((string name, float left) in playing.ToArray())
        {
            playing[name] = left - Time.deltaTime;
            if (left - Time.deltaTime > 1e-4f) continue;
            playing.Remove(name);
            gameObject.SendMessage(clips[name].function);
        }
    }
}

// Not Unity's: the engine's own loop, as the player runs it. One call is one frame.
public static class Engine
{
    static HashSet<(Collider, Collider)> touching = new();

    public static void Frame(HashSet<KeyCode> keys, Vector3 mousePosition)
    {
        Input.down = keys.Except(Input.held).ToHashSet();
        Input.held = keys;
        Input.mousePosition = mousePosition;
        Time.time += Time.deltaTime;
        Component[] components = Object.FindObjectsOfType<Component>(), fresh = components.Where(c => !c.started).ToArray();
        foreach (Component component in fresh) component.SendMessage("Awake");
        foreach (Component component in fresh)
        {
            component.started = true;
            component.SendMessage("Start");
        }
        foreach (Component component in components) component.SendMessage("Update");
        Collider[] colliders = Object.FindObjectsOfType<Collider>();
        // Any overlapping pair with a trigger on one side counts, and the enabled flag is not
        // checked; Unity needs a Rigidbody on one side and an enabled collider.
        var now = colliders.SelectMany(a => colliders.Where(b => a != b && (a.isTrigger || b.isTrigger) && a.Overlaps(b)).Select(b => (a, b))).ToHashSet();
        foreach ((Collider a, Collider b) in now.Except(touching)) a.gameObject.SendMessage("OnTriggerEnter", b);
        touching = now;
    }
}
