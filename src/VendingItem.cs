/*
 * Holds an item's row and state flags; ReviewItem moves it to the GameManager's review point and
 * flags it, while RemoveItem takes it out of DroppedItems before destroying it.
 */
using UnityEngine;

public class VendingItem : MonoBehaviour
{
    public int PlaceInRow;
    public VendingRow VR;
    public bool Bought;
    public bool GoToItemReview;
    public bool IsOpen;

    public void ReviewItem()
    {
        GameManager GM = FindObjectOfType<GameManager>();
        transform.position = GM.ItemReviewPos.position;
        transform.eulerAngles = GM.ItemReviewPos.eulerAngles;
        GoToItemReview = true;
    }

    public void RemoveItem()
    {
        FindObjectOfType<GameManager>().DroppedItems.Remove(gameObject);
        Destroy(gameObject);
    }
}
