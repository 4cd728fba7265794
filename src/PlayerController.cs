/*
 * A networked first-person player. The owning client turns PlayerInput messages into camera look,
 * physics movement, dashing, sliding, hitscan shooting and inventory use. Health is a
 * NetworkVariable that only the server writes: damage and healing arrive through server RPCs, and
 * every instance polls health in Update to switch between dead and alive. The weapon slot is a
 * NetworkVariable that the owner writes. Its change callback swaps the weapon data and destroys
 * the gun model, and Update then rebuilds the model from the global weapon index. Recoil is held
 * as a list of decaying camera forces that are applied each frame.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;
using System;
using System.Collections.Generic;
using System.Linq;

public class PlayerController : NetworkBehaviour, IHealth
{
    public float lookSensitivity = 300;
    public float moveSpeed = 6;
    public float jumpForce = 10;
    public float maxHealth = 20;
    public float maxStamina;
    public float staminaRegen;
    public float fov = 110;

    /// <summary>
    /// Created in Awake rather than at declaration, so its starting value takes the Inspector's
    /// maxHealth.
    /// </summary>
    public NetworkVariable<float> health { get; set; }

    /// <summary>
    /// Slot 0–2 into weapons. The owner writes it, and its OnValueChanged runs SwapWeapon on every
    /// instance.
    /// </summary>
    public NetworkVariable<int> curWeaponIndex = new NetworkVariable<int>(0, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Owner);
    /// <summary>
    /// Index into GameManager.instance.allWeapons. Every instance reads it in Update to build the
    /// matching gun model.
    /// </summary>
    public NetworkVariable<int> curGlobalWeaponIndex = new NetworkVariable<int>(0, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Owner);

    public float fovSmoothing;

    /// <summary>
    /// Lateral speed above which the target FOV widens from fov to dashFov.
    /// </summary>
    public float speedCutoffFOV;
    public float dashFov = 140f;

    [HeaderAttribute("Dash Settings")]
    public float dashDuration = 0.5f;
    public float dashVelocity = 20;
    public float dashStaminaCost;
    /// <summary>
    /// Captured once when the dash starts, so turning during the dash does not steer it.
    /// </summary>
    Vector3 dashDirection;

    [HeaderAttribute("Shoot Settings")]
    public float maxRange;
    public LayerMask shootLayerMask;

    public WeaponScriptableObject curGun;

    [HeaderAttribute("References")]
    public Transform cameraHolder;
    public Transform gunHolder;
    public Animator anim;
    public Transform thirdPersonParent;
    public RagdollController rc;

    Camera cam;

    Animator thirdPersonAnim;
    SkinnedMeshRenderer thirdPersonRend;
    Collider[] thirdPersonColliders;

    Rigidbody rb;
    Transform curGunPrefab;

    #region Inventory

    [HeaderAttribute("Inventory")]
    public List<DeployableSO> deployables;
    public List<WeaponScriptableObject> weapons;
    public List<UtilityItemSO> utilityItems;

    #endregion

    #region Input

    Vector2 moveInput, lookInput;

    #endregion

    #region Private Variables

    float cameraPitch;
    float playerYaw;

    [HideInInspector] public bool isDead, isFrozen;
    bool isReloading;
    bool isDashing;
    [HideInInspector] public float curStamina;

    bool fireInput, scopeInput;

    float healCooldown;

    bool isScoped, isGrounded;

    float timeSinceJump;


    bool slideInput;
    float targetFov;

    float curSpread;

    /// <summary>
    /// force.x pushes yaw and force.y pushes pitch. The push is scaled by lifetime, which falls
    /// toward 0 at decay per second.
    /// </summary>
    public struct CameraForce
    {
        public Vector2 force;
        public float decay;
        public float lifetime;
        public CameraForce(Vector2 force, float decay, float lifetime)
        {
            this.force = force;
            this.decay = decay;
            this.lifetime = lifetime;
        }
    }
    List<CameraForce> cameraForces = new List<CameraForce>();

    #endregion

    public void Awake()
    {
        // Built here so it exists before OnNetworkSpawn subscribes to it.
        health = new NetworkVariable<float>(maxHealth, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
        curStamina = maxStamina;
    }
    public override void OnNetworkSpawn()
    {
        curWeaponIndex.OnValueChanged += SwapWeapon;
        health.OnValueChanged += OnHealthChange;
    }

    private void Start()
    {
        rb = GetComponent<Rigidbody>();
        thirdPersonRend = thirdPersonParent.GetComponentInChildren<SkinnedMeshRenderer>();
        thirdPersonAnim = thirdPersonParent.GetComponent<Animator>();
        thirdPersonColliders = thirdPersonParent.GetComponentsInChildren<Collider>();
        cam = cameraHolder.GetComponentInChildren<Camera>();

        if (IsServer)
        {
            health.Value = maxHealth;
        }
        // Remote copies turn off their camera and listener so only one of each stays active. Only
        // the local player enables PlayerInput, so the On* input handlers run only on the owner,
        // and it hides its own third-person body and colliders so its raycasts do not hit itself.
        if (!IsLocalPlayer)
        {
            GetComponentInChildren<Camera>().enabled = false;
            GetComponentInChildren<AudioListener>().enabled = false;
        }
        else
        {
            GetComponent<PlayerInput>().enabled = true;

            thirdPersonRend.enabled = false;
            foreach (Collider c in thirdPersonColliders)
                c.enabled = false;
        }

        // Selects slot 0. On the owner this also writes both weapon indices.
        SwapWeapon(0, 0);
    }

    private void Update()
    {
        // A destroyed Unity object compares equal to null, so after SwapWeapon destroys the model,
        // the next frame rebuilds it from the replicated global index. This keeps remote copies
        // showing the owner's gun.
        if (curGunPrefab == null)
        {
            curGunPrefab = Instantiate(GameManager.instance.allWeapons[curGlobalWeaponIndex.Value].gunPrefab, gunHolder).transform;
        }

        // Polling replicated health lets each instance detect death and revival, and the isDead
        // checks make each transition run only once.
        if (health.Value <= 0 && !isDead)
            Die();
        if (health.Value > 0 && isDead)
            Respawn();

        if (!IsLocalPlayer)
            return;

        CameraMovementUpdate();

        // The shot timer lives on the weapon asset and only counts down on the local player.
        // Automatic guns fire here while the button is held; semi-automatic guns fire in OnFire.
        curGun.shotTimer -= Time.deltaTime;

        if(fireInput && curGun.shotTimer <= 0 && curGun.isAutomatic && !isReloading && !isDead)
        {
            Fire();
        }

        // Reload state is read from the layer-0 animator state tag, not from a timer.
        isReloading = anim.GetCurrentAnimatorStateInfo(0).IsTag("Reloading");
        isScoped = scopeInput && !isReloading && !isDashing && curGun.canScope;
        anim.SetBool("IsScoped", isScoped);
        if (isScoped)
        {
            // The step is deltaTime / fovSmoothing degrees per frame. For example, with
            // fovSmoothing 0.01 at 60 fps, that is about 1.67 degrees.
            cam.fieldOfView = Mathf.MoveTowards(cam.fieldOfView, curGun.scopeFov, Time.deltaTime / fovSmoothing);
        }
        else
        {
            cam.fieldOfView = Mathf.MoveTowards(cam.fieldOfView, targetFov, Time.deltaTime / fovSmoothing);
        }

        // targetFov is chosen after the FOV has moved, so a speed change takes effect the next
        // frame.
        Vector3 latVelocity = rb.velocity;
        latVelocity.y = 0;
        if (latVelocity.magnitude > speedCutoffFOV)
        {
            targetFov = dashFov;
        }
        else
        {
            targetFov = fov;
        }

        timeSinceJump += Time.deltaTime;
        healCooldown -= Time.deltaTime;

        // SLIDE
        isGrounded = Physics.Raycast(transform.position + Vector3.up, Vector3.down, 1.2f);

        // isGrounded comes from a 1.2-unit ray that starts 1 unit above the pivot, so ground
        // within 0.2 units below counts. Holding slide on ground lowers the camera to height 1,
        // and it returns to 1.8 otherwise, at 10 units per second.
        if (slideInput && isGrounded)
            cameraHolder.localPosition = new Vector3(cameraHolder.localPosition.x, Mathf.MoveTowards(cameraHolder.localPosition.y, 1f, Time.deltaTime * 10f), cameraHolder.localPosition.z);
        else
            cameraHolder.localPosition = new Vector3(cameraHolder.localPosition.x, Mathf.MoveTowards(cameraHolder.localPosition.y, 1.8f, Time.deltaTime * 10f), cameraHolder.localPosition.z);

        // SPREAD
        float curTargetSpread = curGun.baseSpread;
        // Spread recovers toward its target in three stages: a lerp, a linear step, and a step
        // scaled by target/current. For example, target 1 and current 4 give a ratio of 0.25, so
        // that last stage is slow while spread is far above the target.
        if (isScoped)
            curTargetSpread *= curGun.scopedSpreadMultiplier;
        curSpread = Mathf.Lerp(curSpread, curTargetSpread, Time.deltaTime * curGun.spreadDecay);
        curSpread = Mathf.MoveTowards(curSpread, curTargetSpread, Time.deltaTime * curGun.spreadLinearFalloff);
        if (curSpread != curTargetSpread)
            curSpread = Mathf.MoveTowards(curSpread, curTargetSpread, Time.deltaTime * (curTargetSpread / curSpread) * curGun.spreadExponentialFalloff);

        // The crosshair is drawn at five times the spread angle.
        float convertedSpread = 5;
        GameManager.instance.uiManager.crosshairController.SetCrosshairSpread(curSpread * convertedSpread);

        curStamina = Mathf.MoveTowards(curStamina, maxStamina, staminaRegen * Time.deltaTime);
    }

    void CameraMovementUpdate()
    {
        if (isFrozen || isDead)
            return;

        float curLookSensitivity = lookSensitivity;
        // While scoped, sensitivity scales with zoom. For example, a 30° scope FOV against a 110°
        // base gives about 0.27×.
        if (isScoped)
            curLookSensitivity *= cam.fieldOfView / fov;
        cameraPitch -= lookInput.y * Time.deltaTime * curLookSensitivity * GameManager.instance.settingsManager.gameSettings.lookSensitivity;

        List<CameraForce> newCameraForces = new List<CameraForce>();
        // Each force turns the camera by force × lifetime × 10 per second while its lifetime
        // shrinks by decay per second. A force with lifetime 1 and decay 4 lasts 0.25 s. Forces at
        // lifetime 0 are applied once more with no effect and then dropped.
        for (int i =0; i < cameraForces.Count; i++)
        {
            cameraPitch -= cameraForces[i].force.y * Time.deltaTime * cameraForces[i].lifetime * 10;
            playerYaw -= cameraForces[i].force.x * Time.deltaTime * cameraForces[i].lifetime * 10;

            if (cameraForces[i].lifetime > 0)
            {
                newCameraForces.Add(new CameraForce(cameraForces[i].force, cameraForces[i].decay, Mathf.MoveTowards(cameraForces[i].lifetime, 0, Time.deltaTime * cameraForces[i].decay)));
            }
        }
        cameraForces = newCameraForces;

        // Pitch is clamped so the camera cannot flip past straight up or down. Yaw rotates the
        // whole body.
        cameraPitch = Mathf.Clamp(cameraPitch, -90, 90);
        cameraHolder.localRotation = Quaternion.Euler(cameraPitch, 0, 0);

        playerYaw += curLookSensitivity * Time.deltaTime * lookInput.x * GameManager.instance.settingsManager.gameSettings.lookSensitivity;
        transform.rotation = Quaternion.Euler(new Vector3(0, playerYaw, 0));
    }

    /// <summary>
    /// Runs on every instance, but only the owner receives input. The 2-unit ground ray supplies a
    /// normal, and a rotation whose up axis follows that normal tilts the move direction along
    /// slopes.
    /// </summary>
    private void FixedUpdate()
    {
        if (isFrozen || isDead)
            return;

        // MOVEMENT
        RaycastHit hit;
        Physics.Raycast(transform.position + Vector3.up, Vector3.down, out hit, 2f);

        Vector3 moveDir = transform.forward * moveInput.y + transform.right * moveInput.x;

        moveDir = Quaternion.LookRotation(Vector3.forward, hit.normal) * moveDir;

        float curMoveSpeed = moveSpeed;

        if (isDashing)
        {
            moveDir = dashDirection;
            moveDir = Quaternion.LookRotation(Vector3.forward, hit.normal) * moveDir;
            curMoveSpeed = dashVelocity;
        }

        if(isScoped || isReloading)
            curMoveSpeed *= 0.5f;

        // Velocity is written directly only on ground. The 0.1 s after a jump keeps the next
        // ground write from cancelling the jump force while the ray still reaches the floor. In
        // the air, physics keeps momentum.
        if (isGrounded && !isDashing && timeSinceJump > 0.1f && !slideInput)
        {
            rb.velocity = moveDir * curMoveSpeed;
        }

        // Sliding pins the body to the ground point's height.
        if(slideInput && isGrounded && timeSinceJump > 0.1f)
            transform.position = new Vector3(transform.position.x, hit.point.y, transform.position.z);

        // A dash overrides velocity even in the air.
        if(isDashing)
            rb.velocity = moveDir * curMoveSpeed;
    }

    /// <summary>
    /// Starting or releasing a slide cancels any dash.
    /// </summary>
    void OnSlide(InputValue value)
    {
        slideInput = value.isPressed;
        EndDash();
    }

    void OnFire(InputValue value)
    {
        if (isFrozen || isDead)
            return;
        fireInput = value.isPressed;

        // Semi-automatic guns fire once per press. A magazine count below zero means empty, so the
        // press reloads instead.
        if (!curGun.isAutomatic && fireInput && !isReloading)
        {
            if(curGun.curMagazineCount < 0)
            {
                Reload();
            }
            else if (curGun.shotTimer <= 0)
            {
                Fire();
            }
        }
    }
    void OnScope(InputValue value)
    {
        if (isFrozen || isDead)
            return;
        scopeInput = value.isPressed;
    }
    void OnReload()
    {
        if (isFrozen || isDead)
            return;
        Reload();
    }
    void Reload()
    {
        // The magazine refills at once. The animation only blocks firing through the Reloading
        // tag.
        anim.SetTrigger("Reload");
        curGun.curMagazineCount = curGun.magazineCount;
    }

    void Fire()
    {
        // fireRate is shots per second, so 10 gives 0.1 s between shots. The count goes down
        // before the check: with magazineCount 5, five shots fire and the sixth press reloads.
        curGun.shotTimer = 1 / curGun.fireRate;
        curGun.curMagazineCount--;

        if (curGun.curMagazineCount < 0)
        {
            Reload();
            return;
        }

        int hitDamageState = 0;

        // Each pellet is rotated by a random point in the unit sphere, taken as Euler degrees
        // times curSpread. Scoping scales that offset by its own length and by
        // scopedSpreadMultiplier, so small offsets shrink more.
        for(int i = 0; i < curGun.bulletsPerShot; i++)
        {
            RaycastHit hit;
            
            Vector3 shootDir = cameraHolder.forward;

            Vector3 randomSpread = UnityEngine.Random.insideUnitSphere;
            if(isScoped)
                randomSpread *= randomSpread.magnitude * curGun.scopedSpreadMultiplier;
            shootDir = Quaternion.Euler(randomSpread * curSpread) * shootDir;

            if (Physics.Raycast(cameraHolder.transform.position, shootDir, out hit, maxRange, shootLayerMask))
            {
                Debug.Log("Hit " + hit.transform.name);
                Debug.DrawRay(cameraHolder.position, hit.point - cameraHolder.position, Color.red, 5);
                // A ray that hits this player's own hierarchy ends Fire at once, so the remaining
                // pellets, the hit sounds, the recoil and the spread gain are skipped.
                if (hit.transform.root == transform)
                    return;

                var h = hit.transform.root.GetComponent<IHealth>();

                if (h != null)
                {
                    // Targets that are already dead are skipped without an impact effect.
                    if (h.health.Value <= 0)
                        continue;

                    // 0 means no hit, 1 a body hit and 2 a headshot. A headshot stays once set, so
                    // only one hit sound plays per shot.
                    if(hitDamageState != 2)
                        hitDamageState = 1;

                    float multiplier = 1;
                    if (hit.transform.CompareTag("Head"))
                    {
                        multiplier = 2;
                        hitDamageState = 2;
                    }

                    // The shooter's client id travels with the damage so the server can credit the
                    // kill.
                    h.TakeDamage(curGun.damage * multiplier, OwnerClientId, true);
                }
                GameManager.instance.SpawnEffect("impact", hit.point, true);
            }
        }

        if (hitDamageState == 1)
            GameManager.instance.PlaySound("hit", transform.position, false);
        if (hitDamageState == 2)
            GameManager.instance.PlaySound("headshot", transform.position, false);

        // Recoil is added only while scoped. The horizontal part is random in ±recoilSway ×
        // recoil, and the vertical part is recoil.
        if(isScoped)
        {
            cameraForces.Add(new CameraForce(new Vector2((UnityEngine.Random.value - 0.5f) * 2 * curGun.recoilSway, 1) * curGun.recoil, curGun.recoilDecay, 1));
        }

        GameManager.instance.PlaySound(curGun.shootSoundID, transform.position, true);
        anim.SetTrigger("Fire");

        // Each shot raises spread by spreadGain, capped at maxSpread.
        curSpread = Mathf.MoveTowards(curSpread, curGun.maxSpread, curGun.spreadGain);
    }


    void OnMove(InputValue value)
    {
        moveInput = value.Get<Vector2>();
        // The owner sends its move input to the server to drive the third-person animator there.
        // This is a plain ServerRpc, so only the owner may call it.
        SetMoveAnimValuesServerRPC(moveInput);
    }
    [ServerRpc]
    void SetMoveAnimValuesServerRPC(Vector2 animInput)
    {
        thirdPersonAnim.SetFloat("X", animInput.x);
        thirdPersonAnim.SetFloat("Y", animInput.y);
    }
    void OnLook(InputValue value)
    {
        lookInput = value.Get<Vector2>();
    }

    void OnJump()
    {
        if (isFrozen || isDead)
            return;

        // A grounded jump pushes up by jumpForce plus half of that along the move input. Any jump
        // press ends a dash and resets the jump timer, even in the air.
        Vector3 jumpDir = transform.forward * moveInput.y + transform.right * moveInput.x;

        if (isGrounded)
        {
            rb.AddForce((Vector3.up * jumpForce) + (jumpDir * jumpForce / 2));
        }

        isDashing = false;
        timeSinceJump = 0;
    }

    /// <summary>
    /// The local player schedules GameManager's RespawnPlayer after 3 s and shows a grey overlay.
    /// Remote copies switch to a ragdoll.
    /// </summary>
    void Die()
    {
        isDead = true;
        if(IsLocalPlayer)
        {
            StopCoroutine("HurtFlash");
            GameManager.instance.Invoke("RespawnPlayer", 3f);
            GameManager.instance.uiManager.SetDeathOverlay(new Color(0.5f, 0.5f, 0.5f, 0.8f));
        }
        else
        {
            rc.ActivateRagdoll();
        }
    }
    void Respawn()
    {
        isDead = false;
        if (IsLocalPlayer)
        {
            // Re-selecting the current slot destroys the gun model so Update rebuilds it.
            SwapWeapon(curWeaponIndex.Value, curWeaponIndex.Value);
            GameManager.instance.uiManager.SetDeathOverlay(new Color(0, 0, 0, 0));
        }
        else
        {
            rc.DeactivateRagdoll();
        }
    }

    void OnWeaponSwap1()
    {
        if (isFrozen || isDead)
            return;
        // Only the network index is written here; the change callback does the swap.
        curWeaponIndex.Value = 0;
    }
    void OnWeaponSwap2()
    {
        if (isFrozen || isDead)
            return;
        curWeaponIndex.Value = 1;
    }
    void OnWeaponSwap3()
    {
        if (isFrozen || isDead)
            return;
        curWeaponIndex.Value = 2;
    }
    /// <summary>
    /// The fourth slot key uses a utility item rather than a weapon.
    /// </summary>
    void OnWeaponSwap4()
    {
        if (isFrozen || isDead)
            return;
        ConsumeUtility();
    }
    void OnDeploy()
    {
        if (isFrozen || isDead)
            return;
        DeployDeployable();
    }
    void OnInteract()
    {
        // The interactable must be on the hit transform itself, within 5 units of the camera.
        if (Physics.Raycast(cameraHolder.transform.position, cameraHolder.transform.forward, out RaycastHit hit, 5f))
        {
            IInteractable h = hit.transform.GetComponent<IInteractable>();
            if (h != null)
                h.OnInteract();
        }
    }

    // Deployables
    void DeployDeployable()
    {
        // Deployables are used in list order and placed 1 unit in front of the player.
        if (deployables.Count <= 0)
            return;
        GameManager.instance.DeployDeployable(deployables[0], transform.position + transform.forward);
        deployables.RemoveAt(0);
    }
    // Utility
    void ConsumeUtility()
    {
        // Uses the first item and then blocks healing for 15 s. The heal is applied through the
        // server RPC because health is server-written.
        if (utilityItems.Count > 0 && healCooldown <= 0)
        {
            RestoreHealthServerRPC(utilityItems[0].healthGain);
            utilityItems.RemoveAt(0);
            GameManager.instance.PlaySound("heal", Vector3.zero, false);
            healCooldown = 15;
        }
    }

    // Gun Code
    public void SwapWeapon(int x, int y)
    {
        // x is unused. Only slots 0–2 are accepted, and the owner writes both replicated indices
        // from the chosen asset.
        if (y > 2 || y < 0)
            return;
        curGun = weapons[y];
        if (curGunPrefab != null)
            Destroy(curGunPrefab.gameObject);
        if (IsOwner)
        {
            curWeaponIndex.Value = y;
            curGlobalWeaponIndex.Value = GameManager.instance.allWeapons.IndexOf(curGun);
        }
    }

    /// <summary>
    /// Ownership is not required, so shots from any client can damage this player. Dead players
    /// take no further damage.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    void TakeDamageServerRPC(float damage, ulong originID, bool isPvp = true)
    {
        if (health.Value <= 0)
            return;

        health.Value -= damage;

        if (health.Value <= 0)
        {
            //giving kill
            if (isPvp)
            {
                // On a PvP kill, the killer gets a targeted sound and a gold effect above their
                // head, plus gold equal to the victim's current gold and a score point.
                GameManager.instance.SpawnSoundTargetedClientRPC("kill_player", Vector3.zero, originID);

                GameManager.instance.SpawnEffect("gold", GameManager.instance.players.Find(p => p.GetComponent<NetworkObject>().OwnerClientId == originID).transform.position + Vector3.up * 1.8f, true);

                GameManager.instance.AddGold((int)originID, GameManager.instance.playerMatchInfos.First(p => p.clientID == (int)OwnerClientId).gold);

                GameManager.instance.IncrementScore((int)originID);
            }
        }
    }

    [ServerRpc]
    public void RestoreHealthServerRPC(float healthGain)
    {
        // MoveTowards caps at maxHealth. For example, health 15 with a gain of 10 and max 20 gives
        // 20.
        health.Value = Mathf.MoveTowards(health.Value, maxHealth, healthGain);
    }

    #region IHealth interface

    public void TakeDamage(float damage, ulong originID, bool isPvp)
    {
        // Any caller's damage is routed to the server through the RPC.
        TakeDamageServerRPC(damage, originID, isPvp);
    }

    #endregion

    void OnDash()
    {
        // Stamina must be strictly above the cost. The dash ends after dashDuration unless a jump
        // or slide ends it sooner.
        if (!isDashing && curStamina > dashStaminaCost)
        {
            curStamina -= dashStaminaCost;

            GameManager.instance.PlaySound("dash_whoosh", transform.position, false);
            isDashing = true;
            dashDirection = transform.forward;
            Invoke("EndDash", dashDuration);
        }
    }

    void EndDash()
    {
        isDashing = false;
    }

    void OnHealthChange(float before, float after)
    {
        // The flash runs only for the owner, and only when health drops.
        if (!IsOwner)
            return;

        if (before > after)
        {
            StartCoroutine("HurtFlash");
        }
    }

    /// <summary>
    /// Steps the red overlay through three rising alphas, 0.05 s apart, then clears it.
    /// </summary>
    IEnumerator<WaitForSeconds> HurtFlash()
    {
        GameManager.instance.uiManager.SetDeathOverlay(new Color(1, 0, 0, 0.1f));
        yield return new WaitForSeconds(0.05f);
        GameManager.instance.uiManager.SetDeathOverlay(new Color(1, 0, 0, 0.3f));
        yield return new WaitForSeconds(0.05f);
        GameManager.instance.uiManager.SetDeathOverlay(new Color(1, 0, 0, 0.5f));
        yield return new WaitForSeconds(0.05f);
        GameManager.instance.uiManager.SetDeathOverlay(new Color(0.5f, 0.5f, 0.5f, 0f));
    }
}
