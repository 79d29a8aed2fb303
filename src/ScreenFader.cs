using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

/// <summary>
/// Covers the screen (alpha to 1 in half a second) and uncovers it again; FadingInDone is true
/// while it is covered.
/// </summary>
public class ScreenFader : MonoBehaviour
{
    public bool FadingInDone;
    Image IMG;
    float TargetAlpha;

    void Awake()
    {
        IMG = GetComponent<Image>();
    }

    void Update()
    {
        Color C = IMG.color;
        C.a = Mathf.MoveTowards(C.a, TargetAlpha, 2 * Time.deltaTime);
        IMG.color = C;
        if (TargetAlpha == 1 && C.a == 1)
        {
            FadingInDone = true;
        }
    }

    public void StartFadeIn()
    {
        TargetAlpha = 1;
    }

    public void StartFadeOut()
    {
        TargetAlpha = 0;
        FadingInDone = false;
    }

    public void ShowAdvertisement()
    {
        Advertisement.Show("video", new ShowOptions());
    }
}
