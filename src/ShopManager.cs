/*
 * Builds the shop from GameManager's weapon, utility and deployable lists, one listing per item
 * under a category parent. It also handles purchases for the local player. A purchase checks gold,
 * deducts the price through a server RPC, gives the item to the local player controller, and
 * closes the shop. UpdateShop re-runs each listing's Init so price and affordability match current
 * gold.
 */
using System.Collections.Generic;
using UnityEngine;



public class ShopManager : MonoBehaviour
{
    /// <summary>
    /// Weapon types use their enum value as the index, utility items go under index 3 and
    /// deployables under 4. This needs at least five parents.
    /// </summary>
    public Transform[] weaponCategoryParents;
    public GameObject shopListingPrefab;
    List<ShopListingUI> shopListingUis = new List<ShopListingUI>();
    // Start is called before the first frame update
    void Start()
    {
        InitShop();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    void InitShop()
    {
        foreach (WeaponScriptableObject weapon in GameManager.instance.allWeapons)
        {
            // The weapon type's integer value picks the parent, so type 1 goes under
            // weaponCategoryParents[1].
            ShopListingUI lu = Instantiate(shopListingPrefab, weaponCategoryParents[(int)weapon.weaponType]).GetComponent<ShopListingUI>();
            // Each listing gets a new ShopItemSO carrying the name, price, kind and source asset
            // that BuyItem reads.
            lu.item = new ShopItemSO(weapon.weaponName, weapon.value) {itemType = ShopItemSO.ItemType.Weapon,weapon=weapon};
            shopListingUis.Add(lu);
        }
        foreach (UtilityItemSO item in GameManager.instance.allUtilityItems)
        {
            ShopListingUI lu = Instantiate(shopListingPrefab, weaponCategoryParents[3]).GetComponent<ShopListingUI>();
            lu.item = new ShopItemSO(item.itemName, item.value) { itemType = ShopItemSO.ItemType.UtilityItem, utilityItem = item };
            shopListingUis.Add(lu);
        }
        foreach (DeployableSO deployable in GameManager.instance.allDeployables)
        {
            ShopListingUI lu = Instantiate(shopListingPrefab, weaponCategoryParents[4]).GetComponent<ShopListingUI>();
            lu.item = new ShopItemSO(deployable.itemName, deployable.value) { itemType = ShopItemSO.ItemType.Deployable, deployable = deployable };
            shopListingUis.Add(lu);
        }
    }
    public void UpdateShop()
    {
        foreach(ShopListingUI shopListingUi in shopListingUis)
        {
            shopListingUi.Init();
        }
    }
    public void BuyItem(ShopItemSO item)
    {
        int id = GameManager.instance.GetLocalPlayerMatchInfoIndex();
        // Checks the price against locally fetched gold. The deduction then goes through
        // AddGoldServerRPC as a negative amount, so price 300 sends -300.
        if(item.value > GameManager.instance.FetchLocalPlayerMatchInfo().gold)
        {
            Debug.Log("Not enough gold to buy!");
            return;
        }
        GameManager.instance.AddGoldServerRPC(id,-item.value);
        if(item.itemType == ShopItemSO.ItemType.Weapon)
        {
            // A weapon replaces the slot matching its type, so buying another weapon of that type
            // overwrites the first.
            GameManager.instance.localPC.weapons[(int)item.weapon.weaponType] = item.weapon;
            // Calls SwapWeapon with the current index as both arguments, re-selecting the active
            // slot after the slot array changed.
            GameManager.instance.localPC.SwapWeapon(GameManager.instance.localPC.curWeaponIndex.Value, GameManager.instance.localPC.curWeaponIndex.Value);
        }
        if (item.itemType == ShopItemSO.ItemType.UtilityItem)
        {
            // Utility items and deployables are appended, so repeat purchases stack.
            GameManager.instance.localPC.utilityItems.Add(item.utilityItem);
        }
        if (item.itemType == ShopItemSO.ItemType.Deployable)
        {
            GameManager.instance.localPC.deployables.Add(item.deployable);
        }
        GameManager.instance.uiManager.CloseShop();


    }
}
