// Stand-in for Dweiss' Rigidbody trajectory helper: points of a flight under gravity.
using UnityEngine;

namespace Dweiss;

public static class RigidbodyExtensions
{
    public static Vector3[] CalculateMovement(this Rigidbody rb, Vector3 offset, int steps, float time, Vector3 velocity)
    {
        var start = rb.transform.position + offset;
        var points = new Vector3[steps];
        for (var i = 0; i < steps; i++)
        {
            var t = time * (i + 1) / steps;
            points[i] = start + velocity * t + Physics.gravity * (t * t / 2);
        }

        return points;
    }
}
