// Stand-in for Energy Bar Toolkit: the EnergyBar component's value (no drawing).
using UnityEngine;

/// <summary>A bar whose fill is valueCurrent in 0..100; ValueF is the same value as 0..1.</summary>
public class EnergyBar : MonoBehaviour
{
    public int valueCurrent;

    public float ValueF
    {
        get { return valueCurrent / 100f; }
        set { valueCurrent = Mathf.Clamp(Mathf.RoundToInt(value * 100f), 0, 100); }
    }
}
