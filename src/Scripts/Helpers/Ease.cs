using System;
using System.Collections;
using UnityEngine;

namespace Assets.Helpers
{
    /// <summary>
    /// Eases a value from one number to another over time, on a behaviour's coroutine.
    /// </summary>
    public static class Ease
    {
        public enum Type
        {
            Sinerp
        }

        public static Coroutine Go(this MonoBehaviour behaviour, float from, float to, float duration, Action<float> update, Action complete, Type type)
        {
            return behaviour.StartCoroutine(Run(from, to, duration, update, complete, type));
        }

        private static IEnumerator Run(float from, float to, float duration, Action<float> update, Action complete, Type type)
        {
            for (float time = 0; time < duration; time += Time.deltaTime)
            {
                update(Value(from, to, time / duration, type));
                yield return null;
            }
            update(to);
            if (complete != null)
            {
                complete();
            }
        }

        private static float Value(float from, float to, float progress, Type type)
        {
            // Sinerp: fast at first, slowing down at the end
            return Mathf.Lerp(from, to, Mathf.Sin(progress * Mathf.PI * 0.5f));
        }
    }
}
