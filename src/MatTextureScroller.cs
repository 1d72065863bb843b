/*
 * Scrolls the renderer's main texture offset each frame by AnimationSpeed times each axis
 * multiplier, wrapped with % 1. Scrolling runs only when PlayOnWakeup was set at Start.
 */
using UnityEngine;

public class MatTextureScroller : MonoBehaviour
{
    public float AnimationSpeed;
    public float xMultiplier;
    public float yMultiplier;

    public bool PlayOnWakeup;

    private Renderer _renderer;

    private bool _isEnabled;

    void Start()
    {
        _renderer = gameObject.GetComponent<Renderer>();
        if (PlayOnWakeup)
        {
            _isEnabled = true;
        }
    }

    void Update()
    {
        if (_isEnabled)
        {
            // Example: speed 0.5 and xMultiplier 1 at 60 fps adds about 0.0083 per frame, so x
            // wraps about every two seconds.
            _renderer.sharedMaterial.mainTextureOffset = new Vector2((_renderer.material.mainTextureOffset.x + AnimationSpeed * Time.deltaTime * xMultiplier) % 1, (_renderer.material.mainTextureOffset.y + AnimationSpeed * Time.deltaTime * yMultiplier) % 1);
        }
    }
     
}
