// Stand-in for the Unity engine, which can't be had here: vectors, objects and transforms, plain 2D (rotations about z only).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y) => (this.x, this.y) = (x, y);

    public float magnitude => MathF.Sqrt(x * x + y * y);
    public Vector2 normalized => magnitude > 1e-5f ? this / magnitude : new Vector2(0, 0);

    public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
    public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
    public static Vector2 operator /(Vector2 a, float d) => new(a.x / d, a.y / d);
    public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
    public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

    public static Vector3 zero => new Vector3(0, 0, 0);
    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
    public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);
}

public struct Quaternion
{
    // The angle about z, in degrees
    internal float angle;

    public static Quaternion identity => default;
    public Vector3 eulerAngles => new Vector3(0, 0, (angle % 360 + 360) % 360);

    /// <summary>
    /// This keeps only the z angle and drops x and y, unlike Unity, whose rotations cover all three
    /// axes.
    /// </summary>
    public static Quaternion Euler(float x, float y, float z) => new Quaternion { angle = z };
    public static Quaternion operator *(Quaternion a, Quaternion b) => Euler(0, 0, a.angle + b.angle);

    public static Vector3 operator *(Quaternion rotation, Vector3 v)
    {
        float radians = rotation.angle * MathF.PI / 180, cos = MathF.Cos(radians), sin = MathF.Sin(radians);
        return new Vector3(v.x * cos - v.y * sin, v.x * sin + v.y * cos, v.z);
    }
}

public static class Mathf
{
    public static float Min(float a, float b) => MathF.Min(a, b);
    public static float Max(float a, float b) => MathF.Max(a, b);
    public static float Ceil(float f) => MathF.Ceiling(f);
    public static float Floor(float f) => MathF.Floor(f);
}

public static class Random
{
    private static readonly System.Random random = new System.Random();

    /// <summary>
    /// NextDouble stays below 1, so maxInclusive is never returned, unlike Unity's float Range,
    /// which can return it.
    /// </summary>
    public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
    public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
}

public class SerializeField : Attribute
{
}

public class Object
{
    public string name;

    // Clones a GameObject with its layer and a copy of each component into the scene
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
    {
        // Only a GameObject can be cloned here, with its own components copied shallowly and no
        // children, unlike Unity, which clones any Object together with its whole hierarchy.
        var from = original as GameObject;
        var clone = new GameObject(from.name + "(Clone)") { layer = from.layer };
        foreach (var component in from.components.Skip(1))
        {
            var copy = (Component)component.MemberwiseClone();
            copy.gameObject = clone;
            clone.components.Add(copy);
        }
        clone.transform.localScale = from.transform.localScale;
        clone.transform.position = position;
        clone.transform.rotation = rotation;
        return clone as T;
    }
}

public class GameObject : Object
{
    public int layer;
    public readonly Transform transform;
    internal readonly List<Component> components = new();

    // A GameObject belongs to the loaded scene from its creation
    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        SceneManager.objects.Add(this);
    }

    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        components.Add(component);
        return component;
    }

    public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();
    public T[] GetComponents<T>() => components.OfType<T>().ToArray();

    // Calls the method, private or not, on each MonoBehaviour of the object
    public void SendMessage(string methodName, object value = null)
    {
        foreach (var behaviour in GetComponents<MonoBehaviour>())
        {
            behaviour.Call(methodName, value);
        }
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

    // The object itself first, then its children
    public T[] GetComponentsInChildren<T>() => gameObject.GetComponents<T>().Concat(transform.children.SelectMany(child => child.GetComponentsInChildren<T>())).ToArray();
}

public class Behaviour : Component
{
}

public class MonoBehaviour : Behaviour
{
    internal void Call(string methodName, object value = null)
    {
        var method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        // A method that is not found is skipped silently, unlike Unity's SendMessage, which by
        // default reports an error when no component receives the message.
        method?.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
    }
}

public class Transform : Component
{
    public Vector3 localPosition;
    public Vector3 localScale = new Vector3(1, 1, 1);
    private Quaternion localRotation;
    private Transform parentTransform;
    internal readonly List<Transform> children = new();

    public Vector3 position
    {
        get => parent == null ? localPosition : parent.position + parent.rotation * Scale(localPosition, parent.lossyScale);
        set => localPosition = parent == null ? value : Unscale(Quaternion.Euler(0, 0, -parent.rotation.angle) * (value - parent.position), parent.lossyScale);
    }

    public Quaternion rotation
    {
        get => parent == null ? localRotation : parent.rotation * localRotation;
        set => localRotation = parent == null ? value : Quaternion.Euler(0, 0, value.angle - parent.rotation.angle);
    }

    public Vector3 eulerAngles => rotation.eulerAngles;
    public Vector3 lossyScale => parent == null ? localScale : Scale(parent.lossyScale, localScale);

    // Setting it turns the object about z to face that way
    public Vector3 up
    {
        get => rotation * new Vector3(0, 1, 0);
        set => rotation = Quaternion.Euler(0, 0, MathF.Atan2(-value.x, value.y) * 180 / MathF.PI);
    }

    // Keeps the world position and rotation, as Unity does
    public Transform parent
    {
        get => parentTransform;
        set
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
            position = worldPosition;
            rotation = worldRotation;
        }
    }

    private static Vector3 Scale(Vector3 v, Vector3 s) => new(v.x * s.x, v.y * s.y, v.z * s.z);
    private static Vector3 Unscale(Vector3 v, Vector3 s) => new(v.x / s.x, v.y / s.y, v.z / s.z);
}
