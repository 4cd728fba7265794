/*
 * Switches a character between animation and ragdoll physics. Child rigidbodies are gathered once,
 * lazily if Start has not run yet. Activating makes them simulated with gravity and turns the
 * Animator off. Deactivating makes them kinematic without gravity and turns the Animator back on.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class RagdollController: MonoBehaviour
{
    private Collider[] thirdPersonColliders;
    private List<Rigidbody> ragdollRbs;
    private Animator thirdPersonAnim;
    [HideInInspector] public Transform head;

    void Start()
    {
        Init();
    }

    private void Init()
    {
        thirdPersonAnim = GetComponent<Animator>();
        ragdollRbs = GetComponentsInChildren<Rigidbody>().ToList();

        foreach (Rigidbody rb in ragdollRbs)
        {
            // If several rigidbodies are tagged Head, the last one found wins.
            if (rb.transform.CompareTag("Head"))
            {
                head = rb.transform;
            }
        }

        // GetComponentsInChildren includes this object itself, so the root's own rigidbody is
        // dropped here and is never toggled. The break is required because editing the list
        // mid-foreach would throw on the next step.
        foreach(var rb in ragdollRbs)
        {
            if(rb.transform == transform.root)
            {
                ragdollRbs.Remove(rb);
                break;
            }
        }
    }

    public void ActivateRagdoll()
    {
        if (ragdollRbs == null)
        {
            Init();
        }

        foreach (Rigidbody rb in ragdollRbs)
        {
            rb.isKinematic = false;
            rb.useGravity = true;
        }

        thirdPersonAnim.enabled = false;
    }

    public void DeactivateRagdoll()
    {
        if(ragdollRbs == null)
        {
            Init();
        }

        foreach (Rigidbody rb in ragdollRbs)
        {
            rb.isKinematic = true;
            rb.useGravity = false;
        }

        thirdPersonAnim.enabled = true;
    }
}
