// Stand-in for the Unity engine (UnityEngine): Input (mouse button 0 and keys set by EngineHost; no touches), Touch, TouchPhase, KeyCode. Not the engine: no rendering, audio or physics simulation.
using System;

namespace UnityEngine
{
    public static class Input
    {
        public static Vector3 mousePosition => EngineHost.mouse;
        /// <summary>
        /// Only button 0 ever reads held here, unlike Unity, which also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && EngineHost.mouseHeld;
        public static bool GetMouseButtonDown(int button) => button == 0 && EngineHost.mouseHeld && !EngineHost.mouseWasHeld;
        public static bool GetMouseButtonUp(int button) => button == 0 && !EngineHost.mouseHeld && EngineHost.mouseWasHeld;
        /// <summary>
        /// Always zero here; Unity counts current touches.
        /// </summary>
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
        public static bool GetKey(KeyCode key) => EngineHost.keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => EngineHost.keys.Contains(key) && !EngineHost.keysBefore.Contains(key);
    }

    public struct Touch
    {
        public TouchPhase phase;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Mouse0 = 323, Mouse1, Mouse2
    }
}
