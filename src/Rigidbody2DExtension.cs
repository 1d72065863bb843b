using UnityEngine;

public static class Rigidbody2DExtension
{
    /// <summary>
    /// Shared by every body: a second Pause overwrites the stored velocity, so all bodies resume
    /// with the last one paused.
    /// </summary>
    private static Vector3 velocity;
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
        velocity = rb.velocity;
        // Kinematic bodies ignore forces, which freezes them until UnPause.
        rb.isKinematic = true;
    }

    public static void UnPause(this Rigidbody2D rb)
    {
        rb.isKinematic = false;
        rb.velocity = velocity;
    }
}
