/*
 * After a fixed 3-second wait, fades the screen in and loads the scene at build index 1 once the
 * fade is done.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class MoveToGameScene : MonoBehaviour
{

    void Start()
    {
        StartCoroutine(go());
    }

    IEnumerator go()
    {
        yield return new WaitForSeconds(3f);
        ScreenFader Sf = Object.FindObjectOfType<ScreenFader>();
        Sf.StartFadeIn();
        while (!Sf.FadingInDone)
        {
            yield return null;
        }
        // Runs only after FadingInDone is set, so the scene changes behind a fully faded screen.
        SceneManager.LoadScene(1);
    }
}
