/*
 * Networked melee enemy. On the server it periodically retargets the nearest living player, walks
 * there with a NavMeshAgent, triggers an attack within stopping distance, and deals damage by
 * sphere overlap while the animator state is tagged InAir. Health is a server-written
 * NetworkVariable; damage from any peer goes through a server RPC that pays gold to the attacker
 * on the killing blow. Every peer switches to ragdoll on death, but only the server destroys the
 * object. Subclasses extend Update and call base.Update first.
 */
using System.Collections.Generic;
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine;
using UnityEngine.AI;

public class EnemyController : NetworkBehaviour, IHealth
{
    public float maxHealth = 20;

    private NetworkVariable<float> _health = new NetworkVariable<float>();

    public float pathfindingUpdateFrequency = 5;

    public float attackDamage = 2;
    public float attackRadius = 1f;

    public bool changeAnimatorSpeed;
    public bool overrideNavRotation;

    public bool rotateDuringAttack;

    public float goldReward = 10;

    public float despawnDelay = 2f;

    public string footstepSoundID = "footstep";

    [Header("References")]
    public Transform attackPoint;

    public RagdollController rc;
    protected Animator anim;
    private NetworkAnimator netAnim;
    private NavMeshAgent navAgent;

    private bool midAttack;
    private int attackStage;

    private bool hasHitDuringAttack;

    private float pathfindingTimer;

    private bool isDead;

    private Rigidbody rb;

    protected GameObject target;

    protected float timeSinceLastFootstep;

    private bool isInAttackRange;

    private void Awake()
    {
        // Rebuilt here so the starting value comes from this instance's maxHealth; only the server
        // may write it.
        _health = new NetworkVariable<float>(maxHealth, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
    }

    private void Start()
    {
        anim = GetComponent<Animator>();
        netAnim = GetComponent<NetworkAnimator>();
        navAgent = GetComponent<NavMeshAgent>();
        rb = GetComponent<Rigidbody>();

        if (rb != null)
        {
            rb.isKinematic = true;
        }

        // Starts in the animated, non-ragdoll state; rc must be assigned.
        rc.DeactivateRagdoll();
    }

    public NetworkVariable<float> health
    {
        get => _health;
        set => _health = value;
    }

    private void OnSpawned()
    {
        
    }

    protected virtual void Update()
    {
        // Checked on every peer before the server check, so clients also ragdoll when the
        // replicated health reaches zero.
        if (health.Value <= 0 && !isDead)
        {
            Die();
        }

        if (!IsServer || isDead)
            return;

        isInAttackRange = false;
        // An attack starts only when attackStage is idle.
        if (navAgent.hasPath && navAgent.remainingDistance <= navAgent.stoppingDistance)
        {
            if (attackStage == 0)
                StartAttack();

            isInAttackRange = true;
        }

        // These run only on the server; on other peers timeSinceLastFootstep stays at zero.
        timeSinceLastFootstep += Time.deltaTime;
        pathfindingTimer -= Time.deltaTime;
        // Paths are not recomputed while an attack animation plays.
        if (pathfindingTimer <= 0 && !isDead && !midAttack)
        {
            UpdatePathfinding();
        }
        // Covers any layer-0 state tagged Attacking, InAir or Attack, and also pauses the agent
        // below.
        midAttack = anim.GetCurrentAnimatorStateInfo(0).IsTag("Attacking") || anim.GetCurrentAnimatorStateInfo(0).IsTag("InAir") || anim.GetCurrentAnimatorStateInfo(0).IsTag("Attack");

        if(navAgent.hasPath)
            navAgent.isStopped = midAttack;

        // attackStage is 0 when idle, 1 when triggered but not yet playing, and 2 while playing;
        // it returns to 0 only after the attack state ends, so one trigger gives one attack.
        if (attackStage == 1 && midAttack)
            attackStage = 2;
        if (attackStage == 2 && !midAttack)
            attackStage = 0;

        CrawlerUpdate();

        if (changeAnimatorSpeed)
        {
            // Normalised speed: for example, velocity 1.75 with speed 3.5 gives 0.5.
            anim.SetFloat("Speed", navAgent.velocity.magnitude / navAgent.speed);
        }

        if(overrideNavRotation)
        {
            OverrideRotation();
        }
    }

    private void OverrideRotation()
    {
        // Facing freezes mid-attack unless rotateDuringAttack is set; when attacking or in range,
        // it faces the target on the horizontal plane instead of along desiredVelocity.
        if (!rotateDuringAttack && midAttack) return;

        Vector3 dir = navAgent.desiredVelocity;

        if (midAttack || isInAttackRange)
        {
            dir = target.transform.position - transform.position;
            dir.y = 0;
        }

        transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(dir), 360 * Time.deltaTime);
    }

    private void CrawlerUpdate()
    {
        if(anim.GetCurrentAnimatorStateInfo(0).IsTag("InAir"))
        {
            // Casts 1.01 units down from one unit above the pivot, so landing triggers once the
            // pivot is within about 0.01 units of level geometry.
            if(Physics.Raycast(transform.position + Vector3.up, Vector3.down, 1.01f, GameManager.instance.levelLayermask))
            {
                Land();
            }

            // Limits each airborne attack to one hit; StartAttack clears the flag.
            if(!hasHitDuringAttack)
            {
                DoHitScan();
            }
        }
    }

    private void StartAttack()
    {
        attackStage = 1;
        netAnim.SetTrigger("Attack");
        hasHitDuringAttack = false;
    }

