/*
 * Yields once per frame while the given Animation plays; if it is not playing, the coroutine ends
 * at once.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Helpers
{
    public static class WaitForAnimation
    {
        /// <summary>
        /// Waits while the animation plays.
        /// </summary>
        public static IEnumerator Wait(Animation animation)
        {
            while (animation.isPlaying)
            {
                yield return null;
            }
        }
    }
}
