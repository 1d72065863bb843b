// Stand-in for DOTween (DG.Tweening): the static entry points and the updater that moves every tween each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum LogBehaviour
    {
        Verbose
    }

    /// <summary>
    /// Creates and controls tweens. Tweens advance on Time.deltaTime from a DontDestroyOnLoad
    /// behaviour made on first use (and made again if the host destroyed it, which also drops
    /// the tweens of the destroyed world).
    /// </summary>
    public static class DOTween
    {
        private static readonly List<Tween> _tweens = new List<Tween>();
        private static TweenUpdater _updater;

        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null)
        {
        }

        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity)
        {
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        public static Tween To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return Shortcuts.Float(null, duration, getter, setter, endValue);
        }

        public static Tween To(Func<int> getter, Action<int> setter, int endValue, float duration)
        {
            return Shortcuts.Run(null, duration, getter, setter, endValue,
                (a, b, k) => (int)Math.Round(a + (b - a) * (double)k), (a, b) => a + b);
        }

        public static void PauseAll()
        {
            foreach (Tween t in Live.ToArray())
            {
                t.Pause();
            }
        }

        /// <summary>The tweens that are not playing, or null when there are none.</summary>
        public static List<Tween> PausedTweens()
        {
            List<Tween> paused = Live.FindAll(t => !t.killed && !t.playing);
            return paused.Count > 0 ? paused : null;
        }

        public static void KillAll(bool complete = false)
        {
            foreach (Tween t in Live.ToArray())
            {
                t.DoKill(complete);
            }
        }

        /// <summary>Kills (DOKill) the tweens of one target.</summary>
        internal static void KillTarget(UnityEngine.Object target, bool complete)
        {
            foreach (Tween t in Live.ToArray())
            {
                if (ReferenceEquals(t.target, target))
                {
                    t.DoKill(complete);
                }
            }
        }

        /// <summary>Restarts (DORestart) the tweens of one target.</summary>
        internal static void RestartTarget(UnityEngine.Object target, bool includeDelay)
        {
            foreach (Tween t in Live.ToArray())
            {
                if (ReferenceEquals(t.target, target))
                {
                    t.DoRestart(includeDelay);
                }
            }
        }

        /// <summary>The tweens not in a sequence; emptied if the updater was destroyed by the host.</summary>
        private static List<Tween> Live
        {
            get
            {
                if (!ReferenceEquals(_updater, null) && _updater == null)
                {
                    _tweens.Clear();
                    _updater = null;
                }
                return _tweens;
            }
        }

        internal static void Register(Tween tween)
        {
            List<Tween> live = Live;
            if (ReferenceEquals(_updater, null))
            {
                var host = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(host);
                _updater = host.AddComponent<TweenUpdater>();
            }
            live.Add(tween);
        }

        internal static void Unregister(Tween tween)
        {
            _tweens.Remove(tween);
        }

        /// <summary>One frame for every playing tween. A tween whose own code throws is reported and killed.</summary>
        internal static void Step(float deltaTime)
        {
            foreach (Tween t in _tweens.ToArray())
            {
                if (t.killed || !t.playing)
                {
                    continue;
                }
                EngineHost.Call(() =>
                {
                    try
                    {
                        t.Tick(deltaTime);
                    }
                    catch
                    {
                        t.DoKill(false);
                        throw;
                    }
                });
            }
            _tweens.RemoveAll(t => t.killed);
        }

        /// <summary>Runs a game callback guarded, so an exception in it cannot stop the tweens.</summary>
        internal static void Fire(Action callback)
        {
            if (callback != null)
            {
                EngineHost.Call(callback);
            }
        }

        /// <summary>The eased fraction for fraction x of the time; Linear for eases not listed.</summary>
        internal static float Evaluate(Ease ease, float x)
        {
            if (x <= 0f)
            {
                return 0f;
            }
            if (x >= 1f)
            {
                return 1f;
            }
            switch (ease)
            {
                case Ease.InOutQuad:
                    return x < 0.5f ? 2f * x * x : 1f - 2f * (1f - x) * (1f - x);
                case Ease.OutQuart:
                    float u = 1f - x;
                    return 1f - u * u * u * u;
                case Ease.OutBounce:
                    return Bounce(x);
                case Ease.InOutBounce:
                    return x < 0.5f ? (1f - Bounce(1f - 2f * x)) / 2f : (1f + Bounce(2f * x - 1f)) / 2f;
                default:
                    return x;
            }
        }

        /// <summary>A dropped ball: one fall, then three ever smaller hops that end at 1.</summary>
        private static float Bounce(float x)
        {
            const float k = 7.5625f;
            const float d = 2.75f;
            if (x < 1f / d)
            {
                return k * x * x;
            }
            if (x < 2f / d)
            {
                x -= 1.5f / d;
                return k * x * x + 0.75f;
            }
            if (x < 2.5f / d)
            {
                x -= 2.25f / d;
                return k * x * x + 0.9375f;
            }
            x -= 2.625f / d;
            return k * x * x + 0.984375f;
        }
    }

    /// <summary>Moves the tweens each frame.</summary>
    internal sealed class TweenUpdater : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Step(Time.deltaTime);
        }
    }
}
