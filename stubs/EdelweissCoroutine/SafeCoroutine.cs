// Stand-in for Edelweiss.Coroutine: StartSafeCoroutine over the engine's StartCoroutine.
using System.Collections;
using UnityEngine;

namespace Edelweiss.Coroutine
{
    /// <summary>Handle of a coroutine started with StartSafeCoroutine.</summary>
    public class SafeCoroutine
    {
        internal SafeCoroutine()
        {
        }
    }

    public static class SafeCoroutineExtensions
    {
        /// <summary>Runs the routine as an ordinary coroutine of the behaviour.</summary>
        public static SafeCoroutine StartSafeCoroutine(this MonoBehaviour behaviour, IEnumerator routine)
        {
            behaviour.StartCoroutine(routine);
            return new SafeCoroutine();
        }
    }
}
