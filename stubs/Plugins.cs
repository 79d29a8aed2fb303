// Stand-ins for the plug-ins the game's scripts call: GoogleAnalyticsV4 (analytics), AdsHandler
// (banner ads), vg_interstitial (house-ad interstitial) and DG.Tweening (DOTween). Each prints what
// it would send or show.
using System.Collections;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public static GoogleAnalyticsV4 instance;

    void Awake()
    {
        instance = this;
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Debug.Log("Analytics: " + eventCategory + " / " + eventAction + " / " + eventLabel + " / " + value);
    }
}

public class AdsHandler : MonoBehaviour
{
    public static AdsHandler Instance;

    void Awake()
    {
        Instance = this;
    }

    public void ShowBanner()
    {
        Debug.Log("Banner shown");
    }

    public void HideBanner()
    {
        Debug.Log("Banner hidden");
    }
}

public class vg_interstitial : MonoBehaviour
{
    public IEnumerator loadbanner(int index)
    {
        Debug.Log("Interstitial: " + index);
        yield break;
    }
}

namespace DG.Tweening
{
    public static class DOTween
    {
    }
}
