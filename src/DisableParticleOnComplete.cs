/*
 * Deactivates its object once its ParticleSystem has no live particles; an object without a
 * ParticleSystem is never deactivated.
 */
using UnityEngine;

public class DisableParticleOnComplete : MonoBehaviour
{
    private ParticleSystem _particleSystem;

    private void Start()
    {
        _particleSystem = GetComponent<ParticleSystem>();
    }

    private void Update()
    {
        if (_particleSystem && !_particleSystem.IsAlive())
        {
            gameObject.SetActive(false);
        }
    }
}
