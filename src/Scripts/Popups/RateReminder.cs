/*
 * Rating reminder popup whose four buttons each play the tap sound, close the popup and log a
 * RateReminder analytics event whose Action value names the choice. Rate and Never also disable
 * future reminders through FeedbackReminderHelper; Rate calls Services.Review and Feedback sends a
 * support email.
 */
using System.Collections;
using Assets.Helpers;
using Assets.Model.Entities;
using UnityEngine;
using UnityEngine.Analytics;

public class RateReminder : PopupBase
{
    #region Buttons callbacks
    public void okClicked()
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.ButtonTapSound.Play();
        }

        FeedbackReminderHelper.Disable();
        Assets.GameDirector.Services.Review();
        StartCoroutine(Close());
        Analytics.CustomEvent("RateReminder", new System.Collections.Generic.Dictionary<string, object>() { { "Action", "Rate" } });
    }

    /// <summary>
    /// Later leaves the reminder enabled, so it can appear again.
    /// </summary>
    public void laterClicked()
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.ButtonTapSound.Play();
        }

        StartCoroutine(Close());
        Analytics.CustomEvent("RateReminder", new System.Collections.Generic.Dictionary<string, object>() { { "Action", "Remind Me Later" } });
    }

    public void neverClicked()
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.ButtonTapSound.Play();
        }

        FeedbackReminderHelper.Disable();
        StartCoroutine(Close());
        Analytics.CustomEvent("RateReminder", new System.Collections.Generic.Dictionary<string, object>() { { "Action", "Never Remind Me" } });
    }

    public void feedbackClicked()
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.ButtonTapSound.Play();
        }

        StartCoroutine(Close());
        Analytics.CustomEvent("RateReminder", new System.Collections.Generic.Dictionary<string, object>() { { "Action", "SendFeedback" } });
        Assets.GameDirector.Services.SendSupportEmail();
    }

    /// <summary>
    /// OnClose fires before the animation, so OnCloseEvent subscribers hear of every close, even
    /// one that base.Close then ignores because a transition is running.
    /// </summary>
    public override IEnumerator Close(bool hideOverlay = true)
    {
        OnClose();
        yield return base.Close(hideOverlay);
    }
    #endregion
}
