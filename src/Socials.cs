/*
 * RateGame hands the stored RateURL to Application.OpenURL.
 */
using UnityEngine;

public class Socials : MonoBehaviour
{
    public string RateURL;

    public void RateGame()
    {
        Application.OpenURL(RateURL);
    }
}
