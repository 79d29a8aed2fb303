/*
 * Keeps one row of the machine stocked and sells its front item. Items are loaded from Resources
 * by the names of the Items prefabs, cycling through that list, and ItemsInRow holds them in sale
 * order. Each add or sale renumbers the row through SetVariables. BuyItem draws money from
 * GameManager and hands the sold item to its DroppedItems list.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class VendingRow
{
    GameManager GM;
    public GameObject[] Items;
    public Transform ItemSpawn;
    public Transform ItemDropPosition;
    public Transform[] ItemSpawns;
    public TextMesh PriceTxt;
    public GameObject Arrow;
    /// <summary>
    /// Price in cents, shown through GameManager.CentsToString.
    /// </summary>
    public int Price = 1;
    [HideInInspector]
    public bool CanBuy = true;

    public bool IsLevelItem;

    List<VendingItem> ItemsInRow = new List<VendingItem>();
    int SpawnItemIndex;

    /// <summary>
    /// Renumbers every item by its place in the row, so PlaceInRow 0 is always the next item sold;
    /// call this after any add or remove.
    /// </summary>
    public void SetVariables()
    {
        for (int j = 0; j < ItemsInRow.Count; j++)
        {
            ItemsInRow[j].PlaceInRow = j;
            ItemsInRow[j].VR = this;
        }

        if (GM == null)
        {
            GM = Object.FindObjectOfType<GameManager>();
        }

        PriceTxt.text = GM.CentsToString(Price);
    }

    /// <summary>
    /// Fills the row until it holds one item per ItemSpawns entry. Each item is offset by up to 0.3
    /// on each axis and given a random rotation, so stacked items do not start overlapping exactly.
    /// </summary>
    public void PlaceItems()
    {
        for(int i = 0; i < ItemSpawns.Length; i++)
        {
            if(ItemsInRow.Count >= ItemSpawns.Length)
            {
                break;
            }
            GameObject Item = Object.Instantiate(Resources.Load("VendingMachineItems/" + Items[SpawnItemIndex].name)) as GameObject;
            Item.transform.position = ItemSpawns[i].position;
            Item.transform.eulerAngles = ItemSpawns[i].eulerAngles;
            Item.transform.Translate(Random.Range(-0.3f, 0.3f), Random.Range(-0.3f, 0.3f), Random.Range(-0.3f, 0.3f));
            Item.transform.Rotate(Random.Range(0, 360), Random.Range(0, 360), Random.Range(0, 360));
            ItemsInRow.Add(Item.GetComponent<VendingItem>());

            SpawnItemIndex++;
            // SpawnItemIndex wraps, so with 3 prefabs the items come in the order 0, 1, 2, 0, and
            // so on.
            if(SpawnItemIndex >= Items.Length)
            {
                SpawnItemIndex = 0;
            }
        }

        SetVariables();
    }

    /// <summary>
    /// Adds one item at the single ItemSpawn point at the back of the row; used to restock after
    /// each sale.
    /// </summary>
    public void AddItem()
    {
        GameObject Item = Object.Instantiate(Resources.Load("VendingMachineItems/" + Items[SpawnItemIndex].name)) as GameObject;
        Item.transform.position = ItemSpawn.position;
        Item.transform.eulerAngles = ItemSpawn.eulerAngles;
        ItemsInRow.Add(Item.GetComponent<VendingItem>());

        SpawnItemIndex++;
        if (SpawnItemIndex >= Items.Length)
        {
            SpawnItemIndex = 0;
        }

        SetVariables();
    }

    public void BuyItem()
    {
        Debug.Log("BUY");
        if (GM == null)
        {
            GM = Object.FindObjectOfType<GameManager>();
        }
        // A sale needs enough credit and CanBuy set; if either check fails, nothing changes.
        if (GM.MoneyInVendingMachine < Price)
        {
            return;
        }
        if (!CanBuy)
        {
            return;
        }
        GM.SM.BuyitemSound();
        GM.SM.PushItemSound();
        GM.AddMoney(-Price);
        // The item at index 0 is the one sold. It moves to the drop point and is recorded for
        // ClearItems. AddItem then restocks, so the row keeps the same count.
        ItemsInRow[0].transform.position = ItemDropPosition.position;
        ItemsInRow[0].Bought = true;
        GM.DroppedItems.Add(ItemsInRow[0].gameObject);
        ItemsInRow.RemoveAt(0);
        AddItem();
        // Starts the HandleRotation spin, which turns itself off after one full turn.
        Object.FindObjectOfType<HandleRotation>().enabled = true;
    }
}
