// Stand-in for DOTween's DOTween class: keeps the live tweens and advances them once a frame.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        private static readonly List<Tween> Tweens = new List<Tween>();
        private static DOTweenComponent Driver;

        /// <summary>Kills every tween; no callback runs.</summary>
        public static void Clear()
        {
            foreach (Tween t in Tweens)
            {
                t.Kill();
            }
            Tweens.Clear();
        }

        /// <summary>Registers a new tween; the first one makes the hidden driver object.</summary>
        internal static void Add(Tween t)
        {
            if (Driver == null)
            {
                GameObject go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                Driver = go.AddComponent<DOTweenComponent>();
            }
            Tweens.Add(t);
        }

        /// <summary>Kills the tweens of one target, jumping them to their end first when complete is true.</summary>
        internal static void Kill(Object target, bool complete)
        {
            foreach (Tween t in Tweens.ToArray())
            {
                if (t.Target == target)
                {
                    t.Kill(complete);
                }
            }
        }

        /// <summary>Steps a snapshot of the tweens, so callbacks may add or kill tweens meanwhile.</summary>
        internal static void Update(float deltaTime)
        {
            foreach (Tween t in Tweens.ToArray())
            {
                t.Step(deltaTime);
            }
            Tweens.RemoveAll(t => !t.Active);
        }
    }

    /// <summary>The hidden behaviour whose Update drives every tween by the scaled frame time.</summary>
    internal class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Update(Time.deltaTime);
        }
    }
}
