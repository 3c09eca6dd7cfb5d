// Stand-in for Unity's UI, events, event systems and scene management (UnityEngine.UI, UnityEngine.Events,
// UnityEngine.EventSystems, UnityEngine.SceneManagement). Nothing is drawn; the player loop (Player) reads the texts
// and taps the buttons. Scenes are plain methods registered by name by whoever builds them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            _listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (var listener in _listeners.ToList())
                listener();
        }
    }

    public class UnityEvent<T0>
    {
        List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            _listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (var listener in _listeners.ToList())
                listener(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    using UnityEngine.Events;

    public class BaseEventData
    {
    }

    public enum EventTriggerType
    {
        PointerDown = 2,
        PointerUp = 3
    }

    public class EventTrigger : Behaviour
    {
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        internal void Raise(EventTriggerType type)
        {
            foreach (var entry in triggers.Where(e => e.eventID == type).ToList())
                entry.callback.Invoke(new BaseEventData());
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }
    }

    public class Text : Graphic
    {
        public string text = string.Empty;

        /// <summary>Stand-in: a 14-point font's width and height.</summary>
        public float preferredWidth
        {
            get { return text.Split('\n').Max(l => l.Length) * 8.4f; }
        }

        public float preferredHeight
        {
            get { return text.Split('\n').Length * 16.8f; }
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public struct SpriteState
    {
        public Sprite pressedSprite;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        public SpriteState spriteState;

        internal virtual void Click()
        {
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>
        /// Invokes onClick without checking interactable or whether the object is active, unlike
        /// Unity's Button, which responds to a click only while active and interactable.
        /// </summary>
        internal override void Click()
        {
            onClick.Invoke();
        }

        internal override void Cloned()
        {
            onClick = new ButtonClickedEvent();
        }
    }

    /// <summary>
    /// Click is not overridden, so a tap does nothing to a Toggle in this stub, unlike Unity, where
    /// a click flips isOn and raises onValueChanged.
    /// </summary>
    public class Toggle : Selectable
    {
    }

    public class GridLayoutGroup : Behaviour
    {
        public Vector2 cellSize = new Vector2(100, 100);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly SceneData _data;

        internal Scene(SceneData data)
        {
            _data = data;
        }

        public string name
        {
            get { return _data == null ? null : _data.name; }
        }

        public GameObject[] GetRootGameObjects()
        {
            return Engine.Roots(_data).ToArray();
        }
    }

    public static class SceneManager
    {
        /// <summary>Stand-in: a scene is the method that builds it, registered under its name.</summary>
        public static void Register(string sceneName, Action build)
        {
            Engine.scenes[sceneName] = build;
        }

        /// <summary>The scene is swapped at the end of the frame.</summary>
        public static void LoadScene(string sceneName)
        {
            Engine.pendingScene = sceneName;
        }

        public static Scene GetActiveScene()
        {
            return new Scene(Engine.activeScene);
        }
    }
}
