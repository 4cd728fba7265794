/*
 * Asset of tuning data for one weapon type, grouped into gameplay, recoil, spread and market
 * sections in the Inspector. Some fields cover firing and ammunition, some cover recoil and spread
 * growth and decay, and the last ones cover its name, price and category.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewWeapon", menuName = "Game Content/Weapon", order = 1)]
public class WeaponScriptableObject : ScriptableObject
{
    public enum WeaponType
    {
        Pistol,
        Rifle,
        Shotgun,
    }

    //how fast it shoots, in shots per second
    [Header("Gameplay Settings")]
    public float fireRate = 5;
    public bool isAutomatic;
    public float magazineCount = 15;
    [HideInInspector]
    public float shotTimer, curMagazineCount;
    public float damage = 10;
    public float spread = 0.1f;
    public GameObject gunPrefab;
    public float bulletsPerShot = 1f;
    public string shootSoundID = "p1";
    public bool canScope;
    public float scopeFov = 60;
    public float scopedSpreadMultiplier = 1;

    [Header("Recoil Settings")]
    public float recoil = 10;
    public float recoilSway = 0.5f;
    public float recoilDecay = 20;

    [Header("Spread Settings")]
    public float baseSpread = 1;
    public float spreadGain = 5;
    public float spreadDecay = 1;
    public float spreadLinearFalloff = 5;
    public float spreadExponentialFalloff = 5;
    public float maxSpread = 7;

    [Header("Market Settings")]
    public string weaponName;
    public float value = 50;
    public WeaponType weaponType;
}
