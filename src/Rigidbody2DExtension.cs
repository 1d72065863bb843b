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
        // Linear falloff: at half the radius the force is halved; beyond the radius it turns
        // negative and pulls inward.
        var wearoff = 1 - (dir.magnitude / explosionRadius);
        body.AddForce(dir.normalized * explosionForce * wearoff);
    }

    public static void AddExplosionForce(this Rigidbody2D body, float explosionForce, Vector3 explosionPosition, float explosionRadius,
    float upliftModifier)
    {
        var dir = (body.transform.position - explosionPosition);
        var wearoff = 1 - (dir.magnitude / explosionRadius);
        var baseForce = dir.normalized*explosionForce*wearoff;
        body.AddForce(baseForce);

        // The uplift does not depend on distance; a modifier of 0 gives the full force upward.
        var upliftWearoff = 1 - upliftModifier / explosionRadius;
        var upliftForce = Vector2.up * explosionForce * upliftWearoff;
        body.AddForce(upliftForce);
    }

    public static void Pause(this Rigidbody2D rb)
    {
        velocities[rb] = rb.velocity;
        // Kinematic bodies ignore forces, which freezes them until UnPause.
        rb.isKinematic = true;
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
