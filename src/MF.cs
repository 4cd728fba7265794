/*
 * Gathers the health components of objects whose colliders overlap a sphere, for area damage.
 * Results are filtered to players, non-players or both. Each collider is resolved to its hierarchy
 * root, so a character with several colliders appears once.
 */
using Steamworks.Data;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MF
{
    public enum TargetType
    {
        Enemy,Player,Both
    }
    /// <summary>
    /// With the default, only roots that have a PlayerController are returned. Enemy keeps roots
    /// without one, and Both keeps every root that has an IHealth.
    /// </summary>
    public static List<IHealth> DamageCast(Vector3 pos,float radius, TargetType targetPlayers = TargetType.Player)
    {
        Collider[] cols = Physics.OverlapSphere(pos,radius);
        List<IHealth> healths = new List<IHealth>();
   
        for (int i = 0; i < cols.Length; i++) 
        { 
            // The lookup uses the root rather than the hit collider, so child colliders count for
            // their owner.
            IHealth health = cols[i].transform.root.GetComponent<IHealth>();
            
            if (health != null)
            {
                PlayerController pc = cols[i].transform.root.GetComponent<PlayerController>();
                if (targetPlayers != TargetType.Player || pc != null)
                {
                    if (targetPlayers != TargetType.Enemy || pc == null)
                    {
                        // Drops repeats when several colliders share one root.
                        if (!healths.Contains(health))
                        {
                            healths.Add(health);
                        }
                    }
                }
              
            }
        }
        return healths;
    }
}
