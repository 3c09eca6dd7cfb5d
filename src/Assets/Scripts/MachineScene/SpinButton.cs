/*
 * Turns one UI button into both a single-spin and an auto-spin control. A press starts a 0.7 s
 * timer. Releasing earlier leaves auto-spin off, and the click handler spins once. Holding past
 * the timer switches to the auto-on sprites, and releasing then starts a spin through
 * SpinAutoPlay. Pressing while auto-spin is on turns it off and ignores that press's click. Every
 * spin goes through SpinInternal, whose _isSpinning flag lets only one MachineManager.Spin run at
 * a time.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Config;
using Assets.Model.Enums;
using Assets.Scripts.MachineScene;
using Assets.Services;
using UnityEngine;
using Assets.AssetManager;
using UnityEngine.UI;
using Assets.ServerConfig;

namespace Assets.Scripts.MachineScene
{
    public class SpinButton : MonoBehaviour
    {
        public Sprite SpinSpriteAutoOff;
        public Sprite SpinSpritePressedAutoOff;
        public Sprite SpinSpriteAutoOn;
        public Sprite SpinSpritePressedAutoOn;
        public Image SpinImage;
        public Button SpinBtn;

        public MachineManager MachineManager;
        public GuiManager GuiManager;

        private int _spinCount;
        private Coroutine _spinHoldCoroutine;
        private bool _autoSpin;
        private bool _isSpinning;
        /// <summary>
        /// Set by a press that ends auto-spin, so that press's click does not start a spin;
        /// SpinClicked clears it.
        /// </summary>
        private bool _autoSpinJustDisabled;

        public void Start()
        {
            _spinCount = 0;
            _autoSpin = false;
            _isSpinning = false;
            _autoSpinJustDisabled = false;
            SpinImage.sprite = SpinSpriteAutoOff;
            SpinBtn.spriteState = new SpriteState() { pressedSprite = SpinSpritePressedAutoOff };
        }

        public void SpinClicked()
        {
            if (!_autoSpin && !_autoSpinJustDisabled)
            {
                SpinInternal();
            }
            // Cleared on every click, so only one click is ever swallowed.
            _autoSpinJustDisabled = false;
        }

        public void SpinAutoPlay()
        {
            SpinInternal();
        }

        private void SpinInternal()
        {
            if (_isSpinning)
            {
                return;
            }
            _isSpinning = true;
            
            // The tap sound plays only for spins made while auto-spin is off.
            if (AudioManager.Instance != null && !_autoSpin)
            {
                AudioManager.Instance.SpinTap.Play();
            }

            MachineManager.PrepareToSpin();
            // When that global flag is set and GuiManager reports that the bet can't be placed,
            // auto-spin stops and the coins popup opens instead. _isSpinning is reset so a later
            // spin can proceed.
            if (GlobalSettings.Instance.IsAmazonUnderground && !GuiManager.CanBet())
            {
                DisableAutoSpin();
                GuiManager.DisableAllButtons();
                StartCoroutine(GuiManager.DrawCoinsPopup.Open(true));
                _isSpinning = false;
            }
            else
            {
                _spinCount++;
                StartCoroutine(Spin());
            }
        }

        private IEnumerator Spin()
        {
            GuiManager.DisableAllButtons();
            // Buttons stay disabled until MachineManager's spin coroutine finishes.
            yield return MachineManager.Spin();
            GuiManager.EnableAllButtons();
            _isSpinning = false;
        }

        public void SpinPointerDown()
        {            
            if (_autoSpin)
            {
                DisableAutoSpin();
                // The next click is swallowed only when the button is interactable, since a
                // non-interactable button sends no click that would clear the flag.
                if (SpinBtn.interactable)
                {
                    _autoSpinJustDisabled = true;
                }
            }
            else
            {
                if (!_isSpinning)
                {
                    _spinHoldCoroutine = StartCoroutine(SpinPointerDownTimer());
                }  
            }

        }

        private IEnumerator SpinPointerDownTimer()
        {
            yield return new WaitForSeconds(0.7f);
            SpinImage.sprite = SpinSpriteAutoOn;
            SpinBtn.spriteState = new SpriteState() { pressedSprite = SpinSpritePressedAutoOn };
            _autoSpin = true;
        }

        public void SpinPointerUp()
        {
            // Null when the press came during a spin or ended auto-spin, so those releases do
            // nothing.
            if (_spinHoldCoroutine != null)
            {
                StopCoroutine(_spinHoldCoroutine);
                _spinHoldCoroutine = null;
                if (!_autoSpin)
                {
                    DisableAutoSpin();
                }
                else
                {
                    SpinAutoPlay();
                }
            }
        }

        public int SpinCount
        {
            get { return _spinCount; }
        }

        public bool AutoSpinActive
        {
            get { return _autoSpin; }
        }

        public void DisableAutoSpin()
        {
            _autoSpin = false;
            SpinImage.sprite = SpinSpriteAutoOff;
            SpinBtn.spriteState = new SpriteState() { pressedSprite = SpinSpritePressedAutoOff };
        }
    }
}
