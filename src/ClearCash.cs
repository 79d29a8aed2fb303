using UnityEngine;
using System.Collections;

/// <summary>
/// A button on the machine: it sinks for 0.1 seconds when pressed; a number button also buys the
/// front item of its row.
/// </summary>
public class ClearCash : MonoBehaviour
{
    public int Row;

    public void Pressed()
    {
        StartCoroutine(PressedIE());
        if (CompareTag("NumberButton"))
        {
            FindObjectOfType<GameManager>().VendingRows[Row].BuyItem();
        }
    }

    IEnumerator PressedIE()
    {
        transform.Translate(0, 0, 0.1f);
        yield return new WaitForSeconds(0.1f);
        transform.Translate(0, 0, -0.1f);
    }
}
