using System.Collections.Generic;
using UnityEngine;

public static class Rigidbody2DExtension
{
    /// <summary>
    /// Each paused body's velocity, kept until it resumes.
    /// </summary>
    private static Dictionary<Rigidbody2D, Vector3> velocities = new Dictionary<Rigidbody2D, Vector3>();
    private static Vector3 angularVelocity;

    public static void AddExplosionForce(this Rigidbody2D body, float explosionForce, Vector3 explosionPosition, float explosionRadius)
    {
        var dir = (body.transform.position - explosionPosition);
        // Linear falloff: at half the radius the force is halved; at and beyond the radius it is
        // zero.
        var wearoff = Mathf.Max(0, 1 - (dir.magnitude / explosionRadius));
        body.AddForce(dir.normalized * explosionForce * wearoff);
    }

    public static void AddExplosionForce(this Rigidbody2D body, float explosionForce, Vector3 explosionPosition, float explosionRadius,
    float upliftModifier)
    {
        var dir = (body.transform.position - explosionPosition);
        var wearoff = Mathf.Max(0, 1 - (dir.magnitude / explosionRadius));
        var baseForce = dir.normalized*explosionForce*wearoff;
        body.AddForce(baseForce);

        // The uplift falls off with distance as the base force does; a modifier of 0 gives the
        // whole of that force upward.
        var upliftWearoff = 1 - upliftModifier / explosionRadius;
        var upliftForce = Vector2.up * explosionForce * upliftWearoff * wearoff;
        body.AddForce(upliftForce);
    }

    public static void Pause(this Rigidbody2D rb)
    {
        // A second Pause before UnPause keeps the velocity the first one stored.
        if (!velocities.ContainsKey(rb))
        {
            velocities[rb] = rb.velocity;
        }
        // Kinematic bodies ignore forces but keep their velocity, so it is stopped until UnPause.
        rb.isKinematic = true;
        rb.velocity = Vector2.zero;
    }

    public static void UnPause(this Rigidbody2D rb)
    {
        rb.isKinematic = false;
        Vector3 velocity;
        if (velocities.TryGetValue(rb, out velocity))
        {
            rb.velocity = velocity;
            velocities.Remove(rb);
        }
    }
}
