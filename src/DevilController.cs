/*
 * Extends the enemy with a two-stage ranged attack. SpawnProjectile creates a zero-scale networked
 * projectile that tracks a hand, Update grows it toward projectileSize, and LaunchProjectile
 * detaches it and throws it at the target. Both attack methods run only on the server and share
 * projectileCloneLogic, so a spawn must come before a launch. With useBothHands, the launching
 * hand alternates and is mirrored to the animator.
 */
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;

public class DevilController : EnemyController
{
    [Header("Devil Settings")]
    public Transform leftFoot;
    public Transform rightFoot;

    public float chargeSpeed = 2;

    public GameObject devilProjectilePrefab;

    public Transform shootPoint;
    private Projectile projectileCloneLogic;

    public float projectileSize;
    public Transform shootPoint2;

    private int curHand;
    public bool useBothHands;

    protected override void Update()
    {
        base.Update();

        if (projectileCloneLogic != null && projectileCloneLogic.isTracking)
        {
            // MoveTowards steps the scale vector by chargeSpeed per second; with projectileSize 1
            // and chargeSpeed 2, the distance of √3 ≈ 1.73 is covered in about 0.87 s.
            projectileCloneLogic.transform.localScale = Vector3.MoveTowards(projectileCloneLogic.transform.localScale, Vector3.one * projectileSize, Time.deltaTime * chargeSpeed);
        }

        if (useBothHands)
        {
            // 0 selects shootPoint and 1 selects shootPoint2.
            anim.SetInteger("AttackSide", curHand);
        }
    }

    public void LeftFootstep()
    {
        // A stricter gate than the base 0.05 s, so the sound and the giant_footstep effect fire at
        // most once every 0.2 s.
        if (timeSinceLastFootstep < 0.2f)
            return;
        Footstep();
        GameManager.instance.SpawnEffect("giant_footstep", leftFoot.position, false);
    }

    public void RightFootstep()
    {
        if (timeSinceLastFootstep < 0.2f)
            return;
        Footstep();
        GameManager.instance.SpawnEffect("giant_footstep", rightFoot.position, false);
    }

    public void SpawnProjectile()
    {
        if (!IsServer) return;

        Transform t = shootPoint;

        if (curHand == 1)
            t = shootPoint2;

        GameObject proj = Instantiate(devilProjectilePrefab, t.position, quaternion.identity);
        proj.GetComponent<NetworkObject>().Spawn(false);
        projectileCloneLogic = proj.GetComponent<Projectile>();

        projectileCloneLogic.SetTracking(t);
        // Kinematic while held, so physics does not pull it away from the hand during the charge.
        proj.GetComponent<Rigidbody>().isKinematic = true;

        proj.transform.localScale = Vector3.zero;
    }

    public void LaunchProjectile()
    {
        if (!IsServer) return;

        Transform t = shootPoint;

        if (curHand == 1)
            t = shootPoint2;

        projectileCloneLogic.transform.parent = null;
        projectileCloneLogic.ReleaseTracking();
        Rigidbody rb = projectileCloneLogic.GetComponent<Rigidbody>();
        rb.isKinematic = false;
        // Aims one unit above the target's pivot from whichever hand is current.
        rb.AddForce((target.transform.position + Vector3.up - t.position).normalized * 3000f); 

        if (useBothHands)
        {
            if (curHand == 0)
                curHand = 1;
            else
                curHand = 0;
        }
    }
}
