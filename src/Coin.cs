using UnityEngine;

/// <summary>
/// A pooled coin: entering the coin slot adds its value and sends it back to its pool.
/// </summary>
public class Coin : MonoBehaviour
{
    public int Cents;

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("CoinSlot"))
        {
            FindObjectOfType<GameManager>().AddMoney(Cents);
            gameObject.SetActive(false);
        }
    }
}
