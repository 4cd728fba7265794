/*
 * Networked door that any client toggles through a server RPC; the replicated isOpen flag drives
 * each peer's local hinge animation every frame.
 */
using Unity.Netcode;
using UnityEngine;

public class Door : NetworkBehaviour, IInteractable
{
    public NetworkVariable<bool> isOpen = 
        new NetworkVariable<bool>(false, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Owner);

    public Transform doorHinge;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (isOpen.Value)
        {
            Vector3 target = new Vector3(0, -110, 0);
            // Turns at 360 degrees per second, so a full swing from 0 to -110 yaw takes about 0.31
            // s.
            doorHinge.localRotation = Quaternion.RotateTowards(doorHinge.localRotation, Quaternion.Euler(target), 360 * Time.deltaTime);
        }
        else
        {
            Vector3 target = new Vector3(0, 0, 0);
            doorHinge.localRotation = Quaternion.RotateTowards(doorHinge.localRotation, Quaternion.Euler(target), 360 * Time.deltaTime);
        }
    }

    public void OnInteract()
    {
        ToggleOpenServerRPC();
    }

    /// <summary>
    /// RequireOwnership false lets clients that don't own the door call this.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    private void ToggleOpenServerRPC()
    {
        isOpen.Value = !isOpen.Value;
    }
}
