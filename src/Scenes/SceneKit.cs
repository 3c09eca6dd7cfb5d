using Assets.Model.Entities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scenes
{
    /// <summary>
    /// Lays out scene objects as the Unity editor would: named objects, their components, and blank placeholder art.
    /// </summary>
    internal static class SceneKit
    {
        public static GameObject Create(string name, GameObject parent = null, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null)
            {
                // Passing false keeps the new object's local values instead of adjusting them to
                // keep its world position.
                go.transform.SetParent(parent.transform, false);
            }
            // Components are added after this. On an inactive object, Unity defers their Awake
            // until the object is activated.
            go.SetActive(active);
            return go;
        }

        public static T Add<T>(string name, GameObject parent = null) where T : Component
        {
            return Create(name, parent).AddComponent<T>();
        }

        public static Text CreateText(string name, GameObject parent, string text = "")
        {
            var label = Add<Text>(name, parent);
            label.text = text;
            return label;
        }

        public static Button CreateButton(string name, GameObject parent, UnityAction onClick, string label = null)
        {
            var go = Create(name, parent);
            // The Image is the Graphic that receives UI raycasts; without one, the button gets no
            // pointer events.
            go.AddComponent<Image>();
            var button = go.AddComponent<Button>();
            if (onClick != null)
            {
                button.onClick.AddListener(onClick);
            }
            if (label != null)
            {
                CreateText(name + "Label", go, label);
            }
            return button;
        }

        public static void OnPointer(GameObject go, EventTriggerType type, UnityAction action)
        {
            // One EventTrigger is shared. Each call adds an entry, so two calls for the same type
            // run both actions.
            var trigger = go.GetComponent<EventTrigger>();
            if (trigger == null)
            {
                trigger = go.AddComponent<EventTrigger>();
            }
            var entry = new EventTrigger.Entry { eventID = type };
            // The pointer event data is dropped.
            entry.callback.AddListener(data => action());
            trigger.triggers.Add(entry);
        }

        /// <summary>
        /// Blank placeholder art.
        /// </summary>
        public static Sprite Blank(string name)
        {
            // At the default 100 pixels per unit, this is a one-unit square pivoted at its centre.
            return Sprite.Create(new Texture2D(100, 100) { name = name }, new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
        }

        /// <summary>
        /// Silent placeholder sound of the length.
        /// </summary>
        public static AudioSource CreateSound(string name, GameObject parent, float seconds)
        {
            var source = Add<AudioSource>(name, parent);
            // Mono at 44100 Hz: 0.5 s gives 22050 samples. Fractions of a sample are truncated.
            source.clip = AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);
            return source;
        }

        /// <summary>
        /// The scene's background, fitted to the screen's height ratio.
        /// </summary>
        public static void CreateBackground()
        {
            var background = Add<SpriteRenderer>("Background");
            var initializeScene = background.gameObject.AddComponent<InitializeScene>();
            initializeScene.Sprites = new[] { background };
            initializeScene.Images = new Image[0];
        }

        /// <summary>
        /// The dark overlay shown behind the popups: it covers the screen and takes the touches for what is drawn before it.
        /// </summary>
        public static GameObject CreateOverlay(GameObject parent)
        {
            var overlay = Create("Overlay", parent, false);
            var image = overlay.AddComponent<Image>();
            image.color = new Color(0, 0, 0, 0);
            // Sized in screen pixels at creation; later changes in resolution are not followed.
            image.rectTransform.sizeDelta = new Vector2(Screen.width, Screen.height);
            return overlay;
        }

        /// <summary>
        /// A popup behind the overlay given, or else one that holds its own overlay, as its first child.
        /// </summary>
        public static T CreatePopup<T>(string name, GameObject parent, GameObject overlay) where T : PopupBase
        {
            var popup = Add<T>(name, parent);
            // Without an overlay, the popup's own overlay is created before any other child, so it
            // is the first child.
            popup.Overlay = overlay ?? CreateOverlay(popup.gameObject);
            return popup;
        }

        /// <summary>
        /// The popup with a header, an icon, a title, a text and its OK, cancel and (optional) IAP buttons.
        /// </summary>
        public static Popup CreateMessagePopup(string name, GameObject parent, GameObject overlay, bool withIap)
        {
            var popup = CreatePopup<Popup>(name, parent, overlay);
            popup.Header = Add<Image>(name + "Header", popup.gameObject);
            popup.Icon = Add<Image>(name + "Icon", popup.gameObject);
            popup.Title = CreateText(name + "Title", popup.gameObject);
            popup.TextContent = CreateText(name + "Text", popup.gameObject);
            popup.OkBtn = CreateButton(name + "Ok", popup.gameObject, popup.OkClicked, "OK");
            popup.CancelBtn = CreateButton(name + "Cancel", popup.gameObject, popup.CancelClicked, "Cancel");
            // Without IAP, IapBtn stays unset.
            if (withIap)
            {
                popup.IapBtn = CreateButton(name + "Iap", popup.gameObject, popup.IapClicked, "IAP");
            }
            return popup;
        }
    }
}
