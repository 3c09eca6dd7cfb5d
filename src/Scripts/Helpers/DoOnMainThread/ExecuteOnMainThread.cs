/*
 * Lets other threads hand work to Unity's main thread. Enqueue adds an action to a static locked
 * queue, and each frame Update drains it in the order the actions were queued.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Helpers.DoOnMainThread
{
    /// <summary>
    /// Runs on the main thread, each frame, the actions other threads (the ad network's callbacks) queue.
    /// </summary>
    public class ExecuteOnMainThread : MonoBehaviour
    {
        private static Queue<Action> _actions = new Queue<Action>();

        public static void Enqueue(Action action)
        {
            lock (_actions)
            {
                _actions.Enqueue(action);
            }
        }

        void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        void Update()
        {
            while (true)
            {
                Action action;
                lock (_actions)
                {
                    if (_actions.Count == 0)
                    {
                        return;
                    }
                    action = _actions.Dequeue();
                }
                // The action runs outside the lock so queuing threads never wait on it; actions it
                // enqueues still run this frame.
                action();
            }
        }
    }
}
