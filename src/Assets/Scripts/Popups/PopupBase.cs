/*
 * Base for animated popups. Init, run once from Awake, hides the object, attaches an Animation
 * with Open and Close scale clips built from the designed scale, then shrinks the object to zero
 * so it starts invisible. Open and Close are coroutines that play those clips and can fade a
 * shared Overlay image; a private transition flag makes any Open or Close requested mid-animation
 * return without effect. OnClose only raises OnCloseEvent, leaving the owner to call Close, as
 * MenuNode does for its sub-popups.
 */
using System;
using System.Collections;
using Assets.Config;
using Assets.Helpers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Model.Entities
{
    public class PopupBase : MonoBehaviour
    {
        /// <summary>
        /// Lets Init run its setup once even if it is called again after Awake.
        /// </summary>
        private bool _initialized;
        private bool _transitioning;

        public GameObject Overlay;

        #region Monobehaviour methods
        public event System.EventHandler OnCloseEvent;
        protected virtual void Awake()
        {
            // init on awake
            Init();
        }

        public void Init()
        {
            if (!_initialized)
            {
                _initialized = true;
                // hide popup by default
                gameObject.SetActive(false);

                // Clips are built from the scale the object has before it is zeroed below, so they
                // animate to and from that designed size.
                var anim = gameObject.AddComponent<Animation>();
                anim.playAutomatically = false;

                anim.AddClip(Animations.CreateScaleOpenAnimation(gameObject.transform.localScale), "Open");
                anim.AddClip(Animations.CreateScaleCloseAnimation(gameObject.transform.localScale), "Close");

                // scale object to 0
                gameObject.transform.localScale = new Vector3(0, 0, 0);
            }
        }

        public virtual IEnumerator Open(bool showOverlay = true)
        {
            // A call made during another transition completes immediately without opening, so a
            // caller waiting on it resumes with the popup still closed.
            if (!_transitioning)
            {
                _transitioning = true;

                gameObject.SetActive(true);

                if (showOverlay)
                    Overlay.SetActive(true);

                var anim = gameObject.GetComponent<Animation>();

                // stop current animaions if playing
                if (anim.isPlaying)
                    anim.Stop();

                // play the open animation
                anim.Play("Open");

                // The overlay alpha rises and is pinned at 0.4 by the completion callback; Overlay
                // must be assigned whenever showOverlay is true.
                if (showOverlay)
                    Ease.Go(this, 0, 0.4f, 0.25f, (f) =>
                    {
                        Overlay.GetComponent<Image>().color = new Color(0, 0, 0, f);
                    }, () =>
                    {
                        Overlay.GetComponent<Image>().color = new Color(0, 0, 0, 0.40f);
                    }, Ease.Type.Sinerp);

                yield return WaitForAnimation.Wait(anim);
                _transitioning = false;
            }
        }

        public virtual IEnumerator Close(bool hideOverlay = true)
        {
            if (!_transitioning)
            {
                _transitioning = true;

                var anim = gameObject.GetComponent<Animation>();

                // stop current animaions if playing
                if (anim.isPlaying)
                    anim.Stop();

                // An already inactive popup skips the close clip and overlay fade and is just
                // deactivated, so Close on a hidden popup returns at once.
                if (gameObject.activeSelf)
                {
                    // play the close animation
                    anim.Play("Close");

                    if (hideOverlay)
                        Ease.Go(this, 0.4f, 0, 0.25f, (f) =>
                        {
                            Overlay.GetComponent<Image>().color = new Color(0, 0, 0, f);
                        }, () =>
                        {
                            Overlay.GetComponent<Image>().color = new Color(0, 0, 0, 0);
                            gameObject.SetActive(false);
                            Overlay.SetActive(false);
                            _transitioning = false;
                        }, Ease.Type.Sinerp);

                    yield return WaitForAnimation.Wait(anim);
                }

                gameObject.SetActive(false);

                if (hideOverlay)
                    Overlay.SetActive(false);

                _transitioning = false;
            }
        }

        /// <summary>
        /// Raises OnCloseEvent only; nothing closes here, so a popup with no subscriber stays open.
        /// </summary>
        public void OnClose()
        {
            if (OnCloseEvent != null)
                OnCloseEvent(this, new EventArgs());
        }

        public bool CanOpen
        {
            get
            {
                return !_transitioning;
            }
        }

        public bool CanClose
        {
            get
            {
                return !_transitioning;
            }
        }
        #endregion
    }
}
