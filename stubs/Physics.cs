// Stand-in for Unity's physics (UnityEngine.PhysicsModule): axis-aligned box colliders, ray casts against them, and
// rigid bodies that fall under gravity, stop where they cross a box and tell their scripts of the collision.
using System;
using System.Linq;

namespace UnityEngine;

public enum RigidbodyInterpolation
{
    None,
    Interpolate
}

public enum ForceMode
{
    Force,
    Impulse
}

public class BoxCollider : Component
{
    public Vector3 center;
    public Vector3 size = Vector3.one;
}

public class Collision
{
    public BoxCollider collider { get; internal set; }
    public GameObject gameObject => collider.gameObject;
}

public class Rigidbody : Component
{
    public float mass = 1;
    public bool isKinematic;
    public RigidbodyInterpolation interpolation;
    public Vector3 velocity;

    /// <summary>
    /// The mode is ignored, so every force acts as an impulse, unlike Unity, where ForceMode.Force
    /// also scales the change by the physics time step.
    /// </summary>
    public void AddForce(Vector3 force, ForceMode mode)
    {
        velocity += force / mass;
    }
}

public static class Physics
{
    public static Vector3 gravity = new Vector3(0, -9.81f, 0);

    public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Cast(ray, out hitInfo, float.PositiveInfinity, -1, null);

    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) => Cast(ray, out hitInfo, maxDistance, layerMask, null);

    private static bool Cast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask, GameObject skip)
    {
        hit = default;
        foreach (var box in Host.Live<BoxCollider>().Where(b => (layerMask & 1 << b.gameObject.layer) != 0 && b.gameObject != skip))
        {
            var center = box.transform.position + box.center;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            var axis = 0;
            for (var i = 0; i < 3; i++)
            {
                float o = ray.origin[i] - center[i], d = ray.direction[i], half = box.size[i] / 2;
                if (Math.Abs(d) < 1e-9f)
                {
                    far = Math.Abs(o) > half ? float.NegativeInfinity : far;
                    continue;
                }

                float t1 = (-half - o) / d, t2 = (half - o) / d;
                if (Math.Min(t1, t2) > near)
                {
                    near = Math.Min(t1, t2);
                    axis = i;
                }

                far = Math.Min(far, Math.Max(t1, t2));
            }

            if (near > far || near < 0 || near > maxDistance)
            {
                continue;
            }

            maxDistance = near;
            var normal = Vector3.zero;
            normal[axis] = -Math.Sign(ray.direction[axis]);
            hit = new RaycastHit { point = ray.GetPoint(near), normal = normal, collider = box };
        }

        return hit.collider != null;
    }

    internal static void Step()
    {
        var dt = Time.deltaTime;
        foreach (var body in Host.Live<Rigidbody>().Where(b => !b.isKinematic))
        {
            var from = body.transform.position;
            var move = body.velocity * dt + gravity * (dt * dt / 2);
            body.velocity += gravity * dt;
            if (!Cast(new Ray(from, move), out var hit, move.magnitude, -1, body.gameObject))
            {
                body.transform.position = from + move;
                continue;
            }

            body.transform.position = hit.point;
            body.velocity = Vector3.zero;
            // Only the moving body's scripts are told of the collision, unlike Unity, which also
            // sends OnCollisionEnter to the scripts on the object that was hit.
            Host.Send(body.gameObject, "OnCollisionEnter", new Collision { collider = hit.collider });
        }
    }
}
