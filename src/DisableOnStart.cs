/*
 * Hides its object in Awake, as soon as it is loaded.
 */
using UnityEngine;
using DG.Tweening;

public class DisableOnStart : MonoBehaviour
{
    void Awake()
    {
        gameObject.SetActive(false);
    }
}
