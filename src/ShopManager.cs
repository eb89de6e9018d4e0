/*
 * Runs the shop's skin gallery and its per-skin upgrade bars. Once GBNHZinit reports loading, it
 * fills item names and prices, upgrade prices, and the static rewards and enemy tables from cloud
 * sheets, then restores saved state from PlayerPrefs. The player browses items with Next and
 * Previous, buys the viewed item, or raises upgrade levels for the selected item. PlayerPrefs is
 * the store of record: RefreshGallery rereads every bar level from it on each refresh. The static
 * tables are read elsewhere, for example the wanted-level rewards.
 */
using Fyber;
using UnityEngine;
using UnityEngine.UI;
using Controllers;
using Managers;
using System;

public class ShopManager : MonoBehaviour
{
    #region Vars

    public GameObject noMonneyWindow;

    [SerializeField] private int maximumUpgradeLvl = 10;
    [Space]

    [SerializeField] public UpgradeBars[] upgradeBars;
    [SerializeField] private int maxItems = 6;
    [SerializeField] public Item[] items;
    [Space]

    [SerializeField] private int currentViewedItem;
    [SerializeField] private int currentSelectedItem;
    [Space]

    [SerializeField] private ItemCameraController itemCameraController;
    [SerializeField] private Text itemName;
    [SerializeField] private Text itemPrice;
    [SerializeField] private GameObject buyButton;

    [Serializable]
    public struct UpgradeBars
    {
        public string name;
        public int curLvl;
        public int minLvl;

        public UpgradeSlot slot;

        public int[] upgradePrices;

        /// <summary>
        /// Returns 0 once the level is past the end of the price table.
        /// </summary>
        public int GetPrice()
        {
            if (curLvl < upgradePrices.Length)
                return upgradePrices[curLvl];
            else return 0;
        }
    }

    [Serializable]
    private class SkinsData
    {
        public string name;
        public int cost;
    }

    [Serializable]
    public class UpgradesData
    {
        public int structurecost;
        public int structureval;
        public int speedcost;
        public float speedval;
        public int jumpcost;
        public int jumpval;
        public int shieldcost;
        public int shieldval;
        public int energycost;
        public int energyval;
        public int guncost;
        public int gunval;
        public int kickcost;
        public int kickval;
        public int punchcost;
        public int punchval;
    }

    [Serializable]
    public class RewardsData
    {
        public int min;
        public int max;
    }

    [Serializable]
    public class EnemiesData
    {
        public int health;
        public int shield;
        public int damage;
    }

    /// <summary>
    /// Filled by OnAdsLoaded and left null until then.
    /// </summary>
    public static UpgradesData[] upgradesData;
    public static RewardsData[] rewardsData;
    public static EnemiesData[] enemiesData;
    #endregion

    void Start()
    {
        // Paired with the removal in OnDestroy, so a destroyed shop is not called back.
        GBNHZinit.AddOnLoadListener(OnAdsLoaded);
    }

    private void OnDestroy()
    {
        GBNHZinit.RemoveOnLoadListener(OnAdsLoaded);
    }

    private void OnEnable()
    {
        FlurryEvents.Instance.StringEvent("Shop");
    }

    private void OnDisable()
    {
        // Unity also calls OnDisable during teardown, so the analytics instance is null-checked
        // here.
        if (FlurryEvents.Instance != null)
        {
            FlurryEvents.Instance.StringEvent("Close Shop");
        }
    }

    private void OnAdsLoaded(bool ok)
    {
        var skins = LANRIDORCloud.ReadSheet<SkinsData>(GBNHZinit.CloudBalanceId, "skins");
        // Every skin row needs a matching slot in items.
        for (int i = 0; i < skins.Length; i++)
        {
            items[i].name = skins[i].name;
            items[i].price = skins[i].cost;
        }

        upgradesData = LANRIDORCloud.ReadSheet<UpgradesData>(GBNHZinit.CloudBalanceId, "upgrades");
        rewardsData = LANRIDORCloud.ReadSheet<RewardsData>(GBNHZinit.CloudBalanceId, "rewards");
        enemiesData = LANRIDORCloud.ReadSheet<EnemiesData>(GBNHZinit.CloudBalanceId, "enemies");
        // Row 0 is skipped, so row i + 1 gives the price of going from level i to i + 1. Each
        // bar's upgradePrices needs at least upgradesData.Length - 1 entries.
        for (int i = 0; i < upgradesData.Length - 1; i++)
        {
            upgradeBars[0].upgradePrices[i] = upgradesData[i + 1].structurecost;
            upgradeBars[1].upgradePrices[i] = upgradesData[i + 1].shieldcost;
            upgradeBars[2].upgradePrices[i] = upgradesData[i + 1].energycost;
            upgradeBars[3].upgradePrices[i] = upgradesData[i + 1].guncost;
            upgradeBars[4].upgradePrices[i] = upgradesData[i + 1].kickcost;
            upgradeBars[5].upgradePrices[i] = upgradesData[i + 1].punchcost;
            upgradeBars[6].upgradePrices[i] = upgradesData[i + 1].jumpcost;
            upgradeBars[7].upgradePrices[i] = upgradesData[i + 1].speedcost;
        }
        LoadPrefs();
        // The shop opens on the saved selection rather than overwriting it with item 0.
        currentViewedItem = currentSelectedItem;
        RefreshGallery();
    }

    #region Managment

