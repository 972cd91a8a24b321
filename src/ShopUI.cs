/*
 * Drives a grid-based shop that navigates nested categories. previousKeys works as a stack of
 * filtering keys, starting at "main". Selecting a cell that has a filtering key pushes that key
 * and redraws the grid. back pops a key and returns to the previous one. Each redraw destroys the
 * old cells, asks ShopManager for the items matching the key, and clones a cell per item. The
 * diamond counter is refreshed every frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
public class ShopUI : MonoBehaviour
{
    public string currentFilteringKey;
    /// <summary>
    /// The last entry is always the key currently shown. The first entry, "main", is the root.
    /// </summary>
    List<string> previousKeys;
    public GameObject backButton;
    public UIGrid gridParent;
    public GameObject exempleCell;

    public UILabel diamonds;

    public void Start()
    {
        currentFilteringKey = "main";
        previousKeys = new List<string>();
        previousKeys.Add("main");
        displayCellsFiltered(currentFilteringKey);
    }

    public void Update()
    {
        diamonds.text = Player.instance.getResourceQuantity("diamond").ToString();
    }


    public void close()
    {
        Destroy(this.gameObject);
    }

    public void back()
    {
        // Reads the second-to-last key, so at least two entries are needed. The back button is
        // active only after a push.
        currentFilteringKey = previousKeys[previousKeys.Count - 2];
        displayCellsFiltered(currentFilteringKey);
        previousKeys.RemoveAt(previousKeys.Count - 1);
        // The back button is hidden once only the root key remains.
        if (previousKeys.Count == 1)
        {
            backButton.SetActive(false);
        }
    }

    public void selectCell(string itemId){
        ShopItem item = ShopManager.instance.getItem(itemId);
        // An item with a filtering key is a category to open. Any other item is bought directly,
        // but only when it is not paid with real money.
        if (!string.IsNullOrEmpty(item.filteringKey))
        {
            previousKeys.Add(item.filteringKey);
            currentFilteringKey = item.filteringKey;
            displayCellsFiltered(item.filteringKey);
            backButton.SetActive(true);
        }
        else
        {
            if (!item.realMoney)
                ShopManager.instance.buyShopItem(itemId);
        }
    }

    private List<ShopItem> currentItems;

    public void displayCellsFiltered(string filterKey)
    {
        cleanGrid();

        currentItems = ShopManager.instance.getItemsWithKey(filterKey);
        displayCurrentItems();
        // Destroy takes effect at the end of the frame, so the grid is repositioned again one
        // frame later once the old cells are gone.
        StartCoroutine(repositionNextFrame());
    }


    IEnumerator repositionNextFrame()
    {
        yield return null;
        gridParent.Reposition();
    }

    public void displayCurrentItems()
    {

        // An empty result logs a warning and leaves the grid empty.
        if (currentItems.Count < 1)
        {
            Debug.LogWarning("Shop item list with no items");
            return;
        }
        foreach (ShopItem item in currentItems)
        {
            addCell(item);
        }
    }


    public void addCell(ShopItem item)
    {
        GameObject newBoard = GameObject.Instantiate(exempleCell);
        newBoard.name = item.itemId;
        newBoard.transform.SetParent(gridParent.transform);
        newBoard.transform.localPosition = Vector3.zero;
        newBoard.transform.localScale = Vector3.one;

        newBoard.transform.FindChild("icon").GetComponent<UISprite>().spriteName = item.sprite;
        newBoard.transform.FindChild("Label").GetComponent<UILabel>().text = item.itemId;

        // A price and diamond icon appear only on leaf items bought with diamonds. Categories and
        // real-money items hide both.
        if (string.IsNullOrEmpty(item.filteringKey) && !item.realMoney)
        {
            newBoard.transform.FindChild("price").GetComponent<UILabel>().text = item.diamondPrice.ToString();
            newBoard.transform.FindChild("diamondIcon").gameObject.SetActive(true);
        }
        else
        {
            newBoard.transform.FindChild("diamondIcon").gameObject.SetActive(false);
            newBoard.transform.FindChild("price").gameObject.SetActive(false);
        }


        // The cell's button carries the item id as its parameter.
        newBoard.GetComponent<ButtonMessageParam>().paramToSend = item.itemId;


        gridParent.Reposition();
    }

    void cleanGrid()
    {
        foreach (Transform child in gridParent.transform)
        {
            Destroy(child.gameObject);
        }
    }
}