    private void DoHitScan()
    {
        if (!IsServer || isDead) return;

        IHealth playerIH = DamageCastSingle(attackPoint.position, attackRadius, GameManager.instance.targetPlayerLayerMask);

        if (playerIH != null)
        {
            playerIH.TakeDamage(attackDamage, OwnerClientId, false);
            hasHitDuringAttack = true;
        }
    }

    /// <summary>
    /// Uses the same filter as DamageCastSingle but keeps one entry per matching collider.
    /// </summary>
    private List<IHealth> DamageCast(Vector3 pos, float radius, LayerMask mask)
    {
        Collider[] colliders = Physics.OverlapSphere(pos,radius, mask);

        List<IHealth> hitTargets = new List<IHealth>();

        for(int i = 0; i < colliders.Length; i++)
        {
            // Skips this enemy's own colliders and any root not tagged Player; IHealth is read
            // from the root.
            if (colliders[i].transform.root == transform)
                continue;

            if (colliders[i].transform.root.tag != "Player")
                continue;

            IHealth ihealth = colliders[i].transform.root.GetComponent<IHealth>();

            if (ihealth != null)
            {
                hitTargets.Add(ihealth);
            }
        }

        return hitTargets;
    }

    private IHealth DamageCastSingle(Vector3 pos, float radius, LayerMask mask)
    {
        Collider[] colliders = Physics.OverlapSphere(pos, radius, mask);

        IHealth curHealth = null;

        for (int i = 0; i < colliders.Length; i++)
        {
            if (colliders[i].transform.root == transform)
                continue;

            if (colliders[i].transform.root.tag != "Player")
                continue;

            IHealth ihealth = colliders[i].transform.root.GetComponent<IHealth>();

            if (ihealth != null)
            {
                curHealth = ihealth;
                break;
            }
        }

        return curHealth;
    }

    private void UpdatePathfinding()
    {
        // Frequency is in updates per second: the default of 5 gives a 0.2 s interval.
        pathfindingTimer = 1f / pathfindingUpdateFrequency;

        List<PlayerController> pcs = GameManager.instance.pcs;

        List<GameObject> playersAlive = new List<GameObject>();

        foreach(PlayerController pc in pcs)
        {
            if (pc.health.Value <= 0) continue;
            playersAlive.Add(pc.gameObject);
        }

        // With no living player, target and destination keep their previous values.
        if (playersAlive.Count == 0) return;
        target = FindClosest(playersAlive);

        navAgent.destination = target.transform.position;
    }

    private GameObject FindClosest(List<GameObject> a)
    {
        // Ties keep the earlier object; an empty list returns null.
        float closestDistance = Mathf.Infinity;
        GameObject closestObject = null;

        foreach(GameObject obj in a)
        {
            float curDistance = Vector3.Distance(transform.position, obj.transform.position);

            if(curDistance < closestDistance)
            {
                closestDistance = curDistance;
                closestObject = obj;
            }
        }

        return closestObject;
    }

    private void Die()
    {
        isDead = true;
        navAgent.enabled = false;

        Collider[] cols = GetComponentsInChildren<Collider>();

        foreach(Collider col in cols)
        {
            // Layer 2 is Unity's Ignore Raycast layer, so raycasts stop hitting the corpse.
            col.gameObject.layer = 2;
        }

        if(rb != null)
        {
            // Removes the root body and its network sync before the ragdoll takes over.
            Destroy(GetComponent<NetworkRigidbody>());
            Destroy(rb);
        }

        rc.ActivateRagdoll();

        if (IsServer)
            Destroy(gameObject, despawnDelay);
    }

    [ServerRpc(RequireOwnership = false)]
    private void TakeDamageServerRPC(float damage, ulong originID)
    {
        // Damage after death is ignored, so gold is paid only once.
        if (_health.Value <= 0f)
            return;

        _health.Value -= damage;

        if (_health.Value <= 0)
        {
            GameManager.instance.SpawnSoundTargetedClientRPC("gold", Vector3.zero, originID);
            GameManager.instance.SpawnEffectTargetedClientRPC("gold", rc.head.position, originID);

            // originID is the damaging client's id, cast to int for AddGold; the sound and effect
            // are sent only to that client.
            GameManager.instance.AddGold((int)originID, goldReward);
        }
    }

    public void TakeDamage(float damage, ulong originID, bool isPvp)
    {
        // Forwards the damage to the server from any peer.
        TakeDamageServerRPC(damage, originID);
    }

    private void Leap()
    {
        // Hands movement from the agent to physics, pushing with force 500 along (up + 2·forward)
        // normalised, about 27 degrees above horizontal.
        navAgent.enabled = false;
        rb.isKinematic = false;
        rb.useGravity = true;
        rb.velocity = Vector3.zero;
        rb.AddForce( (Vector3.up + transform.forward * 2).normalized * 500f);
    }

    private void Land()
    {
        // Reverses Leap: stops the body, makes it kinematic and returns control to the agent
        // before signalling Grounded.
        rb.velocity = Vector3.zero;
        rb.isKinematic = true;
        rb.useGravity = false;
        navAgent.enabled = true;

        anim.SetTrigger("Grounded");
    }

    public void Footstep()
    {
        // Shared rate limit: the sound plays at most once every 0.05 s.
        if (timeSinceLastFootstep < 0.05f)
            return;

        timeSinceLastFootstep = 0;
        GameManager.instance.PlaySound(footstepSoundID, transform.position, false);
    }

}
