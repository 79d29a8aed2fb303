/*
 * Plays one-shot sounds: each public method hands its own clip to PlayOneShot on the shared
 * Source, so Source and that clip must be assigned before the method runs. Nothing here picks
 * clips or volume at run time.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public AudioSource Source;
    public AudioClip ClickClip;
    public AudioClip ClearCashClip;
    public AudioClip GameOverClip;
    public AudioClip FinishClip;
    public AudioClip BuyitemClip;
    public AudioClip PushItemClip;

    public void ClickSound()
    {
        Source.PlayOneShot(ClickClip);
    }

    public void ClearCashSound()
    {
        Source.PlayOneShot(ClearCashClip);
    }

    public void GameOverSound()
    {
        Source.PlayOneShot(GameOverClip);
    }

    public void FinishSound()
    {
        Source.PlayOneShot(FinishClip);
    }

    public void BuyitemSound()
    {
        Source.PlayOneShot(BuyitemClip);
    }

    public void PushItemSound()
    {
        Source.PlayOneShot(PushItemClip);
    }
}
