// Stand-in for the Unity player on a phone: the player loop and a finger, for the host and the tests alike.
// Loads the first scene, advances simulated time frame by frame, taps and holds buttons by their object's name
// (pointer down, pointer up, click; a button that is not active and interactable takes no click, nor one drawn before
// an overlay that covers the screen), presses back, pauses, resumes and quits the app, and writes the screen as plain text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Player
    {
        public static bool IsRunning
        {
            get { return Engine.running; }
        }

        public static void Start(string firstScene)
        {
            Engine.running = true;
            Engine.Load(firstScene);
            Frame();
        }

        public static void Frame()
        {
            if (Engine.running)
                Engine.Frame();
        }

        public static void Wait(float seconds)
        {
            for (var i = 0; i < Math.Round(seconds / Time.deltaTime) && Engine.running; i++)
                Engine.Frame();
        }

        /// <summary>The button of that name that a touch reaches; else why none does.</summary>
        static string Find(string name, out GameObject target)
        {
            int covered;
            var drawn = Drawn(out covered);
            var named = drawn.Where(o => o.name == name && (o.GetComponent<Selectable>() != null || o.GetComponent<EventTrigger>() != null)).ToList();
            target = named.FirstOrDefault(o => drawn.IndexOf(o) > covered);
            if (target != null)
                return null;
            return named.Count == 0 ? "nothing named " + name + " to tap" : drawn[covered].name + " covers " + name;
        }

        /// <summary>What is drawn, in order (the later on top), and the index of the last overlay that covers the screen (-1 for none).</summary>
        static List<GameObject> Drawn(out int covered)
        {
            var drawn = new List<GameObject>();
            foreach (var root in Engine.Roots(Engine.keptScene).Concat(Engine.Roots(Engine.activeScene)))
                Walk(root, drawn);
            covered = drawn.FindLastIndex(o => o.GetComponent<Image>() != null &&
                o.GetComponent<Image>().rectTransform.sizeDelta.x >= Screen.width && o.GetComponent<Image>().rectTransform.sizeDelta.y >= Screen.height);
            return drawn;
        }

        static void Pointer(GameObject target, EventTriggerType type)
        {
            var trigger = target.GetComponent<EventTrigger>();
            if (trigger != null && target.activeInHierarchy)
                Guard(() => trigger.Raise(type));
        }

        static string Release(GameObject target, string name)
        {
            Pointer(target, EventTriggerType.PointerUp);
            var selectable = target.GetComponent<Selectable>();
            string result = null;
            if (selectable != null && selectable.interactable && target.activeInHierarchy)
                Guard(selectable.Click);
            else if (target.GetComponent<EventTrigger>() == null)
                result = name + " is not interactable";
            Frame();
            return result;
        }

        /// <summary>Press and release; returns why nothing was clicked, or null.</summary>
        public static string Tap(string name)
        {
            GameObject target;
            var missed = Find(name, out target);
            if (target == null)
                return missed;
            Pointer(target, EventTriggerType.PointerDown);
            return Release(target, name);
        }

        public static string Hold(string name, float seconds)
        {
            GameObject target;
            var missed = Find(name, out target);
            if (target == null)
                return missed;
            Pointer(target, EventTriggerType.PointerDown);
            Wait(seconds);
            return Release(target, name);
        }

        public static void Back()
        {
            Input.keysDown.Add(KeyCode.Escape);
            Frame();
        }

        /// <summary>The app leaves the screen (paused) or comes back to it, as Android tells Unity.</summary>
        public static void Pause(bool paused)
        {
            if (paused)
            {
                Engine.SendAll("OnApplicationFocus", false);
                Engine.SendAll("OnApplicationPause", true);
            }
            else
            {
                Engine.SendAll("OnApplicationPause", false);
                Engine.SendAll("OnApplicationFocus", true);
            }
            Frame();
        }

        public static void Quit()
        {
            Application.Quit();
        }

        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// The active scene; each active text as "name: text" (an image as "name: [sprite]"); the sprites: a window (an
        /// object with a SpriteMask) as "name: [sprite] ...", those of its children inside the mask, top to bottom; the
        /// other objects with sprites by the sprite each shows on top, as "names: [sprite]"; and the buttons that can be tapped.
        /// </summary>
        public static string ScreenText()
        {
            var screen = new StringBuilder("scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "\n");
            int covered;
            var shown = Drawn(out covered);
            foreach (var go in shown)
            {
                var text = go.GetComponent<Text>();
                var image = go.GetComponent<Image>();
                if (text != null && !string.IsNullOrEmpty(text.text.Trim('\n')))
                    screen.AppendLine("  " + go.name + ": " + text.text.Trim('\n').Replace("\n", " / "));
                else if (image != null && image.sprite != null)
                    screen.AppendLine("  " + go.name + ": [" + image.sprite.name + "]");
            }
            var sprites = shown.Select(o => o.GetComponent<SpriteRenderer>()).Where(r => r != null && r.sprite != null && r.color.a > 0 && r.transform.parent != null)
                .GroupBy(r => r.transform.parent.gameObject);
            Func<SpriteRenderer, string> name = r => "[" + r.sprite.name.Replace("(Clone)", string.Empty) + "]";
            var unmasked = new List<IGrouping<GameObject, SpriteRenderer>>();
            foreach (var group in sprites)
            {
                var mask = group.Key.GetComponentInChildren<SpriteMask>();
                if (mask == null)
                    unmasked.Add(group);
                else
                    screen.AppendLine("  " + group.Key.name + ": " + string.Join(" ", group.Where(mask.Shows).OrderByDescending(r => r.transform.localPosition.y).Select(name)));
            }
            foreach (var top in unmasked.GroupBy(g => name(g.OrderByDescending(r => r.sortingOrder).First())))
                screen.AppendLine("  " + string.Join(" ", top.Select(g => g.Key.name)) + ": " + top.Key);
            var buttons = shown.Skip(covered + 1).Where(o => o.GetComponent<Selectable>() != null ? o.GetComponent<Selectable>().interactable : o.GetComponent<EventTrigger>() != null);
            screen.AppendLine("tap: " + string.Join(" ", buttons.Select(o => "[" + o.name + "]")));
            return screen.ToString();
        }

        static void Walk(GameObject go, List<GameObject> shown)
        {
            if (!go.activeSelf)
                return;
            shown.Add(go);
            foreach (var child in go.transform.children)
                Walk(child.gameObject, shown);
        }
    }
}
