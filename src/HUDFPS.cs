using System;
using DG.Tweening;
using UnityEngine;

public class HUDFPS : MonoBehaviour
{
    public float updateInterval = 0.5F;

    private float accum = 0; // FPS accumulated over the interval
    private int frames = 0; // Frames drawn over the interval
    private float timeleft; // Left time for current interval
    private string text;

    void Start()
    {
        timeleft = updateInterval;
    }

    void Update()
    {
        if (!Reg.Instance.EnableFPSDisplay)
        {
            return;
        }

        timeleft -= Time.deltaTime;
        // Adds instantaneous fps scaled by timeScale, so slow motion lowers the reading.
        accum += Time.timeScale/Time.deltaTime;
        ++frames;

        // Interval ended - update GUI text and start new interval
        if (timeleft <= 0.0)
        {
            // The mean of per-frame fps over the interval; for example 30 frames summing 1800
            // gives 60.00 FPS.
            float fps = accum / frames;
            text = System.String.Format("{0:F2} FPS", fps);

            timeleft = updateInterval;
            accum = 0.0F;
            frames = 0;
        }
    }

    void OnGUI()
    {
        if (!Reg.Instance.EnableFPSDisplay)
        {
            return;
        }

        // Shows nothing until the first interval ends and sets the text.
        GUILayout.Label(text);
    }
}
