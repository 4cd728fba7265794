// The two scenes as a Unity scene would hold them, built in code from the real classes, with the
// content (weapons, items, prefabs, sounds, effects, animations). Art is blank placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using Netcode.Transports.Facepunch;
using TMPro;
using TMPro.Examples;
using Unity.Netcode;
using Unity.Netcode.Components;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using WeaponType = WeaponScriptableObject.WeaponType;

public static class Scenes
{
    /// <summary>
    /// Masks below are built as 1 &lt;&lt; layer: PlayerLayer gives 8, EnemyLayer 64 and LevelLayer
    /// 128.
    /// </summary>
    public const int PlayerLayer = 3, EnemyLayer = 6, LevelLayer = 7;
    /// <summary>The level lies around this point.</summary>
    public static readonly Vector3 Origin = new Vector3(100, 0, 100);
    /// <summary>
    /// Each scene build reassigns this field, so Find searches only the UI of the scene built last.
    /// It is null before any build.
    /// </summary>
    static GameObject canvas;

    /// <summary>A UI object of the loaded scene by name, shown or hidden.</summary>
    public static GameObject Find(string name) => canvas == null ? null :
        canvas.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).FirstOrDefault(g => g.name == name);

    /// <summary>
    /// The parent is attached with worldPositionStays false, so local is relative to the parent. A
    /// child copies its parent's layer only once, at creation. Player() sets the root's layer right
    /// after Make, so the camera holder and every later child get PlayerLayer. Objects made without
    /// a parent keep layer 0.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, Vector3 local = default, params Type[] types)
    {
        var go = new GameObject(name, types);
        if (parent != null)
            go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = local;
        if (parent != null)
            go.layer = parent.layer;
        return go;
    }

    /// <summary>
    /// Setup runs right after AddComponent, so fields can be filled inline and the component is
    /// still returned for later use.
    /// </summary>
    static T Add<T>(GameObject go, Action<T> setup = null) where T : Component
    {
        var c = go.AddComponent<T>();
        setup?.Invoke(c);
        return c;
    }

    /// <summary>
    /// The RectTransform is created with the object, so UI text is laid out as a UI element.
    /// </summary>
    static TextMeshProUGUI Text(string name, GameObject parent, string text = "") =>
        Add<TextMeshProUGUI>(Make(name, parent, default, typeof(RectTransform)), t => t.text = text);

    static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger = false) =>
        Add<BoxCollider>(go, b => { b.center = center; b.size = size; b.isTrigger = trigger; });

    static Rigidbody Body(GameObject go, bool kinematic, bool gravity = true) =>
        Add<Rigidbody>(go, r => { r.isKinematic = kinematic; r.useGravity = gravity; });

    /// <summary>
    /// GetField with these flags finds only instance fields that are not public. A wrong name makes
    /// GetField return null, and then the SetValue call throws NullReferenceException.
    /// </summary>
    static void SetPrivate(object target, string field, object value) =>
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>Builds prefabs and assets: objects outside any scene, never woken.</summary>
    static T Prefab<T>(Func<T> build)
    {
        // The flag holds only while build runs, and finally clears it even if build throws. Calls
        // must not nest, because an inner call would reset the flag while the outer build is still
        // running.
        Engine.buildingPrefab = true;
        try { return build(); }
        finally { Engine.buildingPrefab = false; }
    }

    public static void BuildMenu()
    {
        // The canvas is assigned before its children are made, and Find can reach only objects
        // under it. MainMenu, with its Steam and menu managers, is made without a parent, so Find
        // cannot see it.
        canvas = Make("Canvas");
        var menu = Make("MainMenu");
        var steam = Add<SteamManager>(menu);
        var mainMenu = Add<MainMenuManager>(menu);
        steam.steamFailText = Text("SteamFailText", canvas, "Could not connect to Steam");
        mainMenu.ipField = Add<TMP_InputField>(Make("IPField", canvas));
        mainMenu.nicknameField = Add<TMP_InputField>(Make("NicknameField", canvas));

        var browser = Add<ServerBrowser>(Make("ServerBrowser", canvas));
        browser.lobbyTitleText = Text("LobbyTitle", canvas);
        browser.lobbyDescriptionText = Text("LobbyDescription", canvas);
        browser.serverListParent = Make("ServerList", canvas).transform;
        // The element's children are made inside the same Prefab call, so the whole list element
        // is a prefab.
        browser.serverListElement = Prefab(() =>
        {
            var element = Make("ServerListElement");
            Add<ServerListUIElement>(element, e =>
            {
                e.serverTitle = Text("ServerTitle", element);
                e.serverPlayerCount = Text("ServerPlayerCount", element);
            });
            return element;
        });

        var sample = Add<DropdownSample>(Make("DropdownSample", canvas));
        // DropdownSample keeps these references in fields that are not public, so they are set by
        // field name.
        SetPrivate(sample, "text", Text("DropdownText", canvas));
        SetPrivate(sample, "dropdownWithoutPlaceholder", Add<TMP_Dropdown>(Make("Dropdown", canvas)));
        // This dropdown starts at value -1, while the other keeps its default.
        SetPrivate(sample, "dropdownWithPlaceholder", Add<TMP_Dropdown>(Make("DropdownPlaceholder", canvas), d => d.value = -1));
    }

    public static void BuildGame()
    {
        // Content is built first because the player prefab must exist before NetworkConfig takes
        // it.
        var content = Prefab(() => new Content());

        var network = Make("NetworkManager");
        var manager = Add<NetworkManager>(network);
        var unityTransport = Add<UnityTransport>(network);
        Add<FacepunchTransport>(network);
        // NetworkManager spawns PlayerPrefab for each connecting client. FacepunchTransport is
        // only added, and UnityTransport is set as the transport here.
        manager.NetworkConfig.PlayerPrefab = content.player;
        manager.NetworkConfig.NetworkTransport = unityTransport;

        var ground = Make("Ground", null, Origin);
        ground.layer = LevelLayer;
        // The box's centre sits 0.5 below the ground object and is 1 high, so its top is at
        // Origin's y of 0. It covers 100 by 100 around Origin.
        Box(ground, new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100));
        var respawnPoints = new[] { Make("RespawnPoint1", null, Origin + new Vector3(-3, 0, 0)), Make("RespawnPoint2", null, Origin + new Vector3(3, 0, 0)) };
        // The spawners sit 25 ahead of Origin at x -8 and +8, each with radius 4 and delay 3. The
        // index gives the names EnemySpawner1 and EnemySpawner2.
        var spawners = new[] { new Vector3(-8, 0, 25), new Vector3(8, 0, 25) }.Select((p, i) =>
            Add<EnemySpawner>(Make("EnemySpawner" + (i + 1), null, Origin + p), s => { s.spawnRadius = 4; s.spawnDelay = 3; })).ToArray();

        var door = Make("Door", null, Origin + new Vector3(0, 0, -4));
        Add<NetworkObject>(door);
        // With a 1.5 wide, 2 tall and 0.2 thick box centred 1 up, the door stands on the ground 4
        // units behind Origin.
        Box(door, new Vector3(0, 1, 0), new Vector3(1.5f, 2, 0.2f));
        Add<Door>(door).doorHinge = Make("DoorHinge", door).transform;

        // A separate mouse-look rig stands 20 units behind Origin, with its camera at a height of
        // 1.6.
        var lookBody = Make("MouseLookBody", null, Origin + new Vector3(0, 0, -20));
        var lookCamera = Make("MouseLookCamera", lookBody, new Vector3(0, 1.6f, 0));
        Add<Camera>(lookCamera);
        Add<MouseLook>(lookCamera).playerBody = lookBody.transform;

        // The canvas is reassigned here, so the program's set command now reaches the game UI.
        canvas = Make("Canvas");
        var ui = Add<UIManager>(canvas);
        Add<AdjustTimeScale>(Text("TimeScaleText", canvas, "Time Scale : 1").gameObject);
        var hud = Make("HUD", canvas);
        ui.hudParent = hud;
        ui.leaderboard = Text("Leaderboard", hud);
        ui.matchTimerUI = Text("MatchTimer", hud);
        ui.waveCounterUI = Text("WaveCounter", hud);
        ui.magCounter = Text("MagCounter", hud);
        // The RectTransform is created with the object so the cast succeeds. With a plain
        // Transform the cast would throw.
        ui.playerHealthbar = (RectTransform)Make("HealthBar", hud, default, typeof(RectTransform)).transform;
        ui.playerStaminabar = (RectTransform)Make("StaminaBar", hud, default, typeof(RectTransform)).transform;
        var crosshair = Make("Crosshair", hud);
        // Parts are kept in the order Top, Right, Bottom, Left. The program's show command reads
        // part 0, the top.
        ui.crosshairController = Add<CrosshairController>(crosshair, c => c.crosshairParts = new[] { "Top", "Right", "Bottom", "Left" }
            .Select(p => (RectTransform)Make("Crosshair" + p, crosshair, default, typeof(RectTransform)).transform).ToArray());
        ui.winText = Text("WinText", canvas).gameObject;
        // The win text, shop and escape menu are hidden only after their children exist. Find
        // still reaches hidden objects.
        ui.winText.SetActive(false);
        ui.deathOverlayUI = Add<Image>(Make("DeathOverlay", canvas), i => i.color = new Color(0, 0, 0, 0));
        ui.shopUI = Make("Shop", canvas);
        // The five category columns are made under Shop in this order and handed to ShopManager as
        // weaponCategoryParents.
        var columns = new[] { "Pistols", "Rifles", "Shotguns", "UtilityItems", "Deployables" }.Select(c => Make(c, ui.shopUI).transform).ToArray();
        ui.shopUI.SetActive(false);
        ui.escapeMenuParent = Make("EscapeMenu", canvas);
        ui.lookSensitivitySlider = Add<Slider>(Make("SensitivitySlider", ui.escapeMenuParent));
        ui.escapeMenuParent.SetActive(false);

        var gameManagerObject = Make("GameManager");
        Add<NetworkObject>(gameManagerObject);
        var game = Add<GameManager>(gameManagerObject);
        game.uiManager = ui;
        // Wave spawning is disabled only when TIMED_MATCH is exactly "1". An unset variable or any
        // other value leaves it on.
        game.disableWaveSpawning = Environment.GetEnvironmentVariable("TIMED_MATCH") == "1";
        game.respawnPoints = respawnPoints.Select(r => r.transform).ToArray();
        game.starterWeapons = new List<WeaponScriptableObject> { content.pistol, content.rifle, content.shotgun };
        // The marksman rifle is the only weapon outside the starter set, and the only one with a
        // nonzero price, 100.
        game.allWeapons = new List<WeaponScriptableObject> { content.pistol, content.rifle, content.shotgun, content.marksmanRifle };
        game.allUtilityItems = new List<UtilityItemSO> { content.medkit };
        game.allDeployables = new List<DeployableSO> { content.towerItem };
        game.levelLayermask = 1 << LevelLayer;
        game.targetEnemiesLayerMask = 1 << EnemyLayer;
        game.targetPlayerLayerMask = 1 << PlayerLayer;
        game.soundManager = Add<SoundManager>(gameManagerObject, s =>
        {
            s.soundPrefab = content.soundPrefab;
            // Each sound id gets one silent half-second clip of the same name: 22050 samples at
            // 44100 Hz, mono. The weapons' shootSoundID values, such as "p1", are among these ids.
            s.soundEffects = Content.SoundIds.Select(id => new SoundManager.SFXParameters
            {
                sfxName = id, clip = new[] { AudioClip.Create(id, 22050, 1, 44100, false) },
            }).ToList();
        });
        // Each effect prefab is registered under its id, such as "impact", not under its "FX_"
        // object name.
        game.vfxManager = Add<VFXManager>(gameManagerObject, v => v.vfxList = content.effects
            .Select(e => new VFXManager.VFXParameters { vfxName = e.Key, effect = e.Value }).ToList());
        game.waveManager = Add<WaveManager>(gameManagerObject, w =>
        {
            w.enemySpawners = spawners;
            // Crawlers join from wave 0 with multiplier 1, and devils from wave 2 with multiplier
            // 0.5.
            w.waveTemplate = new WaveManager.WaveTemplate
            {
                enemies = new List<WaveManager.EnemyTemplate>
                {
                    new WaveManager.EnemyTemplate { enemyPrefab = content.crawler, multiplier = 1, startWave = 0 },
                    new WaveManager.EnemyTemplate { enemyPrefab = content.devil, multiplier = 0.5f, startWave = 2 },
                },
            };
        });
        game.settingsManager = Add<SettingsManager>(gameManagerObject);
        game.shopManager = Add<ShopManager>(gameManagerObject, s =>
        {
            s.weaponCategoryParents = columns;
            s.shopListingPrefab = content.shopListing;
        });
        // The lambda reads game.settingsManager when the slider changes, not when it is attached.
        ui.lookSensitivitySlider.onValueChanged += _ => game.settingsManager.UpdateGameSettings();
    }

    /// <summary>Assets and prefabs of the game scene.</summary>
    sealed class Content
    {
        /// <summary>
        /// The ids include each weapon's shoot sound, "p1", "rifle", "shotgun" and "marksman", so
        /// the SoundManager list built from them covers all four.
        /// </summary>
        public static readonly string[] SoundIds =
            { "p1", "rifle", "shotgun", "marksman", "hit", "headshot", "kill_player", "gold", "heal", "dash_whoosh", "footstep" };

        public readonly WeaponScriptableObject pistol, rifle, shotgun, marksmanRifle;
        public readonly UtilityItemSO medkit;
        public readonly DeployableSO towerItem;
        public readonly GameObject player, crawler, devil, soundPrefab, shopListing;
        public readonly Dictionary<string, GameObject> effects;

        public Content()
        {
            // Arguments are name, type, automatic, fire rate, magazine, damage, sound and price.
            // The pistol is semi-automatic, with fire rate 5, 12 rounds, damage 10, and is free.
            pistol = Weapon("Pistol", WeaponType.Pistol, false, 5, 12, 10, "p1", 0);
            rifle = Weapon("Rifle", WeaponType.Rifle, true, 10, 30, 8, "rifle", 0);
            rifle.canScope = true;
            shotgun = Weapon("Shotgun", WeaponType.Shotgun, false, 1.5f, 6, 5, "shotgun", 0);
            // The shotgun fires 8 pellets a shot with base spread 5.
            shotgun.bulletsPerShot = 8;
            shotgun.baseSpread = 5;
            marksmanRifle = Weapon("Marksman Rifle", WeaponType.Rifle, true, 4, 20, 15, "marksman", 100);
            marksmanRifle.canScope = true;
            medkit = ScriptableObject.CreateInstance<UtilityItemSO>();
            medkit.itemName = "Medkit";
            medkit.value = 25;
            medkit.healthGain = 10;
            towerItem = ScriptableObject.CreateInstance<DeployableSO>();
            towerItem.itemName = "Tower";
            towerItem.value = 75;

            // Effect prefabs are named "FX_" plus their id, which is how the program's show
            // command finds effects.
            effects = new[] { "impact", "explosion", "gold", "giant_footstep" }.ToDictionary(id => id, id => Make("FX_" + id));
            soundPrefab = Make("Sound");
            Add<AudioSource>(soundPrefab);
            shopListing = Make("ShopListing", null, default, typeof(RectTransform));
            Add<ShopListingUI>(shopListing, l =>
            {
                l.weaponName = Text("WeaponName", shopListing);
                l.price = Text("Price", shopListing);
                l.noBuyIndicator = Add<Image>(Make("NoBuyIndicator", shopListing));
            });
            // The weapons are made above these calls because Player() lists the pistol, rifle and
            // shotgun. Tower() runs last and fills towerItem's prefab.
            player = Player();
            crawler = Crawler();
            devil = Devil();
            towerItem.deployablePrefab = Tower();
        }

        static WeaponScriptableObject Weapon(string name, WeaponType type, bool automatic, float fireRate, float magazine, float damage, string sound, float price)
        {
            var weapon = ScriptableObject.CreateInstance<WeaponScriptableObject>();
            // Name and weaponName are the same, and the current magazine starts full.
            weapon.name = weapon.weaponName = name;
            weapon.weaponType = type;
            weapon.isAutomatic = automatic;
            weapon.fireRate = fireRate;
            weapon.magazineCount = weapon.curMagazineCount = magazine;
            weapon.damage = damage;
            weapon.shootSoundID = sound;
            weapon.value = price;
            weapon.gunPrefab = Make(name + "Model");
            return weapon;
        }

        GameObject Player()
        {
            var root = Make("Player", null, Origin);
            // The layer is set right after creation, before any child is made, so every child of
            // the player inherits PlayerLayer.
            root.tag = "Player";
            root.layer = PlayerLayer;
            Add<NetworkObject>(root);
            Body(root, false);
            Box(root, new Vector3(0, 0.7f, 0), new Vector3(0.8f, 1.4f, 0.8f));
            // PlayerInput starts disabled on the prefab, so the program's input command skips it
            // while it stays disabled.
            Add<PlayerInput>(root).enabled = false;
            var holder = Make("CameraHolder", root, new Vector3(0, 1.8f, 0));
            var camera = Make("Camera", holder);
            Add<Camera>(camera).fieldOfView = 110;
            Add<AudioListener>(camera);
            // The gun holder hangs off the camera, offset right, down and forward, so it follows
            // the view.
            var gunHolder = Make("GunHolder", camera, new Vector3(0.3f, -0.3f, 0.5f));
            var viewmodel = Add<Animator>(gunHolder);
            viewmodel.AddState("Idle", "", null, 0);
            viewmodel.AddState("Reload", "Reloading", "Reload", 1f);
            var thirdPerson = Make("ThirdPerson", root);
            Add<Animator>(thirdPerson);
            var ragdoll = Add<RagdollController>(thirdPerson);
            Add<SkinnedMeshRenderer>(Make("Mesh", thirdPerson));
            var torso = Make("Torso", thirdPerson, new Vector3(0, 0.7f, 0));
            // Torso and head are kinematic without gravity, so physics does not move them and they
            // follow the hierarchy.
            Body(torso, true, false);
            Box(torso, Vector3.zero, new Vector3(0.7f, 1.4f, 0.5f));
            var head = Make("Head", thirdPerson, new Vector3(0, 1.65f, 0));
            head.tag = "Head";
            Body(head, true, false);
            Box(head, Vector3.zero, new Vector3(0.5f, 0.5f, 0.5f));
            Add<PlayerController>(root, p =>
            {
                p.maxStamina = 100;
                p.staminaRegen = 10;
                p.dashStaminaCost = 30;
                p.jumpForce = 300;
                p.fovSmoothing = 0.002f;
                p.speedCutoffFOV = 10;
                p.maxRange = 200;
                // This mask is 1 | 8 | 64 | 128 = 201. It also includes layer 0, where the tower
                // and other unlayered objects stay.
                p.shootLayerMask = 1 | 1 << PlayerLayer | 1 << EnemyLayer | 1 << LevelLayer;
                p.cameraHolder = holder.transform;
                p.gunHolder = gunHolder.transform;
                p.anim = viewmodel;
                p.thirdPersonParent = thirdPerson.transform;
                p.rc = ragdoll;
                p.weapons = new List<WeaponScriptableObject> { pistol, rifle, shotgun };
            });
            return root;
        }

        /// <summary>
        /// The layer is set before the head is made, so the head is also on EnemyLayer. The box is
        /// centred at half its height, so an enemy stands on its origin; for a crawler, height 1
        /// gives centre 0.5.
        /// </summary>
        static GameObject EnemyBody(string name, Vector3 size, float headHeight, float speed, float stoppingDistance)
        {
            var root = Make(name);
            root.layer = EnemyLayer;
            Add<NetworkObject>(root);
            Add<Animator>(root);
            Add<NetworkAnimator>(root);
            Add<NavMeshAgent>(root, a => { a.speed = speed; a.stoppingDistance = stoppingDistance; });
            Body(root, true, false);
            Add<NetworkRigidbody>(root);
            Box(root, new Vector3(0, size.y / 2, 0), size);
            Add<RagdollController>(root);
            var head = Make("Head", root, new Vector3(0, headHeight, 0));
            head.tag = "Head";
            Body(head, true, false);
            Box(head, Vector3.zero, Vector3.one * 0.5f);
            return root;
        }

        /// <summary>
        /// The RagdollController is taken from the root, so EnemyBody must have built the root
        /// first. The attack point sits 1 forward and 0.5 up.
        /// </summary>
        static void Enemy(EnemyController e, GameObject root, float health, float damage, float gold)
        {
            e.maxHealth = health;
            e.attackDamage = damage;
            e.goldReward = gold;
            e.rc = root.GetComponent<RagdollController>();
            e.attackPoint = Make("AttackPoint", root, new Vector3(0, 0.5f, 1f)).transform;
        }

        GameObject Crawler()
        {
            // The crawler is 1 by 1 by 1.2 with its head at 1.25. It moves at speed 3.5 and stops
            // 3 from its target. Its health is 20, its damage 2 and its gold reward 10.
            var root = EnemyBody("Crawler", new Vector3(1, 1, 1.2f), 1.25f, 3.5f, 3f);
            var anim = root.GetComponent<Animator>();
            anim.AddState("Walk", "", "Grounded", 0.5f, (0.25f, "Footstep"));
            anim.AddState("InAir", "InAir", "Attack", 0, (0f, "Leap"));
            Add<EnemyController>(root, e => Enemy(e, root, 20, 2, 10));
            return root;
        }

        GameObject Devil()
        {
            // The devil is 2 by 3 by 2 with its head at 3.4. It moves at speed 2 and stops 12
            // away, to fire from range.
            var root = EnemyBody("Devil", new Vector3(2, 3, 2), 3.4f, 2f, 12f);
            var anim = root.GetComponent<Animator>();
            anim.AddState("Walk", "", null, 1f, (0.25f, "LeftFootstep"), (0.75f, "RightFootstep"));
            anim.AddState("Attacking", "Attacking", "Attack", 2f, (0.2f, "SpawnProjectile"), (1.2f, "LaunchProjectile"));
            // The devil's projectile is kinematic, with explosion radius 3 and a 1-unit trigger
            // box.
            var projectile = Projectile("DevilProjectile", 3, 1, true);
            // Enemy takes an EnemyController, so DevilController must derive from it. The devil
            // has a DevilController instead of a plain EnemyController.
            Add<DevilController>(root, d =>
            {
                // Health 100, damage 10 and gold reward 50. The hands are 1.3 to each side, 2.5 up
                // and 1.5 forward.
                Enemy(d, root, 100, 10, 50);
                d.despawnDelay = 3;
                d.leftFoot = Make("LeftFoot", root, new Vector3(-0.5f, 0, 0)).transform;
                d.rightFoot = Make("RightFoot", root, new Vector3(0.5f, 0, 0)).transform;
                d.shootPoint = Make("LeftHand", root, new Vector3(-1.3f, 2.5f, 1.5f)).transform;
                d.shootPoint2 = Make("RightHand", root, new Vector3(1.3f, 2.5f, 1.5f)).transform;
                d.devilProjectilePrefab = projectile;
                d.projectileSize = 1;
                d.useBothHands = true;
            });
            return root;
        }

        static GameObject Projectile(string name, float radius, float size, bool kinematic)
        {
            var root = Make(name);
            Add<NetworkObject>(root);
            Body(root, kinematic, false);
            // The box is a trigger, so a projectile passes through colliders instead of bouncing
            // off them.
            Box(root, Vector3.zero, Vector3.one * size, true);
            Add<Projectile>(root).explosionRadius = radius;
            return root;
        }

        static GameObject Tower()
        {
            // No layer is set, so the tower and its children stay on layer 0, which the player's
            // shoot mask includes.
            var root = Make("Tower");
            Add<NetworkObject>(root);
            Box(root, new Vector3(0, 0.25f, 0), new Vector3(1, 0.5f, 1));
            var yRot = Make("YRot", root, new Vector3(0, 0.5f, 0));
            var xRot = Make("XRot", yRot);
            Add<Tower>(root, t =>
            {
                t.baseDamage = 10;
                t.baseHealth = 100;
                t.yRot = yRot.transform;
                t.xRot = xRot.transform;
                t.shootPoint = Make("ShootPoint", xRot, new Vector3(0, 0, 0.8f)).transform;
                t.rangeIndicator = Make("RangeIndicator", root);
                // Made inside the Content constructor, still inside its Prefab call, so this
                // projectile is a prefab too. Unlike the devil's, it is not kinematic, with
                // explosion radius 2 and a 0.3 box.
                t.projectile = Projectile("TowerProjectile", 2, 0.3f, false);
                t.muzzleFlash = Make("MuzzleFlash");
                // 64 | 128 = 192: enemies and level geometry.
                t.blockingLayers = 1 << EnemyLayer | 1 << LevelLayer;
            });
            return root;
        }
    }
}
