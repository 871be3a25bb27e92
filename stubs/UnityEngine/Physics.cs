// A stand-in for the Unity engine: bodies of mass 1, box colliders that don't turn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public enum ForceMode { Impulse, VelocityChange }

public class Rigidbody : Component
{
    public bool isKinematic;
    public Vector3 velocity;

    // With a mass of 1 an impulse is a velocity change.
    public void AddForce(Vector3 force, ForceMode mode)
    {
        if (!isKinematic) { velocity = velocity + force; }
    }

    public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) { AddForce(force, mode); }

    // A force for one physics step, away from the position, weaker with distance.
    public void AddExplosionForce(float explosionForce, Vector3 position, float radius)
    {
        Vector3 away = transform.position - position;
        float d = away.magnitude;
        if (d > 0 && d <= radius) { AddForce(away * (explosionForce * (1 - d / radius) * Time.fixedDeltaTime / d), ForceMode.Impulse); }
    }
}

public class BoxCollider : Component
{
    public bool isTrigger;
    public Vector3 size;
}

public class Collision
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
}

public struct LayerMask
{
    public int value;

    public static implicit operator int(LayerMask mask) => mask.value;
}

public struct Ray
{
    public Vector3 origin, direction;
}

public struct RaycastHit
{
    public Transform transform;
    public Vector3 point;
}

public static class Physics
{
    static HashSet<(BoxCollider, BoxCollider)> touching = new();

    // The nearest solid collider, on a layer in the mask, that the ray passes within radius of.
    public static bool SphereCast(Ray ray, float radius, out RaycastHit hit, float maxDistance, int layerMask)
    {
        hit = (from c in Solid()
               where (layerMask & 1 << c.gameObject.layer) != 0
               let t = Enter(ray.origin, ray.direction, c, new Vector3(2, 2, 2) * radius)
               where t < maxDistance
               orderby t
               select new RaycastHit { transform = c.transform, point = ray.origin + ray.direction * t }).FirstOrDefault();
        return hit.transform;
    }

    // Free bodies fall and move, and stop just short of a collider with no Rigidbody. Each new touch
    // of two solid colliders, one on a free body, calls OnCollisionEnter on both.
    internal static void Step(float dt)
    {
        List<BoxCollider> solid = Solid();
        List<Rigidbody> free = Engine.Active<Rigidbody>().Where(Free).ToList();
        List<Vector3> from = free.Select(r => r.transform.position).ToList();
        for (int i = 0; i < free.Count; i++)
        {
            Rigidbody r = free[i];
            BoxCollider c = r.GetComponent<BoxCollider>();
            r.velocity = r.velocity + Vector3.up * (-9.81f * dt);
            Vector3 move = r.velocity * dt;
            float t = solid.Contains(c) ? solid.Where(s => !s.GetComponent<Rigidbody>()).Select(s => Enter(from[i], move, s, c.size)).Append(2).Min() : 2;
            if (t <= 1)
            {
                move = move * Math.Max(0, t - 0.0001f / move.magnitude);
                r.velocity = default;
            }
            r.transform.position = from[i] + move;
        }
        var now = new HashSet<(BoxCollider, BoxCollider)>(from a in solid from b in solid where a != b && (Free(a) || Free(b)) && Touch(a, b) select (a, b));
        foreach ((BoxCollider a, BoxCollider b) in now.Except(touching))
        {
            foreach (MonoBehaviour m in a.gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                m.Call("OnCollisionEnter", new Collision { gameObject = b.gameObject });
            }
        }
        touching = now;
    }

    // How many lengths of direction the origin goes to enter c's box grown by grow; infinity for never.
    static float Enter(Vector3 origin, Vector3 direction, BoxCollider c, Vector3 grow)
    {
        float near = 0, far = float.PositiveInfinity;
        for (int a = 0; a < 3; a++)
        {
            float o = origin[a] - c.transform.position[a], h = (c.size[a] + grow[a]) / 2;
            near = Math.Max(near, Math.Min((-h - o) / direction[a], (h - o) / direction[a]));
            far = Math.Min(far, Math.Max((-h - o) / direction[a], (h - o) / direction[a]));
        }
        return near <= far && far > 0 ? near : float.PositiveInfinity;
    }

    static List<BoxCollider> Solid() => Engine.Active<BoxCollider>().Where(c => !c.isTrigger).ToList();

    static bool Free(Component c) => c.GetComponent<Rigidbody>() && !c.GetComponent<Rigidbody>().isKinematic;

    // Within a millimetre.
    static bool Touch(BoxCollider a, BoxCollider b)
    {
        Vector3 d = a.transform.position - b.transform.position;
        return Enumerable.Range(0, 3).All(i => Math.Abs(d[i]) < (a.size[i] + b.size[i]) / 2 + 0.001f);
    }
}
