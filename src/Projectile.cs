/*
 * A server-side projectile that either follows a tracked transform or flies under physics once
 * Init applies a velocity change, then explodes on its first trigger contact. The explosion
 * damages each target MF.DamageCast returns around its position, spawns an effect and destroys the
 * object.
 */
using UnityEngine;
using Unity.Netcode;

public class Projectile : NetworkBehaviour
{
    public float explosionRadius = 3.0f;
    public float damage = 10.0f;
    public string vfxID = "explosion";
    
    private MF.TargetType targetPlayers = MF.TargetType.Both;

    [HideInInspector] public bool isTracking = false;
    private Transform trackTransform;
    private Rigidbody rb;
    private bool hasDetonated;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
    }

    private void Update()
    {
        // While tracking, only the server moves it, copying the tracked position every frame, so
        // SetTracking must have been called first.
        if(isTracking && IsServer)
        {
            transform.position = trackTransform.position;
        }
    }

    public void SetTracking(Transform x)
    {
        isTracking = true;
        trackTransform = x;
    }

    public void ReleaseTracking()
    {
        isTracking = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        // The hasDetonated flag blocks a second trigger in the same frame, because Destroy only
        // takes effect after the frame ends.
        if (IsServer && !isTracking && !hasDetonated)
        {
            Detonate();
        }
    }

    private void Detonate()
    {
        hasDetonated = true;
        var targets = MF.DamageCast(transform.position, explosionRadius, targetPlayers);

        foreach (var target in targets)
        {
            target.TakeDamage(damage, NetworkManager.Singleton.LocalClientId);
        }

        GameManager.instance.SpawnEffect(vfxID, transform.position, true);
        Destroy(gameObject);
    }

    public void Init(Vector3 dir, float speed, float damage, MF.TargetType targetType = MF.TargetType.Both)
    {
        // Init can run before Start on a freshly spawned object, so the Rigidbody is fetched here
        // if it is still missing.
        if (rb == null)
        {
            rb = GetComponent<Rigidbody>();
        }

        rb.isKinematic = false;
        rb.AddForce(dir.normalized * speed, ForceMode.VelocityChange);

        this.damage = damage;
        targetPlayers = targetType;
    }
}
