// Stand-in for the Unity engine (UnityEngine): MonoBehaviour and its coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>A running coroutine: a stack of enumerators, the innermost on top.</summary>
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal double resumeAt;
        internal Coroutine waitingOn;
        internal int steppedFrame = -1;

        internal bool Ready
        {
            get { return Time.frameCount > steppedFrame && (waitingOn == null || waitingOn.done) && Engine.time >= resumeAt - 1e-6; }
        }

        /// <summary>Runs the coroutine up to its next yield.</summary>
        internal void Step()
        {
            steppedFrame = Time.frameCount;
            waitingOn = null;
            resumeAt = 0;
            while (stack.Count > 0 && !done)
            {
                var top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    continue;
                }
                var yielded = top.Current;
                if (yielded is WaitForSeconds)
                {
                    resumeAt = Engine.time + ((WaitForSeconds)yielded).seconds;
                    return;
                }
                if (yielded is Coroutine)
                {
                    var other = (Coroutine)yielded;
                    if (other.done)
                        continue;
                    waitingOn = other;
                    return;
                }
                if (yielded is IEnumerator)
                {
                    stack.Push((IEnumerator)yielded);
                    continue;
                }
                return;
            }
            done = true;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enableSent;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (destroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError(string.Format("Coroutine couldn't be started because the game object '{0}' is inactive!", name));
                return null;
            }
            var coroutine = new Coroutine { owner = this };
            coroutine.stack.Push(routine);
            Engine.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this)
                routine.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (var coroutine in Engine.coroutines)
            {
                if (coroutine.owner == this)
                    coroutine.done = true;
            }
        }

        internal override void Cloned()
        {
            awoken = started = enableSent = false;
        }
    }
}
