using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Small shared helpers: colours, ray casts, percentages, random picks and dates. Every random
/// value comes from UnityEngine.Random, so its seed drives them all.
/// </summary>
public static class UnityHelper
{
    #region Members

    private static readonly RaycastHit2D[] _raycastHits = new RaycastHit2D[16];

    #endregion

    #region Colours

    /// <summary>
    /// Reads a colour written as "RRGGBBAA", e.g. "FFACACFF".
    /// </summary>
    public static Color ConvertHexToColor(string hex)
    {
        byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
        byte a = byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber);
        return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
    }

    #endregion

    #region Physics

    /// <summary>
    /// Casts a ray against the colliders of one layer and returns the first object hit that
    /// carries the tag, or null. A zero direction tests the origin point only.
    /// </summary>
    public static GameObject FindEntityRayCastNonAlloc(Vector2 origin, Vector2 direction, float distance, string layerName, string tag)
    {
        int count = Physics2D.RaycastNonAlloc(origin, direction, _raycastHits, distance, 1 << LayerMask.NameToLayer(layerName));
        for (int i = 0; i < count; i++)
        {
            Collider2D collider = _raycastHits[i].collider;
            if (collider != null && collider.gameObject.CompareTag(tag))
            {
                return collider.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// The world point of the main camera that lies under a UI element seen by the UI camera.
    /// </summary>
    public static Vector3 GetWorldPositionFromCanvas(Camera uiCamera, Camera mainCamera, Transform uiTransform)
    {
        return mainCamera.ScreenToWorldPoint(uiCamera.WorldToScreenPoint(uiTransform.position));
    }

    #endregion

    #region Numbers

    /// <summary>
    /// Percent of a number, e.g. (1, 20) gives 0.2 and (5000, 10) gives 500.
    /// </summary>
    public static float GetPercentageOfNumber(float number, float percent)
    {
        return number * percent / 100f;
    }

    /// <summary>
    /// The whole percent that part is of whole, rounded down, e.g. (19, 243) gives 7.
    /// </summary>
    public static int GetPercentageOfTwoNumbers(int part, int whole)
    {
        return (int)((long)part * 100 / whole);
    }

    #endregion

    #region Random

    /// <summary>
    /// A random whole number from min to max, both included.
    /// </summary>
    public static int RandomRollInclusive(int min, int max)
    {
        return Random.Range(min, max + 1);
    }

    /// <summary>
    /// True with the given chance in percent: 0 never, 100 always.
    /// </summary>
    public static bool RollRandomChance(int percent)
    {
        return Random.Range(0, 100) < percent;
    }

    /// <summary>
    /// A random item of the list, or the type's default when the list is empty.
    /// </summary>
    public static T GetRandomItemFromList<T>(this List<T> list)
    {
        if (list.Count == 0)
        {
            return default(T);
        }
        return list[Random.Range(0, list.Count)];
    }

    /// <summary>
    /// Up to count items of the list in random order, each place in the list picked at most once.
    /// </summary>
    public static List<T> GetRandomItemsFromList<T>(this List<T> list, int count)
    {
        var pool = new List<T>(list);
        var picked = new List<T>();
        while (picked.Count < count && pool.Count > 0)
        {
            int index = Random.Range(0, pool.Count);
            picked.Add(pool[index]);
            pool.RemoveAt(index);
        }
        return picked;
    }

    #endregion

    #region Dates

    /// <summary>
    /// This week's ISO 8601 number (1 to 53, weeks start on Monday).
    /// </summary>
    public static int GetWeekOfYear()
    {
        return ISOWeek.GetWeekOfYear(DateTime.Now);
    }

    #endregion
}
