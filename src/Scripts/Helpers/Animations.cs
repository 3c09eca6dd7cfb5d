/*
 * Builds legacy scale clips for popups. The open clip grows a transform from zero to a given scale
 * and the close clip shrinks it back, each over 0.3 seconds with the same three per-axis curves.
 */
using UnityEngine;

namespace Assets.Helpers
{
    /// <summary>
    /// Legacy animation clips for the popups.
    /// </summary>
    public static class Animations
    {
        private const float Length = 0.3f;

        /// <summary>
        /// Scales from nothing to the scale.
        /// </summary>
        public static AnimationClip CreateScaleOpenAnimation(Vector3 scale)
        {
            return CreateScaleAnimation(Vector3.zero, scale);
        }

        /// <summary>
        /// Scales from the scale to nothing.
        /// </summary>
        public static AnimationClip CreateScaleCloseAnimation(Vector3 scale)
        {
            return CreateScaleAnimation(scale, Vector3.zero);
        }

        private static AnimationClip CreateScaleAnimation(Vector3 from, Vector3 to)
        {
            var clip = new AnimationClip();
            // Legacy clips are the kind the Animation component plays, and an Animation is what
            // WaitForAnimation waits on.
            clip.legacy = true;
            // An empty path binds the curve to the object playing the clip; each axis gets a key
            // with its start value at time 0 and one with its end value at Length.
            clip.SetCurve(string.Empty, typeof(Transform), "localScale.x", new AnimationCurve(new Keyframe(0, from.x), new Keyframe(Length, to.x)));
            clip.SetCurve(string.Empty, typeof(Transform), "localScale.y", new AnimationCurve(new Keyframe(0, from.y), new Keyframe(Length, to.y)));
            clip.SetCurve(string.Empty, typeof(Transform), "localScale.z", new AnimationCurve(new Keyframe(0, from.z), new Keyframe(Length, to.z)));
            return clip;
        }
    }
}
