using UnityEngine;

/// <summary>
/// Plain shop entry, not an asset; itemType says which of the three references holds the item.
/// </summary>
public class ShopItemSO
{
    public enum ItemType //helper to keep track of which scriptableobject should be parsed from ShopItemSO
    {
        Weapon,
        UtilityItem,
        Deployable,
    }

    public string itemName;
    public ItemType itemType;

    //one of these
    public WeaponScriptableObject weapon;
    public UtilityItemSO utilityItem;
    public DeployableSO deployable;

    public float value = 50;

    /// <summary>
    /// Leaves itemType at Weapon and all item references null; callers set them.
    /// </summary>
    public ShopItemSO(string itemName, float value)
    {
        this.itemName = itemName;
        this.value = value;
    }
}
