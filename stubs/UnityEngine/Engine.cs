// Stand-in for the Unity engine (UnityEngine): the engine's own state and rules, simulated time.
// Awake when a component is added to an active object (or at its first activation), OnEnable/OnDisable with activation,
// Start before the first Update, FixedUpdate every 0.02 s, coroutines after Update and ended when their object is
// deactivated (an animation stops too), scenes swapped at the end of the frame, objects kept across scenes by DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal class SceneData
    {
        public string name;
    }

    internal static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Component> tickers = new List<Component>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<KeyValuePair<double, Action>> timers = new List<KeyValuePair<double, Action>>();
        internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static SceneData activeScene = new SceneData { name = string.Empty };
        internal static SceneData keptScene = new SceneData { name = "DontDestroyOnLoad" };
        internal static string pendingScene;
        internal static bool loading;
        internal static bool running;
        internal static int frame;
        internal static double time;
        internal static double fixedTime;
        static Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();

        internal static IEnumerable<GameObject> Live()
        {
            return objects.ToList();
        }

        internal static List<GameObject> Roots(SceneData scene)
        {
            return objects.Where(o => o.sceneData == scene && o.transform.parent == null).ToList();
        }

        #region Lifecycle

        internal static void Created(GameObject go)
        {
            go.sceneData = activeScene;
            objects.Add(go);
        }

        internal static void Added(Component component)
        {
            var behaviour = component as MonoBehaviour;
            if (behaviour != null)
                behaviours.Add(behaviour);
            if (component is Animation || component is AudioSource)
                tickers.Add(component);
            if (behaviour != null && !loading && component.gameObject.activeInHierarchy)
                Wake(behaviour);
        }

        static void Wake(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            if (behaviour.gameObject.activeInHierarchy && !behaviour.enableSent)
            {
                behaviour.enableSent = true;
                Send(behaviour, "OnEnable");
            }
        }

        static void Activate(GameObject go)
        {
            foreach (var behaviour in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (!go.activeInHierarchy)
                    return;
                Wake(behaviour);
            }
            foreach (var child in go.transform.children.ToList())
            {
                if (child.gameObject.activeSelf && go.activeInHierarchy)
                    Activate(child.gameObject);
            }
        }

        static void Deactivate(GameObject go)
        {
            foreach (var animation in go.components.OfType<Animation>())
                animation.Stop();
            foreach (var behaviour in go.components.OfType<MonoBehaviour>().ToList())
            {
                behaviour.StopAllCoroutines();
                if (behaviour.enableSent)
                {
                    behaviour.enableSent = false;
                    Send(behaviour, "OnDisable");
                }
            }
            foreach (var child in go.transform.children.ToList())
            {
                if (child.gameObject.activeSelf)
                    Deactivate(child.gameObject);
            }
        }

        static void Transition(GameObject go, bool wasActive)
        {
            if (loading)
                return;
            var isActive = go.activeInHierarchy;
            if (!wasActive && isActive)
                Activate(go);
            else if (wasActive && !isActive)
                Deactivate(go);
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.active == value)
                return;
            var wasActive = go.activeInHierarchy;
            go.active = value;
            Transition(go, wasActive);
        }

        internal static void Reparent(Transform t, Transform parent, Action setParent)
        {
            var go = t.gameObject;
            var wasActive = go.activeInHierarchy;
            if (t.parent != null)
                t.parent.children.Remove(t);
            setParent();
            if (parent != null)
            {
                parent.children.Add(t);
                SetScene(go, parent.gameObject.sceneData);
            }
            Transition(go, wasActive);
        }

        static void SetScene(GameObject go, SceneData scene)
        {
            go.sceneData = scene;
            foreach (var child in go.transform.children)
                SetScene(child.gameObject, scene);
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? ((Component)target).gameObject;
            var root = go.transform;
            // A child is kept by moving its whole root tree to the kept scene, whereas Unity warns
            // that DontDestroyOnLoad only works for root GameObjects.
            while (root.parent != null)
                root = root.parent;
            SetScene(root.gameObject, keptScene);
        }

        static void DestroyTree(GameObject go)
        {
            if (go.destroyed)
                return;
            if (go.activeInHierarchy)
                Deactivate(go);
            if (go.transform.parent != null)
                go.transform.parent.children.Remove(go.transform);
            // Every object in the tree is marked destroyed without an OnDestroy message, while
            // Unity sends OnDestroy to behaviours that were awoken. Here only OnDisable reaches
            // them, through Deactivate.
            foreach (var child in go.GetComponentsInChildren<Transform>(true))
            {
                var each = child.gameObject;
                each.destroyed = true;
                objects.Remove(each);
                foreach (var component in each.components)
                {
                    component.destroyed = true;
                    behaviours.Remove(component as MonoBehaviour);
                    tickers.Remove(component);
                }
            }
        }

        #endregion

        #region Instantiate

        internal static Object Instantiate(Object original)
        {
            var component = original as Component;
            var source = original as GameObject ?? (component != null ? component.gameObject : null);
            if (source == null)
            {
                var copy = original.Copy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var wasLoading = loading;
            loading = true;
            var root = CloneTree(source, null, map);
            root.name = source.name + "(Clone)";
            root.sceneData = activeScene;
            foreach (var clone in map.Values.OfType<Component>())
                Remap(clone, map);
            loading = wasLoading;
            if (!loading && root.activeInHierarchy)
                Activate(root);
            return component != null ? map[component] : root;
        }

        static GameObject CloneTree(GameObject source, GameObject parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, active = source.active };
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localScale = source.transform.localScale;
            ((RectTransform)go.transform).sizeDelta = ((RectTransform)source.transform).sizeDelta;
            foreach (var component in source.components.Where(c => !(c is Transform)))
            {
                var copy = (Component)component.Copy();
                go.Attach(copy);
                copy.Cloned();
                map[component] = copy;
                Added(copy);
            }
            if (parent != null)
                go.transform.SetParent(parent.transform, false);
            foreach (var child in source.transform.children)
                CloneTree(child.gameObject, go, map);
            return go;
        }

        /// <summary>Points the copy's references to objects inside the copied hierarchy at their copies.</summary>
        static void Remap(Component clone, Dictionary<Object, Object> map)
        {
            // Only fields holding one Object or an Object array are remapped. A List of objects
            // keeps pointing at the originals, whereas Unity also remaps references in serialized
            // lists.
            for (var type = clone.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var value = field.GetValue(clone);
                    Object mapped;
                    if (value is Object && map.TryGetValue((Object)value, out mapped))
                    {
                        field.SetValue(clone, mapped);
                    }
                    else if (value is Object[])
                    {
                        var array = (Object[])((Object[])value).Clone();
                        for (var i = 0; i < array.Length; i++)
                        {
                            if (array[i] != null && map.TryGetValue(array[i], out mapped))
                                array[i] = mapped;
                        }
                        field.SetValue(clone, array);
                    }
                }
            }
        }

        #endregion

        #region Messages

        static MethodInfo Find(Type type, string message, Type[] parameters)
        {
            var key = type.FullName + ":" + message;
            MethodInfo method;
            if (messages.TryGetValue(key, out method))
                return method;
            for (var t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
            messages[key] = method;
            return method;
        }

        internal static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            var method = Find(behaviour.GetType(), message, args.Select(a => a.GetType()).ToArray());
            if (method == null)
                return;
            try
            {
                var result = method.Invoke(behaviour, args);
                if (result is IEnumerator)
                    behaviour.StartCoroutine((IEnumerator)result);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void SendAll(string message, params object[] args)
        {
            foreach (var behaviour in behaviours.ToList())
            {
                if (behaviour.gameObject.activeInHierarchy)
                    Send(behaviour, message, args);
            }
        }

        #endregion

        #region Frames and scenes

        internal static void After(float seconds, Action action)
        {
            timers.Add(new KeyValuePair<double, Action>(time + seconds, action));
        }

        internal static void Frame()
        {
            frame++;
            time += Time.deltaTime;
            foreach (var behaviour in behaviours.ToList())
            {
                if (behaviour.awoken && !behaviour.started && !behaviour.destroyed && behaviour.isActiveAndEnabled)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            // Catches up with as many fixed steps as elapsed time needs: with 0.02 s steps, a 0.05
            // s frame from zero runs two FixedUpdates and carries 0.01 s. The 1e-6 absorbs
            // rounding drift. There is no cap on steps, unlike Unity, which limits catch-up with
            // Time.maximumDeltaTime.
            while (fixedTime + Time.fixedDeltaTime <= time + 1e-6)
            {
                fixedTime += Time.fixedDeltaTime;
                Each("FixedUpdate");
            }
            Each("Update");
            foreach (var timer in timers.Where(t => t.Key <= time + 1e-6).ToList())
            {
                timers.Remove(timer);
                timer.Value();
            }
            foreach (var coroutine in coroutines.ToList())
            {
                if (!coroutine.done && coroutine.Ready)
                    coroutine.Step();
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var ticker in tickers.ToList())
            {
                if (ticker.gameObject.activeInHierarchy)
                    ticker.Tick();
            }
            Input.keysDown.Clear();
            EndOfFrame();
        }

        static void Each(string message)
        {
            foreach (var behaviour in behaviours.ToList())
            {
                if (behaviour.started && !behaviour.destroyed && behaviour.isActiveAndEnabled)
                    Send(behaviour, message);
            }
        }

        static void EndOfFrame()
        {
            if (pendingScene == null)
                return;
            var scene = pendingScene;
            pendingScene = null;
            foreach (var root in Roots(activeScene))
                DestroyTree(root);
            Load(scene);
        }

        internal static void Load(string scene)
        {
            Action build;
            if (!scenes.TryGetValue(scene, out build))
            {
                Debug.LogError(string.Format("Scene '{0}' couldn't be loaded because it has not been added to the build settings", scene));
                return;
            }
            activeScene = new SceneData { name = scene };
            loading = true;
            try
            {
                build();
            }
            finally
            {
                loading = false;
            }
            foreach (var root in Roots(activeScene))
            {
                if (root.activeInHierarchy)
                    Activate(root);
            }
        }

        #endregion
    }
}
