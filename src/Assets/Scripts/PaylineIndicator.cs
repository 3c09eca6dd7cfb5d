/*
 * A payline light built from three stacked sprites created in Awake. Lit and unlit are shown by
 * changing only the alpha of the top Active sprite, which hides or reveals the Inactive sprite
 * beneath it. IsActive records the state set from outside so that BlinkStop can return to it.
 */
using UnityEngine;
using System.Collections;

public class PaylineIndicator : MonoBehaviour
{
    public Sprite ActiveSprite;
    public Sprite InactiveSprite;
    public Sprite Background;

    public bool IsActive = false;

    /// <summary>
    /// Ends up pointing at the Active child; Awake uses it for the background first.
    /// </summary>
    private GameObject activeGo;

    void Awake()
    {
        // add background
        activeGo = new GameObject("Background");
        var spriteRenderer = activeGo.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = Instantiate(Background);
        spriteRenderer.sortingLayerName = "Machine";
        // Sorting orders 3, 4 and 5 put Background under Inactive, and Inactive under Active, on
        // the Machine layer.
        spriteRenderer.sortingOrder = 3;
        activeGo.transform.SetParent(transform);
        activeGo.transform.localPosition = new Vector3(0, 0);

        // add active sprite
        activeGo = new GameObject("Active");
        spriteRenderer = activeGo.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = Instantiate(ActiveSprite);
        spriteRenderer.sortingLayerName = "Machine";
        spriteRenderer.sortingOrder = 5;
        activeGo.transform.SetParent(transform);
        activeGo.transform.localPosition = new Vector3(0, 0);

        // add inactive sprite
        var deactiveGo = new GameObject("Inactive");
        spriteRenderer = deactiveGo.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = Instantiate(InactiveSprite);
        spriteRenderer.sortingLayerName = "Machine";
        spriteRenderer.sortingOrder = 4;
        deactiveGo.transform.SetParent(transform);
        deactiveGo.transform.localPosition = new Vector3(0, 0);
    }

    public void SetActive(bool active)
    {
        SetActiveInternal(active);
        IsActive = active;
    }

    private void SetActiveInternal(bool active)
    {
        // Only alpha changes; the sprite's colour is kept.
        float f = active ? 1f : 0f;
        var spriteRenderer = activeGo.GetComponent<SpriteRenderer>();
        var color = spriteRenderer.color;
        spriteRenderer.color = new Color(color.r, color.g, color.b, f);
    }

    public IEnumerator Blink()
    {
        float totalTime = 1f;
        int repeatMax = 2;
        // 1 s over 2 on/off cycles gives 0.25 s per half, and the light ends off. IsActive is not
        // touched.
        float oneRepeatTime = totalTime / (repeatMax * 2);
        for (int repeat = 0; repeat < repeatMax; repeat++)
        {
            SetActiveInternal(true);
            yield return new WaitForSeconds(oneRepeatTime);
            SetActiveInternal(false);
            yield return new WaitForSeconds(oneRepeatTime);
        }
    }

    public void BlinkStop(Coroutine co)
    {
        if (co != null)
        {
            StopCoroutine(co);
        }
        // An inactive indicator is left as the blink left it.
        if (IsActive)
        {
            SetActiveInternal(true);
        }
    }
}