    private void LoadPrefs()
    {
        int length = upgradeBars.Length;
        for (int i = 0; i < items.Length; i++)
        {
            // Item 0 counts as bought when nothing is saved. Every other item starts unbought.
            if (i != 0)
                items[i].isBought = PlayerPrefs.GetInt("ItemBuyed" + i, 0) > 0;
            else
                items[0].isBought = PlayerPrefs.GetInt("ItemBuyed" + 0, 1) > 0;

            for (int j = 0; j < length; j++)
            {
                upgradeBars[j].curLvl = PlayerPrefs.GetInt("Item" + currentSelectedItem + "Upgrade" + j, items[currentSelectedItem].minUpgrade);
            }
        }

        for (int j = 0; j < length; j++)
        {
            upgradeBars[j].curLvl = PlayerPrefs.GetInt("Item" + currentSelectedItem + "Upgrade" + j, items[currentSelectedItem].minUpgrade);
        }

        // The selection is loaded last. RefreshGallery then rereads the bar levels under this
        // selection.
        currentSelectedItem = PlayerPrefs.GetInt("selectedItem", 0);
        RefreshGallery();
    }

    #endregion

    #region UI Buttons

    public void UpgradeLevelUp(int id)
    {
        int curLvl = upgradeBars[id].curLvl;

        // The price index is the current level. At level 2 the player pays upgradePrices[2], which
        // came from row 3 of the upgrades sheet.
        if (curLvl <= maximumUpgradeLvl && curLvl < items[currentSelectedItem].maxUpgrade)
        {
            int cost = upgradeBars[id].upgradePrices[curLvl];
            if (GameManager.Instance.CheckMoney(cost))
            {
                GameManager.Instance.SpentMoney(cost);
                upgradeBars[id].curLvl++;
                PlayerPrefs.SetInt("Item" + currentSelectedItem + "Upgrade" + id, upgradeBars[id].curLvl);

                RefreshGallery();
                // Logs the level the bar had before this purchase.
                FlurryEvents.Instance.StringKeyValueEvent("Upgrade", upgradeBars[id].name, (upgradeBars[id].curLvl - 1).ToString());
                GBNHZshow.Show("upgrade");
            }
            else
            {
                noMonneyWindow.SetActive(true);
            }
        }
    }

    public void BuyItem()
    {
        if (GameManager.Instance.CheckMoney(items[currentViewedItem].price))
        {
            // The viewed item is charged and marked bought, then becomes the selection.
            GameManager.Instance.SpentMoney(items[currentViewedItem].price);
            PlayerPrefs.SetInt("ItemBuyed" + currentViewedItem, 1);
            items[currentViewedItem].isBought = true;
            SelectItem();
            RefreshGallery();

            FlurryEvents.Instance.StringKeyEvent("Buy Item", items[currentViewedItem].name);
            GBNHZshow.Show("buyitem");
        }
        else
        {
            noMonneyWindow.SetActive(true);
        }
    }

    public void SelectItem()
    {
        currentSelectedItem = currentViewedItem;
        PlayerPrefs.SetInt("selectedItem", currentSelectedItem);
        RefreshGallery();
    }

    public void NextItem()
    {
        currentViewedItem++;
        // Wrapping uses maxItems, not items.Length, so items needs at least maxItems entries. From
        // item 5 with 6 items, Next goes to 0.
        if (currentViewedItem > maxItems - 1)
        {
            currentViewedItem = 0;
        }
        // Browsing onto a bought item selects it at once. An unbought item is only viewed.
        if (items[currentViewedItem].isBought)
        {
            SelectItem();
        }
        RefreshGallery();
    }

    public void PreviousItem()
    {
        currentViewedItem--;
        if (currentViewedItem < 0)
        {
            currentViewedItem = maxItems - 1;
        }
        if (items[currentViewedItem].isBought)
        {
            SelectItem();
        }
        RefreshGallery();
    }
    #endregion



    #region UI Referesh



    public void RefreshGallery()
    {
        itemName.text = items[currentViewedItem].name;
        itemPrice.text = items[currentViewedItem].price.ToString();

        itemCameraController.LookAtItem(currentViewedItem);

        ActivateCorrectButton();

        for (int i = 0; i < upgradeBars.Length; i++)
        {
            // Levels are read for the selected item, not the viewed one, falling back to that
            // item's minUpgrade.
            upgradeBars[i].curLvl = PlayerPrefs.GetInt("Item" + currentSelectedItem + "Upgrade" + i, items[currentSelectedItem].minUpgrade);
            upgradeBars[i].slot.SetSlot(upgradeBars[i].curLvl, upgradeBars[i].GetPrice(), items[currentSelectedItem].maxUpgrade, upgradeBars[i].name);
            // Upgrade buttons hide at whichever cap is lower: maximumUpgradeLvl or the item's
            // maxUpgrade.
            if (upgradeBars[i].curLvl >= maximumUpgradeLvl || upgradeBars[i].curLvl >= items[currentSelectedItem].maxUpgrade)
            {
                upgradeBars[i].slot.ShowHideUpgradeButtons(false);
            }
            else
            {
                upgradeBars[i].slot.ShowHideUpgradeButtons(true);
            }
        }
    }

    private void ActivateCorrectButton()
    {

        if (items[currentViewedItem].isBought)
        {
            buyButton.SetActive(false);
        }
        else
        {
            buyButton.SetActive(true);
        }
    }
    #endregion

    [System.Serializable]
    public struct Item
    {
        public Texture Texture;
        public string name;
        public int price;
        public bool isBought;
        public int minUpgrade;
        public int maxUpgrade;
    }
}
