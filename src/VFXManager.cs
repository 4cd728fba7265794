/*
 * Spawns a named effect prefab at a position and destroys the instance four seconds later. Names
 * are matched against the inspector list, where the first match wins and an unknown name makes
 * First throw.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;



public class VFXManager : MonoBehaviour
{
    [System.Serializable]
    public class VFXParameters
    {
        public string vfxName;
        public GameObject effect;
    }

    public List<VFXParameters> vfxList;

    public void SpawnEffect(string vfxId,Vector3 pos)
    {
        GameObject g = Instantiate(vfxList.Where(x => x.vfxName == vfxId).First().effect, pos, Quaternion.identity);
        Destroy(g, 4);
    }
}
