using Assets.Config;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counters the horizontal stretch implied by HeightRatio on the assigned sprites and images.
/// </summary>
public class InitializeScene : MonoBehaviour
{
    public SpriteRenderer[] Sprites;
    public Image[] Images;

    void Start()
    {
        foreach (SpriteRenderer s in Sprites)
        {
            // Only x changes. With HeightRatio 1.25, an x scale of 1 becomes 0.8.
            s.transform.localScale = new Vector3(s.transform.localScale.x / GlobalSettings.Instance.HeightRatio,
                s.transform.localScale.y, s.transform.localScale.z);
        }

        foreach (Image i in Images)
        {
            // Images also get 0.01 added to x and y on top of the same division.
            i.transform.localScale = new Vector3(i.transform.localScale.x / GlobalSettings.Instance.HeightRatio + 0.01f, i.transform.localScale.y + 0.01f,
                    i.transform.localScale.z);
        }
    }

    void FitScreen()
    {
        // Figure out the height of the orthographic camera view
        float height = Camera.main.orthographicSize * 2f;
        // Now figure out the width using the aspect ratio
        float width = height / Screen.height * Screen.width;

        // Loop through all the refers we have, then resise them
        foreach (SpriteRenderer s in Sprites)
        {
            // Scales each sprite so that its bounds match the orthographic view, using the camera
            // size and screen aspect.
            s.transform.localScale = new Vector3(width / s.bounds.size.x, height / s.bounds.size.y, 1f);
        }

        float buffer = 0.04f;
        foreach (Image i in Images)
        {
            i.transform.localScale = new Vector3(i.transform.localScale.x / GlobalSettings.Instance.HeightRatio + buffer, i.transform.localScale.y + buffer,
                    i.transform.localScale.z);
        }
    }
}
