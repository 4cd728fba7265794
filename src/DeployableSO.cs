/*
 * Editor-created asset pairing a deployable's name and value with the prefab it spawns.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewDeployable", menuName = "Game Content/Deployable", order = 1)]
public class DeployableSO : ScriptableObject
{
    public string itemName;
    public float value;
    public GameObject deployablePrefab;
}
