/*
 * Asset holding a utility item's name, price value and health gain.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewUtilityItem", menuName = "Game Content/Utility Item", order = 1)]
public class UtilityItemSO : ScriptableObject
{
    public string itemName;
    public float value, healthGain;
}
