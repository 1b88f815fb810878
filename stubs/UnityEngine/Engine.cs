// Stand-in for the Unity engine, which can't be had here: physics, time, input, log, sound, animator and frame step.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine;

// Bodies and joints keep the values set on them; casts and trigger overlaps test the scene's circle colliders
public class Rigidbody2D : Component
{
}

public class Collider2D : Behaviour
{
    public bool isTrigger;
}

public class CircleCollider2D : Collider2D
{
    public float radius;

    internal float worldRadius => radius * transform.lossyScale.x;
    internal static IEnumerable<CircleCollider2D> inScene => SceneManager.objects.SelectMany(o => o.GetComponents<CircleCollider2D>());
}

public class AnchoredJoint2D : Behaviour
{
    public Rigidbody2D connectedBody;
    public bool enableCollision;
    public Vector2 anchor;
    public Vector2 connectedAnchor;
    public bool autoConfigureConnectedAnchor;
}

public class SpringJoint2D : AnchoredJoint2D
{
    public float distance;
    public bool autoConfigureDistance;
    public float dampingRatio;
}

public class HingeJoint2D : AnchoredJoint2D
{
}

public struct RaycastHit2D
{
    public Transform transform;
    public Vector2 point;
    public float distance;
}

public static class Physics2D
{
    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => CircleCast(origin, 0, direction, distance, layerMask);

    // A collider that the cast starts inside is hit at distance 0; the nearest hit wins
    public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
    {
        Vector2 way = direction.normalized;
        RaycastHit2D nearest = default;
        foreach (var collider in CircleCollider2D.inScene.Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
        {
            Vector2 toCentre = (Vector2)collider.transform.position - origin;
            float reach = collider.worldRadius + radius, along = toCentre.x * way.x + toCentre.y * way.y;
            float halfChordSquared = reach * reach - toCentre.magnitude * toCentre.magnitude + along * along;
            float hit = toCentre.magnitude <= reach ? 0 : along - MathF.Sqrt(halfChordSquared);
            if (halfChordSquared >= 0 && hit >= 0 && hit <= distance && (nearest.transform == null || hit < nearest.distance))
            {
                nearest = new RaycastHit2D { transform = collider.transform, point = origin + way * hit, distance = hit };
            }
        }
        return nearest;
    }
}

public static class Time
{
    public static float time { get; internal set; }
    public static float deltaTime { get; internal set; }
}

public static class Input
{
    private static Dictionary<string, float> held = new(), before = held;

    /// <summary>
    /// This returns the held value at once, unlike Unity's GetAxis, which eases keyboard input
    /// toward it over several frames.
    /// </summary>
    public static float GetAxis(string axisName) => held.GetValueOrDefault(axisName);
    public static bool GetButton(string buttonName) => GetAxis(buttonName) != 0;
    public static bool GetButtonDown(string buttonName) => GetButton(buttonName) && before.GetValueOrDefault(buttonName) == 0;

    internal static void Hold(Dictionary<string, float> next) => (before, held) = (held, next);
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

public static class Application
{
    public static event Action quitting;

    /// <summary>
    /// This only raises quitting and nothing stops, unlike a Unity player, which shuts down.
    /// </summary>
    public static void Quit() => quitting?.Invoke();
}

public class AudioClip : Object
{
}

// Stands in for the speaker: prints each clip that it plays
public class AudioSource : Behaviour
{
    public AudioClip clip;
    public float volume = 1;

    public void Play() => PlayOneShot(clip);
    public void PlayOneShot(AudioClip clip) => Console.WriteLine($"sound {clip.name} at volume {volume}");
}

public class Animator : Behaviour
{
    private readonly Dictionary<string, bool> bools = new();

    public void SetBool(string name, bool value) => bools[name] = value;
    /// <summary>
    /// An unknown name gives false and setting one creates it, unlike Unity, which warns when the
    /// parameter does not exist.
    /// </summary>
    public bool GetBool(string name) => bools.GetValueOrDefault(name);
}

// Unity's player loop: one frame a call, with the input held in it
public static class Frame
{
    private static readonly HashSet<MonoBehaviour> started = new();
    private static HashSet<(CircleCollider2D, CircleCollider2D)> overlaps = new();

    public static void Step(Dictionary<string, float> held, float deltaTime)
    {
        Load();
        Input.Hold(held);
        Time.deltaTime = deltaTime;
        Time.time += deltaTime;
        var behaviours = SceneManager.objects.SelectMany(o => o.GetComponents<MonoBehaviour>()).ToList();
        foreach (var behaviour in behaviours.Where(started.Add).ToList())
        {
            behaviour.Call("Start");
        }
        foreach (var behaviour in behaviours)
        {
            behaviour.Call("Update");
        }

        // Trigger messages go to both objects when two circles, one a trigger, begin or stop overlapping
        var colliders = CircleCollider2D.inScene.ToList();
        var now = colliders.SelectMany((a, i) => colliders.Skip(i + 1).Select(b => (a, b)))
            .Where(p => (p.a.isTrigger || p.b.isTrigger) && (p.a.transform.position - p.b.transform.position).magnitude < p.a.worldRadius + p.b.worldRadius).ToHashSet();
        Send(now.Except(overlaps), "OnTriggerEnter2D");
        Send(overlaps.Except(now), "OnTriggerExit2D");
        overlaps = now;
        Load();
    }

    private static void Send(IEnumerable<(CircleCollider2D a, CircleCollider2D b)> pairs, string methodName)
    {
        foreach (var (a, b) in pairs.ToList())
        {
            a.gameObject.SendMessage(methodName, b);
            b.gameObject.SendMessage(methodName, a);
        }
    }

    // Unity loads a scene at the frame's end (the first one before the first frame)
    private static void Load()
    {
        if (SceneManager.pending != null)
        {
            SceneManager.objects.Clear();
            overlaps.Clear();
            SceneManager.active.name = SceneManager.pending;
            SceneManager.pending = null;
            SceneManager.builders[SceneManager.active.name]();
        }
    }
}
