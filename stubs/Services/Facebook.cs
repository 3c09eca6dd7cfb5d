// Stand-ins for the Facebook SDK (Facebook.Unity) and the Supersonic SDK: their calls are printed and kept.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        /// <summary>Stand-in: the calls made, in order.</summary>
        public static List<string> Calls = new List<string>();

        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            // Init ignores onHideUnity and authResponse and finishes within this call, whereas the
            // Facebook SDK initialises asynchronously and calls onInitComplete later.
            Record("Init");
            IsInitialized = true;
            if (onInitComplete != null)
                onInitComplete();
        }

        public static void ActivateApp()
        {
            Record("ActivateApp");
        }

        static void Record(string call)
        {
            Calls.Add(call);
            Console.WriteLine("facebook: " + call);
        }
    }
}

public class Supersonic
{
    static SupersonicAgent _agent = new SupersonicAgent();

    /// <summary>Stand-in: the calls made, in order.</summary>
    public static List<string> Calls = new List<string>();

    public static SupersonicAgent Agent
    {
        get { return _agent; }
    }
}

public class SupersonicAgent
{
    void Record(string call)
    {
        Supersonic.Calls.Add(call);
        Console.WriteLine("supersonic: " + call);
    }

    public void start()
    {
        Record("start");
    }

    public void reportAppStarted()
    {
        Record("reportAppStarted");
    }

    public void onPause()
    {
        Record("onPause");
    }

    public void onResume()
    {
        Record("onResume");
    }
}
