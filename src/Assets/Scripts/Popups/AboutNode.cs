/*
 * The About popup: buttons play the tap sound when an audio manager exists and open the
 * how-to-play panel or close through PopupBase's OnClose.
 */
using Assets.Model.Entities;
using UnityEngine;

/// <summary>
/// The About popup, with its how-to-play panel.
/// </summary>
public class AboutNode : PopupBase
{
    public GameObject HowToPlay;

    public bool HowToPlayOpened
    {
        // Reads the panel's own active flag, whatever its parents' state.
        get { return HowToPlay.activeSelf; }
    }

    public void onHowToPlayClicked()
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.ButtonTapSound.Play();
        }

        HowToPlay.SetActive(true);
    }

    public void CloseHowToPlay()
    {
        HowToPlay.SetActive(false);
    }

    public void onCloseClicked()
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.ButtonTapSound.Play();
        }

        OnClose();
    }
}
