using UnityEngine;

public class Egg : MonoBehaviour
{
    /// <summary>
    /// Shows the toy, then decides the level: an egg of a level row, or any egg in endless mode,
    /// counts towards Levels[CurrentLevel]; any other egg fails the level.
    /// </summary>
    public void OpenEgg()
    {
        transform.Find("Shell").gameObject.SetActive(false);
        transform.Find("Toy").gameObject.SetActive(true);
        VendingItem Item = GetComponent<VendingItem>();
        Item.IsOpen = true;

        GameManager GM = FindObjectOfType<GameManager>();
        if (Item.VR.IsLevelItem || GM.EndlessMode)
        {
            GM.ItemsBought++;
            if (GM.ItemsBought == GM.Levels[GM.CurrentLevel])
            {
                GM.StartCoroutine(GM.LevelFinished());
            }
        }
        else
        {
            GM.StartCoroutine(GM.GameOver());
        }
    }
}
