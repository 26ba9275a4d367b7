// Stands in for the Unity scene and prefab assets: builds them in code, with blank
// named placeholder art, the layers and the collision matrix.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Scene
{
    /// <summary>
    /// Each call makes a new sprite that carries only its name, so two calls with the same name
    /// give two distinct objects.
    /// </summary>
    static Sprite Art(string name) => new Sprite { name = name };
    /// <summary>
    /// Numbering starts at 1: Arts("foom", 3) gives sprites named foom1, foom2 and foom3.
    /// </summary>
    static Sprite[] Arts(string name, int count) => Enumerable.Range(1, count).Select(i => Art(name + i)).ToArray();
    static AudioClip Clip(string name) => new AudioClip { name = name };

    /// <summary>
    /// Runs the optional setter on the new component before returning it, so callers can configure
    /// components inline; a null setter just adds the component.
    /// </summary>
    static T Add<T>(GameObject go, Action<T> set = null) where T : Component, new()
    {
        var c = go.AddComponent<T>();
        set?.Invoke(c);
        return c;
    }

    static GameObject Thing(string name, string layer = "Default", Transform parent = null, float x = 0, float y = 0)
    {
        var go = new GameObject(name) { layer = LayerMask.NameToLayer(layer) };
        // The parent is set before the local position because the parent setter keeps the world
        // position; assigning localPosition afterwards makes x and y offsets from the parent,
        // whereas the other order would leave them as world coordinates.
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, 0);
        // Every Thing gets a SpriteRenderer whose sprite is named after the object, including
        // feet, triggers and the player.
        Add<SpriteRenderer>(go, r => r.sprite = Art(name));
        return go;
    }

    static void Box(GameObject go, float w, float h, bool trigger = false) =>
        Add<BoxCollider2D>(go, b => { b.size = new Vector2(w, h); b.isTrigger = trigger; });

    static Rigidbody2D Body(GameObject go, bool kinematic, float mass = 1, float gravity = 1) =>
        Add<Rigidbody2D>(go, b => { b.isKinematic = kinematic; b.mass = mass; b.gravityScale = gravity; });

    /// <summary>
    /// Takes the new object out of the scene as a prefab; with a resourceName it can also be
    /// fetched through Resources.Load.
    /// </summary>
    static GameObject Effect(string name, string resourceName = null) => Host.Asset(Thing(name), resourceName);

    static GameObject Shot(string name, string layer, Vector2 direction, GameObject impact, bool crater = false, bool physics = false)
    {
        var go = Thing(name, layer);
        Box(go, 0.3f, 0.3f);
        // Kinematic unless physics launches it: a physics-launched shot gets a dynamic body,
        // fSpeed 600 and drift 0.2, and every other shot gets speed 0 and no drift.
        Body(go, !physics);
        Add<Projectile>(go, p =>
        {
            p.DamageOnHit = 1;
            p.Lifetime = 3;
            p.vDirection = direction;
            p.ShouldCraterTerrain = crater;
            p.UsePhysicsToLaunch = physics;
            p.fSpeed = physics ? 600 : 0;
            p.PhysicsLaunchDrift = physics ? 0.2f : 0;
            p.ParticleOnImpact = impact;
            p.idleSprites = Arts(name, 2);
        });
        return Host.Asset(go);
    }

    static ShotInfo Shots(GameObject projectile, int shots, float betweenShots, float betweenBursts, bool autoFire = false) =>
        new ShotInfo { ProjectileToFire = projectile, ShotsInBurst = shots, DelayBetweenShotsInBurst = betweenShots, DelayBetweenBursts = betweenBursts, OnceBurstStartsAutoFireOn = autoFire };

    /// <summary>
    /// Shared by monsters, allies and cages: feet start empty, ground is the Ground layer only, and
    /// idle sprites follow the object's name, as in enemy_tank1 and enemy_tank2.
    /// </summary>
    static T Enemy<T>(GameObject go, float speed, float health, params ShotInfo[] attacks) where T : EnemyController, new() =>
        Add<T>(go, e =>
        {
            e.MoveTowardPlayerSpeed = speed;
            e.Health = health;
            e.Attacks = attacks;
            e.collisionFeet = new GameObject[0];
            e.m_whatIsGround = LayerMask.GetMask("Ground");
            e.idleSprites = Arts(go.name, 2);
        });

    static GameObject Monster<T>(string name, float w, float h, bool dynamic, float speed, float health, Action<T> set, params ShotInfo[] attacks) where T : EnemyController, new()
    {
        var go = Thing(name, "Monster");
        Box(go, w, h);
        Body(go, !dynamic);
        var enemy = Enemy<T>(go, speed, health, attacks);
        // The setter runs after Enemy's defaults, so it can override them, as the chopper does
        // with MoveDirection.
        set?.Invoke(enemy);
        return Host.Asset(go, name);
    }

    static GameObject Block(string name, bool mine)
    {
        var go = Thing(name, "Ground");
        Box(go, 2, 2);
        Add<GroundBlockMovementScript>(go, g => { g.WidthInUnits = 2; g.BombedOutSprite = Art("crater"); });
        if (mine)
        {
            // The child sits at local (0, 1), the top edge of the 2-unit block, so its thin
            // trigger lies along the block's upper surface.
            var trigger = Thing("HurtTrigger", "Default", go.transform, 0, 1);
            Box(trigger, 1.6f, 0.4f, true);
            Add<HurtTrigger>(trigger, h => h.JumpForceOnTouch = 400);
        }
        return Host.Asset(go);
    }

    static void Cage(string name, AllyController.AttachStyle style, bool floating, bool jumpPower, bool floatTime, GameObject allyShot, GameObject shrapnel)
    {
        var go = Thing(name, "Cage");
        Box(go, 1, 1);
        Body(go, false);
        var feet = Thing("feet", "Cage", go.transform, 0, -0.55f);
        Box(feet, 0.8f, 0.1f, true);
        // The ally's name drops "Caged", so CagedBee holds an ally named Bee.
        var ally = Thing(name.Replace("Caged", ""), "Ally", go.transform);
        Body(ally, true);
        var purple = name == "CagedPurpleonian";
        // Only the exact name CagedPurpleonian gets an AllyPurpleonian; the cast to
        // AllyPurpleonian further down relies on that.
        var controller = purple ? Enemy<AllyPurpleonian>(ally, 8, 1) : Enemy<AllyController>(ally, 8, 1);
        controller.AttachToPlayerStyle = style;
        controller.AddsJumpPower = jumpPower;
        controller.AddPeachFloatTime = floatTime;
        // Purpleonian gets no attacks; the others fire allyShot three at a time, 0.15 s apart and
        // 2 s between bursts, with auto-fire on except for the stack_on_head allies Poot and
        // Flappy.
        controller.Attacks = purple ? new ShotInfo[0] : new[] { Shots(allyShot, 3, 0.15f, 2f, style != AllyController.AttachStyle.stack_on_head) };
        if (purple)
        {
            var laser = new GameObject("purple_laser");
            laser.transform.parent = ally.transform;
            Add<MeshFilter>(laser);
            // The laser mesh starts with its renderer disabled; laserBone points at the ally
            // object itself.
            Add<MeshRenderer>(laser, r => { r.enabled = false; r.material = new Material { name = "purple_laser" }; });
            ((AllyPurpleonian)controller).laserBone = ally;
        }
        // The cage root gets its own CageScript through Enemy, with speed 5 and health 1,
        // alongside the ally it holds.
        var cage = Enemy<CageScript>(go, 5, 1);
        cage.FloatingCage = floating;
        cage.FloatingImpetusPerSecond = 1500;
        cage.CageShrapnel = shrapnel;
        cage.AllyTrappedInMe = ally;
        // Replaces the empty feet array that Enemy set with the trigger strip just below the cage.
        cage.collisionFeet = new[] { feet };
        // Asset takes the cage out together with its feet, ally and laser children; nothing is
        // returned, so cages are reached only by name.
        Host.Asset(go, name);
    }

    /// <summary>The layers, the prefabs and the scene; wave and afk are the MasterController's inspector fields.</summary>
    public static void Build(int wave, bool afk)
    {
        // Each pair of named layers stops colliding in both directions; for example, player shots
        // pass through the player and through allies.
        foreach (var (a, b) in new[] { ("Player", "PlayerProjectile"), ("Player", "Ally"), ("PlayerProjectile", "PlayerProjectile"),
            ("Monster", "Monster"), ("Monster", "MonsterProjectile"), ("MonsterProjectile", "MonsterProjectile"), ("MonsterProjectile", "PlayerProjectile"),
            ("Cage", "Cage"), ("Cage", "Monster"), ("Cage", "MonsterProjectile") })
            Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer(a), LayerMask.NameToLayer(b));
        // Runs over all 32 layer indices, so objects on NoCollide, such as the cage shrapnel,
        // collide with no layer.
        for (int i = 0; i < 32; i++) Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("NoCollide"), i);

        // Every shot here uses sparks as its impact, and the boss turrets use it too; dust is the
        // crushed-building particle.
        var sparks = Effect("sparks");
        var dust = Effect("dust");
        var ground = Block("ground_block", false);
        var mine = Block("mine_block", true);
        var bossMine = Block("boss_mine_block", true);

        var warning = Thing("MineWarning");
        Add<AlartScript>(warning, a => a.alartSprites = Arts("mine_warning", 2));
        Body(warning, true);
        Host.Asset(warning, "MineWarning");
        Add<ExplosionScript>(Effect("MineExplosion", "MineExplosion"), e => { e.fLifeTime = 1; e.fFrameTime = 0.1f; e.FoomSprites = Arts("foom", 3); });
        var hurt = Thing("BombedOutHurtTrigger");
        Box(hurt, 1.6f, 1.6f, true);
        Add<HurtTrigger>(hurt, h => h.JumpForceOnTouch = 400);
        Host.Asset(hurt, "BombedOutHurtTrigger");
        // Each building is a trigger on the Building layer with health 1, and its crushed sprite
        // is its name plus _crushed, for example building_puppies_crushed.
        foreach (var name in new[] { "building_babies", "building_justice", "building_medicine", "building_puppies" })
        {
            var building = Thing(name, "Building");
            Box(building, 1.6f, 1.5f, true);
            Add<CrushableBuilding>(building, c => { c.Health = 1; c.CrushedSprite = Art(name + "_crushed"); c.CrushedParticle = dust; });
            Host.Asset(building, name);
        }
        var comboText = new GameObject("CrushComboText");
        Add<TextMesh>(comboText);
        Add<InGameTextScript>(comboText);
        Host.Asset(comboText, "CrushComboText");
        Effect("LaserImpact", "LaserImpact");

        var enemyShot = Shot("enemy_shot", "MonsterProjectile", new Vector2(-1, 0), sparks);
        var bomb = Shot("bomb", "MonsterProjectile", new Vector2(0, -1), sparks, crater: true);
        // ALART gets no resource name; the jet holds it through its ALART field.
        var alart = Effect("ALART");
        Add<AlartScript>(alart, a => a.alartSprites = Arts("alart", 2));
        // No ShotInfo is passed, so the params array is empty and the spike wall has no attacks
        // and a speed of 0.
        Monster<EnemyStaicHazard>("enemy_spike_wall", 0.6f, 1, false, 0, 1, e => e.bStaticObstacle = true);
        Monster<EnemyController>("enemy_tank", 1.6f, 1, false, 1, 2, null, Shots(enemyShot, 2, 0.3f, 2.5f));
        Monster<EnemyController>("enemy_robot", 1, 2, true, 1.5f, 3, null, Shots(enemyShot, 3, 0.15f, 3));
        // The mortar shell is the only physics-launched shot: it is aimed up and back at (-0.5, 1)
        // and craters the terrain like the bomb.
        Monster<EnemyController>("enemy_mortar", 1.2f, 1.2f, true, 1, 2, null,
            Shots(Shot("mortar_shell", "MonsterProjectile", new Vector2(-0.5f, 1), sparks, crater: true, physics: true), 1, 0, 3));
        Monster<EnemyController>("enemy_chopper", 1.6f, 0.8f, false, 2, 2, e => e.MoveDirection = new Vector2(1, 0),
            Shots(Shot("chopper_shot", "MonsterProjectile", new Vector2(0.3f, -1), sparks), 1, 0, 2));
        Monster<EnemyJet>("enemy_jet", 1.6f, 0.6f, false, 15, 1, e => e.ALART = alart, Shots(enemyShot, 2, 0.1f, 1.5f));
        Monster<BossNose>("boss_nose", 3, 4, false, 0, 1, b =>
        {
            b.attachedGuns = new List<GameObject>();
            b.ParticleOnTurretsFromDamageTransfer = sparks;
            b.ShipNameList = new[] { "S.S. Goodwill", "H.M.S. Band-Aid", "Relief Barge Kindness" };
        });
        for (int i = 1; i <= 3; i++) Effect("boss_body_0" + i, "boss_body_0" + i);
        Monster<BossTurret>("boss_turret", 0.8f, 0.8f, false, 0, 1, null, Shots(enemyShot, 3, 0.2f, 2.5f));
        Monster<EnemyController>("boss_bomb_hatch", 0.8f, 0.6f, false, 0, 1, e => e.MoveDirection = Vector2.zero, Shots(bomb, 1, 0, 3));

        var allyShot = Shot("ally_shot", "PlayerProjectile", new Vector2(1, 0), sparks);
        // Shrapnel sits on NoCollide with a dynamic body and has no resource name; only the cages
        // reference it.
        var shrapnel = Thing("cage_shrapnel", "NoCollide");
        Body(shrapnel, false);
        Host.Asset(shrapnel);
        var (orbit, stick, stack) = (AllyController.AttachStyle.orbit_player, AllyController.AttachStyle.stick_to_player, AllyController.AttachStyle.stack_on_head);
        Cage("CagedCrab", stick, false, false, false, allyShot, shrapnel);
        Cage("CagedBlood", orbit, false, true, false, allyShot, shrapnel);
        Cage("CagedBee", orbit, true, false, false, allyShot, shrapnel);
        Cage("CagedPoot", stack, false, false, true, allyShot, shrapnel);
        Cage("CagedFlappy", stack, true, true, false, allyShot, shrapnel);
        Cage("CagedMouth", stick, true, false, true, allyShot, shrapnel);
        Cage("CagedPurpleonian", orbit, true, false, false, allyShot, shrapnel);

        var player = Thing("TestMans", "Player");
        Box(player, 1, 1);
        Body(player, false, 2, 3);
        // Unlike the cage's feet, the player's feet have no collider; they are just a child placed
        // 0.55 below the centre.
        var feet = Thing("feet", "Player", player.transform, 0, -0.55f);
        var peach = Effect("PeachFloatParticle");
        Add<ParticleSystem>(peach);
        Add<PlayerController>(player, p =>
        {
            p.MaxHealth = 3;
            p.idleSprites = Arts("monster_idle", 2);
            p.injuredSprites = Arts("monster_hurt", 2);
            p.texHeartIcon = new Texture { name = "heart" };
            p.fontStyle = new GUIStyle { fontSize = 20 };
            p.collisionFeet = new[] { feet };
            // The player stands on both the Ground and Building layers, while Enemy gives enemies
            // Ground only.
            p.m_whatIsGround = LayerMask.GetMask("Ground", "Building");
            p.Attack = Shots(Shot("player_shot", "PlayerProjectile", new Vector2(1, 0), sparks), 3, 0.1f, 0.4f);
            p.DoubleJumpParticle = Effect("DoubleJumpParticle");
            p.PeachFloatParticle = peach;
            p.Speakerbox = Add<AudioSource>(player);
            // Every public AudioClip field of PlayerController gets a clip named after that field,
            // so the sounds Host records are those field names.
            foreach (var f in typeof(PlayerController).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
                f.SetValue(p, Clip(f.Name));
        });
        // The configured player is a prefab; the live player is the clone made below.
        Host.Asset(player);

        // The scene.
        Screen.width = 1024;
        // Orthographic size 7 shows 14 units of height, and aspect 12/7 gives 24 of width, so a
        // point 12 units right of the camera maps to viewport x 12 / 24 + 0.5 = 1.
        Add<Camera>(new GameObject("Main Camera"), c => { c.orthographicSize = 7; c.aspect = 12f / 7f; c.transform.position = new Vector3(0, 0, -10); });
        Add<MasterControllerScript>(new GameObject("MasterController"), m =>
        {
            // The block prefabs are listed as plain, mine and boss mine, at indices 0, 1 and 2.
            m.GroundBlockTypePrefabs = new[] { ground, mine, bossMine };
            m.PlayerPrefab = player;
            m.fGroundMovespeedBase = 5;
            m.iWhatWaveIsIt = wave;
            m.bAlviriaAFK = afk;
        });
        var testMans = GameObject.Instantiate(player);
        // Instantiate appends "(Clone)" to the name, so this line restores the prefab's name,
        // TestMans.
        testMans.name = "TestMans";
        testMans.transform.position = new Vector3(-3, 2, 0);
        var waveInfo = new GameObject("WaveInfoSprite");
        // Its SpriteRenderer starts disabled, and WaveInfoManager holds wave1 to wave8; unlike the
        // prefabs, this object stays in the scene.
        Add<SpriteRenderer>(waveInfo, r => r.enabled = false);
        Add<WaveInfoManager>(waveInfo, w => w.WaveInfoSprites = Arts("wave", 8));
    }
}
