/*
 * Asset describing a paid swap from the input weapon to the output weapon in one slot.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Upgrade", menuName = "Game Content/Upgrade", order = 1)]
public class UpgradeOption : ScriptableObject
{
    public float upgradeCost;
    public WeaponScriptableObject input;
    public WeaponScriptableObject output;
    public int weaponSlot; //what weapon slot does this replace  
}
