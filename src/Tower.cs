/*
 * Turret driven by the server. Each frame it keeps or reacquires the nearest visible enemy within
 * baseRange, turns its yaw and pitch pivots toward a point above that enemy, and fires a networked
 * projectile when the barrel is aligned and the fire timer has run out. Targeting, aiming and
 * shooting run only on the server. Health is a plain local field lowered by TakeDamage, and the
 * tower destroys itself once it reaches zero.
 */
using System.Collections.Generic;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;

public class Tower : NetworkBehaviour
{
    [Header("Stats")]
    public float baseDamage;
    public float baseHealth;
    public float baseFireRate = 1f;
    public float baseRange = 20f;

    public float exitVelocity = 10;

    public float rotationSpeed = 360f;

    public float cutOffAngle = 0.5f;

    [Header("Misc")]
    public GameObject rangeIndicator;
    public GameObject projectile;
    public GameObject piercingProjectile;
    public Transform shootPoint;
    public Transform yRot;
    public Transform xRot;

    public GameObject muzzleFlash;

    public LayerMask blockingLayers;

    /// <summary>
    /// Current health, set from baseHealth in Start.
    /// </summary>
    [HideInInspector]
    public float health;

    private GameObject curTarget;

    private float timer;

    private quaternion targetXRot;
    private quaternion targetYRot;

    public void Start()
    {
        health = baseHealth;
    }

    public void Update()
    {
        if (!IsServer) return;

        // Reacquires only when the target is gone or out of range; otherwise it keeps the current
        // target even if a closer enemy appears.
        if (curTarget == null || Vector3.Distance(transform.position, curTarget.transform.position) > baseRange)
        {
            curTarget = ScanForTargets();
        }
        else
        {
            // Fires only when the barrel points within about 8.1 degrees of the target, since
            // acos(0.99) ≈ 8.1°.
            bool result = Vector3.Dot((curTarget.transform.position - shootPoint.position).normalized, shootPoint.forward.normalized) > 0.99f;
            if (timer <= 0f && curTarget != null && result)
            {
                Shoot();
                // The interval is 1/baseFireRate, for example 0.5 s at rate 2; the timer keeps
                // counting down between shots.
                timer = 1f / baseFireRate;
            }

            SimpleAim();
        }

        timer -= Time.deltaTime;

        if (health <= 0)
            DestroyTower();
    }

    private void UpdateRangeIndicators()
    {
        rangeIndicator.transform.localScale = Vector3.one * baseRange;
    }

    private void DestroyTower()
    {
        Destroy(gameObject);
    }

    private GameObject ScanForTargets()
    {
        // No layer mask, so every collider in range is considered; candidates are keyed by their
        // root object.
        Collider[] colliders = Physics.OverlapSphere(transform.position, baseRange);

        List<GameObject> seenTargets = new List<GameObject>();

        for (int i = 0; i < colliders.Length; i++)
        {
            GameObject colRoot = colliders[i].transform.root.gameObject;

            if (colRoot.GetComponent<EnemyController>() == null)
                continue;

            if (colRoot.GetComponent<IHealth>() == null)
                continue;
            if (seenTargets.Contains(colRoot))
                continue;

            // Line of sight: the first blockingLayers hit toward the root's pivot must belong to
            // that same root.
            if (Physics.Raycast(shootPoint.position, colliders[i].transform.root.position - shootPoint.position, out RaycastHit hit, 1000, blockingLayers) && hit.transform.root.gameObject == colRoot)
            {
                seenTargets.Add(colRoot);
            }
        }

        float closestDistance = Mathf.Infinity;
        int closestIndex = -1;

        for (int i = 0; i < seenTargets.Count; i++)
        {
            float curDistance = Vector3.Distance(transform.position, seenTargets[i].transform.position);

            if (curDistance < closestDistance)
            {
                closestDistance = curDistance;
                closestIndex = i;
            }
        }

        // Null when nothing is visible, which makes Update scan again next frame.
        if (closestIndex == -1)
            return null;

        return seenTargets[closestIndex];
    }

