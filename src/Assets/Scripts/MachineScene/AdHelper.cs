/*
 * Runs the bonus wait as one coroutine. It fills the bonus button over a wait read from settings
 * in minutes, then asks the static ad manager for a rewarded video. It waits until that manager's
 * events set either the ready flag or the error flag, then makes the bonus ready and raises
 * AdReady in both cases. A completed video raises OnReward, and a closed video queues a restart of
 * the loop on the main thread. FinishAll stops the coroutines and detaches the four handlers Start
 * attached.
 */
using System;
using System.Collections;
using Assets.Helpers;
using Assets.Helpers.DoOnMainThread;
using Assets.Services;
using UnityEngine;

namespace Assets.Scripts.MachineScene
{
    /// <summary>
    /// The bonus wait loop: fills the bonus button over the wait time, then asks for a rewarded video and makes the
    /// bonus ready, with or without one.
    /// </summary>
    public class AdHelper : MonoBehaviour
    {
        public BonusButton BonusButton;

        public event EventHandler<object> AdReady;
        public event EventHandler OnReward;

        private float _waitTime;
        private Coroutine _loop;

        public bool IsAdReady { get; private set; }
        public bool HasError { get; private set; }

        void Start()
        {
            // Uses 3 minutes when no setting is stored. Loop reloads the setting each round with
            // the current value as its default, so SetWaitTime only counts while nothing is
            // stored.
            _waitTime = Settings.Load("BonusWaitTime", 3f);

            GameDirector.AdManager.VideoAdReady += AdManager_VideoAdReady;
            GameDirector.AdManager.VideoAdError += AdManager_VideoAdError;
            GameDirector.AdManager.VideoAdCompleted += AdManager_VideoAdCompleted;
            GameDirector.AdManager.VideoAdClosed += AdManager_VideoAdClosed;

            // The handle is kept so RestartLoop can stop this round before starting another.
            _loop = StartCoroutine(Loop());
        }

        private IEnumerator Loop()
        {
            // Each round starts from a hidden, empty, not-ready button with both ad flags cleared.
            IsAdReady = false;
            HasError = false;
            BonusButton.Filled = false;
            BonusButton.IsBonusReady = false;
            BonusButton.SetActive(false);

            // minutes
            _waitTime = Settings.Load("BonusWaitTime", _waitTime);
            // Minutes become seconds: 3 minutes gives 180, so after 90 seconds the fill is 0.5.
            var wait = _waitTime * 60f;
            // A wait of zero or less skips the loop and fills the button at once.
            for (float time = 0; time < wait; time += Time.deltaTime)
            {
                BonusButton.Fill.fillAmount = time / wait;
                yield return null;
            }
            // The loop stops just short of the full wait, so the fill is set to 1 here.
            BonusButton.Fill.fillAmount = 1f;
            BonusButton.Filled = true;

            GameDirector.AdManager.RequestVideoAd();
            // Polls once a frame. An error ends the wait like a ready video does, so the bonus is
            // offered either way.
            while (!IsAdReady && !HasError)
            {
                yield return null;
            }

            BonusButton.SetActive(true);
            BonusButton.IsBonusReady = true;
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.PlaySound(SoundType.BonusLoaded);
            }
            if (AdReady != null)
            {
                AdReady(this, null);
            }
        }

        /// <summary>
        /// Starts the wait for the next bonus.
        /// </summary>
        public IEnumerator RestartLoop()
        {
            // Stops the running round so two loops never drive the same button.
            if (_loop != null)
            {
                StopCoroutine(_loop);
            }
            // One frame passes between stopping the old round and starting the new one.
            yield return null;
            _loop = StartCoroutine(Loop());
        }

        public void SetWaitTime(float minutes)
        {
            _waitTime = minutes;
        }

        public void FinishAll()
        {
            StopAllCoroutines();
            GameDirector.AdManager.VideoAdReady -= AdManager_VideoAdReady;
            GameDirector.AdManager.VideoAdError -= AdManager_VideoAdError;
            GameDirector.AdManager.VideoAdCompleted -= AdManager_VideoAdCompleted;
            GameDirector.AdManager.VideoAdClosed -= AdManager_VideoAdClosed;
        }

        private void AdManager_VideoAdReady(object sender, EventArgs e)
        {
            IsAdReady = true;
        }

        private void AdManager_VideoAdError(object sender, EventArgs e)
        {
            HasError = true;
        }

        private void AdManager_VideoAdCompleted(object sender, EventArgs e)
        {
            // BonusManager listens for this event and gives the current bonus from it.
            if (OnReward != null)
            {
                OnReward(this, EventArgs.Empty);
            }
        }

        private void AdManager_VideoAdClosed(object sender, EventArgs e)
        {
            // Queued on the main-thread queue because it changes game state and starts a
            // coroutine. Once the video is closed, the next wait begins.
            ExecuteOnMainThread.Enqueue(() =>
            {
                GameDirector.AdPlaying = false;
                StartCoroutine(RestartLoop());
            });
        }
    }
}