    private void SimpleAim()
    {
        Vector3 targetPos = curTarget.transform.position + Vector3.up * 2;

        Vector3 targetDir = targetPos - shootPoint.position;
        // Yaw is solved on the horizontal plane in world space, then applied at rotationSpeed
        // degrees per second.
        targetDir.y = 0;

        targetYRot = Quaternion.LookRotation(targetDir, Vector3.up);

        yRot.rotation = Quaternion.RotateTowards(yRot.rotation, targetYRot, rotationSpeed * Time.deltaTime);


        // Pitch comes from the aim point's world position: the arctangent of its height over its
        // distance from the origin, negated because a negative X angle tilts upward.
        float result = -Mathf.Atan(targetPos.y / targetPos.magnitude) * Mathf.Rad2Deg;

        targetXRot = Quaternion.Euler(Vector3.right * result);


        xRot.localRotation = Quaternion.RotateTowards(xRot.localRotation, targetXRot, rotationSpeed * Time.deltaTime);
    }

    /// <summary>
    /// Yaw-only variant of SimpleAim, aimed at the target's pivot rather than two units above it.
    /// </summary>
    private void AimYRot()
    {
        Vector3 dir = curTarget.transform.position - shootPoint.position;
        dir.y = 0;

        Quaternion rot = Quaternion.LookRotation(dir, Vector3.up);

        yRot.rotation = Quaternion.RotateTowards(yRot.rotation, rot, rotationSpeed * Time.deltaTime);
    }

    /// <summary>
    /// Derives a launch pitch from horizontal distance, height drop (shoot point minus target),
    /// gravity 9.81 and projectile speed. It averages the arccos term with atan(x/y) and returns
    /// the result negated in degrees as an X rotation.
    /// </summary>
    private static Quaternion GetXRotMortar(Vector3 targetPos, Vector3 _shootPoint, float projectileSpeed)
    {
        Vector3 differenceVector = targetPos - _shootPoint;
        differenceVector.y = 0;

        float xDistance = differenceVector.magnitude;
        float yDistance = _shootPoint.y - targetPos.y;

        float g = 9.81f;

        float lowerAngle = Mathf.Atan(xDistance / yDistance);

        float result1 = (g * Mathf.Pow(xDistance, 2) / Mathf.Pow(projectileSpeed, 2) - yDistance) / Mathf.Sqrt(Mathf.Pow(yDistance, 2) + Mathf.Pow(xDistance, 2));
        float result = Mathf.Acos(result1);
        Debug.Log(result1);

        result = (result + lowerAngle) / 2;
        result = result * Mathf.Rad2Deg * -1;

        return Quaternion.Euler(new Vector3(result, 0, 0));
    }

    private void Shoot()
    {
        GameObject proj = Instantiate(projectile, shootPoint.position, shootPoint.rotation);
        // Init runs before Spawn, so direction, speed and damage are set when the object first
        // spawns on the network.
        proj.GetComponent<Projectile>().Init(shootPoint.forward, exitVelocity, baseDamage, MF.TargetType.Both);
        proj.GetComponent<NetworkObject>().Spawn(false);

        // The muzzle flash is a local-only object removed after 2 s.
        if (muzzleFlash != null)
            Destroy(Instantiate(muzzleFlash, shootPoint.position, shootPoint.rotation), 2f);
    }

    /// <summary>
    /// Health is not clamped, so it can go negative; the next server Update checks it.
    /// </summary>
    public void TakeDamage(float damage)
    {
        health -= damage;
    }

    public Transform GetTransform()
    {
        if (this.transform == null)
        {
            return null;
        }
        return this.transform;
    }

    public Vector3 GetTargetPoint()
    {
        return transform.position;
    }

    public bool IsTargetable()
    {
        return true;
    }

    public float GetHealth()
    {
        return health;
    }

    public float GetMaxHealth()
    {
        return baseHealth;
    }
}
