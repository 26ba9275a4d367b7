/*
 * Drives the game end to end through the Play and Host helpers, one test per feature. Each test
 * starts a run, sometimes at a chosen wave, on the title screen or with no input. It then steps
 * time with or without held keys and checks scene objects, score, on-screen texts, played sounds
 * and the count of Host.Textures, which is three at the start of a run. Play.Until is asserted
 * true for events whose timing is not fixed, with an upper time limit. Only Quit goes through
 * Program.Run and reads the text it writes.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>One short test for each job of the game.</summary>
public class JobTests
{
    /// <summary>
    /// Gives the arguments to Program.Run with a StringWriter as its output, so the whole printed
    /// log comes back as one string.
    /// </summary>
    static string Run(params string[] args)
    {
        var output = new StringWriter();
        Program.Run(args, output);
        return output.ToString();
    }

    /// <summary>
    /// Height of the player's feet: the bottom of its box collider bounds, which follow the
    /// transform plus the collider offset, so jumps and landings are compared on the same edge.
    /// </summary>
    static float GroundY(GameObject player) => player.GetComponent<BoxCollider2D>().bounds.min.y;

    /// <summary>
    /// On the title screen the ground still scrolls: the leftmost block moves more than 5 units
    /// left in 2 s. Meanwhile the block count stays at -15 and the player stays at x = -3.
    /// </summary>
    [Fact]
    public void TitleScreen()
    {
        var mcs = Play.Start(title: true);
        var firstBlock = Play.All<GroundBlockMovementScript>().OrderBy(b => b.transform.position.x).First();
        float x = firstBlock.transform.position.x;
        Play.Hold(2);
        Assert.Contains("Press Space to", Host.Texts);
        Assert.Contains("Score: 0", Host.Texts);
        Assert.Contains("Wave: 1", Host.Texts);
        Assert.True(firstBlock.transform.position.x < x - 5);
        Assert.Equal(-15, mcs.iBlockCountThisWave);
        Assert.Equal(-3f, Play.Player.transform.position.x);
    }

    /// <summary>
    /// Starting a run shows the wave 1 banner with the first of WaveInfoSprites; the score is read
    /// at the moment the block count first reaches 2.
    /// </summary>
    [Fact]
    public void StartARun()
    {
        var mcs = Play.Start();
        Assert.Contains("WAVE 1", Host.Texts);
        var banner = GameObject.Find("WaveInfoSprite");
        Assert.True(banner.GetComponent<SpriteRenderer>().enabled);
        Assert.Same(banner.GetComponent<WaveInfoManager>().WaveInfoSprites[0], banner.GetComponent<SpriteRenderer>().sprite);
        Assert.True(Play.Until(() => mcs.iBlockCountThisWave == 2, 10));
        Assert.Equal(30, mcs.iScore);
    }

    /// <summary>
    /// Blocks present at the start all read as null after 8 s. New blocks keep appearing beyond x =
    /// 20, and none is left behind past x = -13.
    /// </summary>
    [Fact]
    public void EndlessGround()
    {
        Play.Start();
        var first = Play.All<GroundBlockMovementScript>();
        Play.Hold(8);
        Assert.All(first, b => Assert.True(b == null));
        // Waits up to 30 s for a ground block with an AlartScript among its children, as
        // MineWarning objects have.
        Assert.True(Play.Until(() => Play.All<AlartScript>().Any(a => a.GetComponentInParent<GroundBlockMovementScript>() != null), 30));
        var blocks = Play.All<GroundBlockMovementScript>();
        Assert.Contains(blocks, b => b.transform.position.x > 20);
        Assert.All(blocks, b => Assert.True(b.transform.position.x >= -13));
        // GetGroundMoveSpeed is in units per second.
        var block = blocks.First(b => b.transform.position.x > 0 && b.bMadeFirstMove);
        float x = block.transform.position.x;
        Play.Hold(1);
        Assert.Equal(x - 5, block.transform.position.x, 3);
    }

    /// <summary>
    /// Ground speed follows the player's offset from x = -3: one unit right (x = -2) gives 7 and
    /// one unit left (x = -4) gives 3, that is 5 plus 2 per unit. The enemy speed multiplier stays
    /// 1 at that offset.
    /// </summary>
    [Fact]
    public void Steering()
    {
        var mcs = Play.Start();
        Play.Hold(1.5f, KeyCode.RightArrow);
        Assert.Equal(-2f, Play.Player.transform.position.x, 3);
        Assert.Equal(1f, mcs.GetEnemySpeedMultiplier(), 3);
        Assert.Equal(7f, mcs.GetGroundMoveSpeed(), 3);
        Play.Hold(3, KeyCode.LeftArrow);
        Assert.Equal(-4f, Play.Player.transform.position.x, 3);
        Assert.Equal(3f, mcs.GetGroundMoveSpeed(), 3);
    }

    /// <summary>
    /// Without freed allies, a second Up press in the air makes no double-jump particle, and the
    /// player lands back near its start height. Once CagedFlappy and CagedPoot are freed, the
    /// second press makes one, and holding Up later turns the body kinematic so it hangs with the
    /// float particle shown.
    /// </summary>
    [Fact]
    public void JumpDoubleJumpAndFloat()
    {
        Play.Start();
        var player = Play.Player.gameObject;
        var body = player.GetComponent<Rigidbody2D>();
        float ground = GroundY(player);
        Assert.Equal(0, body.velocity.y);
        Play.Hold(0.3f, KeyCode.UpArrow);
        Assert.True(GroundY(player) > ground + 1);
        Play.Hold(0.1f);
        Play.Hold(0.1f, KeyCode.UpArrow);
        Assert.False(Play.Named("DoubleJumpParticle(Clone)"));
        Assert.True(Play.Until(() => body.velocity.y == 0 && GroundY(player) < ground + 0.15f, 2));

        Play.Free("CagedFlappy");
        Play.Free("CagedPoot");
        Play.Hold(0.1f, KeyCode.UpArrow);
        Play.Hold(0.15f);
        Play.Hold(0.05f, KeyCode.UpArrow);
        Assert.True(Play.Named("DoubleJumpParticle(Clone)"));
        // The stub physics skips gravity and movement for kinematic bodies, which is why the
        // height can be compared for exact equality after 0.5 s.
        Assert.True(Play.Until(() => body.isKinematic, 2, KeyCode.UpArrow));
        float hanging = player.transform.position.y;
        Play.Hold(0.5f, KeyCode.UpArrow);
        Assert.Equal(hanging, player.transform.position.y);
        Assert.True(Play.Named("PeachFloatParticle(Clone)"));
    }

    /// <summary>
    /// A tank placed ahead of the player at x = 1 is shot down with Space held, scoring 200 and
    /// moving to the NoCollide layer.
    /// </summary>
    [Fact]
    public void Shoot()
    {
        var mcs = Play.Start();
        var tank = Play.Place("enemy_tank", 1, -2.5f).GetComponent<EnemyController>();
        Play.Hold(0.05f, KeyCode.Space);
        Assert.Contains("wavPlayerFire", Play.Sounds);
        Assert.Contains(Play.All<Projectile>(), p => p.name == "player_shot(Clone)" && p.transform.position.x > -3);
        Assert.True(Play.Until(() => tank.bHandledDead, 2, KeyCode.Space));
        Assert.Contains("wavShotHitAThing", Play.Sounds);
        Assert.Equal(200, mcs.iScore);
        Assert.Equal(LayerMask.NameToLayer("NoCollide"), tank.gameObject.layer);
        // A bare copy of the player's projectile, with no idle sprites and speed 6, must still
        // fly: from x = -8 it covers 6 × 0.5 = 3 units and ends at -5.
        var bare = Play.Place(Play.Player.Attack.ProjectileToFire, -8, 5).GetComponent<Projectile>();
        (bare.idleSprites, bare.fSpeed) = (new Sprite[0], 6);
        Play.Hold(0.5f);
        Assert.Equal(-5f, bare.transform.position.x, 3);
    }

    /// <summary>
    /// A crush bounces the player upward, so each building is placed right under the player at x =
    /// -3 only once it is falling again. ToList runs the lambda for both names in order.
    /// </summary>
    [Fact]
    public void CrushBuildings()
    {
        var mcs = Play.Start();
        var player = Play.Player;
        Play.Hold(0.3f, KeyCode.UpArrow);
        var buildings = new[] { "building_babies", "building_puppies" }.Select(name =>
        {
            Assert.True(Play.Until(() => player.GetComponent<Rigidbody2D>().velocity.y < 0, 1));
            var building = Play.Place(name, -3, -2.75f).GetComponent<CrushableBuilding>();
            Assert.True(Play.Until(() => building.bHandledDead, 2));
            return building;
        }).ToList();
        // Each of the two crushes adds 1100, and both the combo text mesh and the HUD line show
        // x2.
        Assert.Equal(2, player.iCrushedBuildingsCombo);
        Assert.Equal(1100 + 1100, mcs.iScore);
        Assert.Contains("Crush Chain: x2", Host.Texts);
        Assert.Equal("x2", Play.All<TextMesh>().Single().text);
        Assert.Equal(2, Play.Sounds.Count(s => s == "wavCrushBuilding"));
        Assert.All(buildings, b => Assert.Same(b.CrushedSprite, b.GetComponent<SpriteRenderer>().sprite));
        Assert.True(player.GetComponent<Rigidbody2D>().velocity.y > 0);
        Assert.True(Play.Until(() => player.iCrushedBuildingsCombo == 0, 2));
    }

    /// <summary>
    /// At wave 11 with no input, waits up to 40 s for four things: all six enemy kinds have
    /// appeared, a jet is past x = 20 with its ALART marker at x = 9.5, a MonsterProjectile-layer
    /// shot exists, and the first tank seen has moved over a unit left.
    /// </summary>
    [Fact]
    public void Enemies()
    {
        Play.Start(11, afk: true);
        var kinds = new[] { "enemy_spike_wall", "enemy_tank", "enemy_chopper", "enemy_robot", "enemy_mortar", "enemy_jet" };
        var seen = new System.Collections.Generic.HashSet<string>();
        bool marker = false, fired = false, moved = false;
        EnemyController tank = null;
        float tankX = 0;
        Assert.True(Play.Until(() =>
        {
            foreach (var e in Play.All<EnemyController>()) seen.Add(e.name.Replace("(Clone)", ""));
            // Each flag is ORed in, so a condition that holds only for a few frames stays
            // recorded.
            marker |= Play.All<EnemyJet>().Any(j => j.transform.position.x > 20) && Play.Named("ALART(Clone)")
                && Play.All<AlartScript>().Any(a => a.name == "ALART(Clone)" && a.transform.position.x == 9.5f);
            fired |= Play.All<Projectile>().Any(p => p.gameObject.layer == LayerMask.NameToLayer("MonsterProjectile"));
            // The first tank found is kept along with its x at that moment; later passes only
            // compare against it.
            if (tank == null && (tank = Play.All<EnemyController>().FirstOrDefault(e => e.name == "enemy_tank(Clone)")) != null) tankX = tank.transform.position.x;
            moved |= tank != null && tank.transform.position.x < tankX - 1;
            return marker && fired && moved && kinds.All(seen.Contains);
        }, 40));
    }

    /// <summary>
    /// A MineWarning parented to a block under the player goes off within one frame. Two textures
    /// remain instead of three and the player is thrown up. The block gets its bombed-out sprite,
    /// an explosion and a hurt trigger and moves to NoCollide, and the warning's body stops being
    /// kinematic.
    /// </summary>
    [Fact]
    public void MinesAndCraters()
    {
        Play.Start();
        var block = Play.Place(Play.Master.GroundBlockTypePrefabs[1], -3, -4);
        var warning = Play.Place("MineWarning", -3, -3.25f);
        warning.transform.parent = block.transform;
        Play.Hold(1 / 60f);
        Assert.Equal(2, Host.Textures.Count);
        Assert.True(Play.Player.GetComponent<Rigidbody2D>().velocity.y > 0);
        Assert.Same(block.GetComponent<GroundBlockMovementScript>().BombedOutSprite, block.GetComponent<SpriteRenderer>().sprite);
        Assert.NotNull(block.GetComponentInChildren<ExplosionScript>());
        Assert.Contains(Play.All<HurtTrigger>(), h => h.name == "BombedOutHurtTrigger(Clone)" && h.transform.parent == block.transform);
        Assert.False(warning.GetComponent<Rigidbody2D>().isKinematic);
        Assert.Equal(LayerMask.NameToLayer("NoCollide"), block.layer);
    }

    /// <summary>
    /// At wave 3 the idle player eventually dies, and the ground then freezes: a block keeps its x
    /// over 1 s. GAME OVER with the score and wave follows within 3.5 s, and the player is gone.
    /// Space then returns to the title with score 0 and three textures.
    /// </summary>
    [Fact]
    public void HitsDeathGameOverAndRestart()
    {
        var mcs = Play.Start(3);
        Assert.True(Play.Until(() => mcs.bPlayerDead, 120));
        var player = Play.Player.gameObject;
        var block = Play.All<GroundBlockMovementScript>().First();
        float x = block.transform.position.x;
        Play.Hold(1);
        Assert.Equal(x, block.transform.position.x);
        Assert.True(Play.Until(() => Host.Texts.Contains("GAME OVER"), 3.5f));
        Assert.True(player == null);
        Assert.Contains(mcs.iScore.ToString(), Host.Texts);
        Assert.Contains("Wave 3", Host.Texts);
        Play.Hold(1 / 60f, KeyCode.Space);
        Play.Hold(1);
        Assert.Contains("BE THE MONSTER!", Host.Texts);
        Assert.Equal(0, Play.Master.iScore);
        Assert.Equal(3, Host.Textures.Count);
    }

    /// <summary>
    /// Waits for wave 2 to produce a cage, then places one in the player's path. Shooting it with
    /// Space frees the ally, which becomes a child of the player and later fires ally shots.
    /// </summary>
    [Fact]
    public void CagesAndAllies()
    {
        var mcs = Play.Start(2);
        Assert.True(Play.Until(() => Play.All<CageScript>().Any(), 60));
        var cage = Play.Place("CagedCrab", 0, -2.5f);
        var ally = cage.GetComponent<CageScript>().AllyTrappedInMe.GetComponent<AllyController>();
        Assert.True(Play.Until(() => ally.CurrentState == AllyController.AllyState.attached, 3, KeyCode.Space));
        Assert.True(cage == null);
        Assert.True(Play.Named("cage_shrapnel(Clone)"));
        Assert.Contains("wavGainAlly", Play.Sounds);
        Assert.Contains(ally, Play.Player.listAttachedAllies);
        Assert.Same(Play.Player.transform, ally.transform.parent);
        Play.Hold(0.5f, KeyCode.Space);
        Assert.True(Play.Named("ally_shot(Clone)"));
        // Two hits on the same cage must lower ActiveCages by one only, so a broken cage is not
        // counted twice.
        var twice = Play.Place("CagedCrab", 4, 3).GetComponent<CageScript>();
        Play.Hold(1 / 60f);
        int cages = mcs.ActiveCages;
        twice.TakeDamage(1f);
        twice.TakeDamage(1f);
        Assert.Equal(cages - 1, mcs.ActiveCages);
    }

    /// <summary>
    /// A spike wall given 3 health dies within a second of the first purple ray, after exactly
    /// three ray sounds. The scene's only MeshRenderer is enabled meanwhile.
    /// </summary>
    [Fact]
    public void PurpleLaserAlly()
    {
        Play.Start(8);
        Play.Free("CagedPurpleonian");
        var wall = Play.Place("enemy_spike_wall", 5, -2.5f).GetComponent<EnemyController>();
        wall.Health = 3;
        Assert.True(Play.Until(() => Play.Sounds.Contains("wavPurpleRay"), 6));
        Assert.True(Play.Named("LaserImpact(Clone)"));
        Assert.True(Play.All<MeshRenderer>().Single().enabled);
        Assert.True(Play.Until(() => wall.bHandledDead, 1));
        Assert.Equal(3, Play.Sounds.Count(s => s == "wavPurpleRay"));
    }

    /// <summary>
    /// Wave 2 starts at a block count of -30. Blocks generated up to -1 leave the score unchanged
    /// modulo 100, and the block that brings the count to 0 adds 10.
    /// </summary>
    [Fact]
    public void Waves()
    {
        var mcs = Play.Start(afk: true);
        Assert.True(Play.Until(() => mcs.iWhatWaveIsIt == 2, 30));
        Assert.Equal(-30, mcs.iBlockCountThisWave);
        int score = mcs.iScore;
        Assert.True(Play.Until(() => mcs.iBlockCountThisWave == -1, 15));
        // Blocks score 10 each; everything else scores in hundreds.
        Assert.Equal(0, (mcs.iScore - score) % 100);
        Assert.True(Play.Until(() => mcs.iBlockCountThisWave == 0, 1));
        Assert.Equal(10, (mcs.iScore - score) % 100);
    }

    /// <summary>
    /// Wave 10 is a bonus stage at double speed (10) that brings buildings. Forcing the count to
    /// 100 ends it at once, moving to wave 11 with the bonus flag off.
    /// </summary>
    [Fact]
    public void BonusStage()
    {
        var mcs = Play.Start(10);
        Assert.True(Play.Until(() => mcs.bIsBonusStage, 10));
        Assert.Contains("BONUS STAGE!", Host.Texts);
        Assert.Equal(10f, mcs.GetGroundMoveSpeed());
        var buildings = new System.Collections.Generic.HashSet<CrushableBuilding>();
        Play.Until(() => { buildings.UnionWith(Play.All<CrushableBuilding>()); return mcs.iBlockCountThisWave == 20; }, 10);
        Assert.True(buildings.Count >= 5);
        mcs.iBlockCountThisWave = 100;
        Assert.True(Play.Until(() => mcs.iWhatWaveIsIt == 11, 1));
        Assert.False(mcs.bIsBonusStage);
    }

    /// <summary>
    /// Wave 9 brings the boss at triple speed (15) with at least eight guns, including a turret and
    /// a bomb hatch. Destroying it must pay at least 50000 plus 1000 per wave, and wave 10 must
    /// follow.
    /// </summary>
    [Fact]
    public void BossStage()
    {
        var mcs = Play.Start(9);
        Play.Free("CagedPoot");
        Assert.True(Play.Until(() => mcs.ActiveBoss != null, 10));
        var boss = mcs.ActiveBoss.GetComponent<BossNose>();
        Assert.Contains("WARNING!", Host.Texts);
        Assert.Contains(boss.strShipName, Host.Texts);
        Assert.Equal(15f, mcs.GetGroundMoveSpeed());
        Assert.True(boss.attachedGuns.Count >= 8);
        Assert.Contains(boss.attachedGuns, g => g.GetComponent<BossTurret>() != null);
        Assert.Contains(boss.attachedGuns, g => g.name == "boss_bomb_hatch(Clone)");
        Assert.True(Play.Until(() => Play.All<Projectile>().Any(p => p.name == "enemy_shot(Clone)"), 15));
        int score = mcs.iScore;
        var shot = Play.Player.Attack.ProjectileToFire;
        // Placing the shot comes first in the condition, so a new shot lands on the boss at every
        // check until the boss is cleared.
        Assert.True(Play.Until(() => Play.Place(shot, boss.transform.position.x, boss.transform.position.y) && mcs.ActiveBoss == null, 1));
        Assert.Contains("wavBossCrushed", Play.Sounds);
        Assert.True(mcs.iScore >= score + 50000 + 9 * 1000);
        Assert.True(Play.Until(() => mcs.iWhatWaveIsIt == 10, 2));
    }

    /// <summary>
    /// A run starts with three textures and the three HUD lines in order. The player's tilt is then
    /// clamped to 20 degrees either way, so -20 reads back as 340 in Euler angles.
    /// </summary>
    [Fact]
    public void Hud()
    {
        Play.Start();
        Assert.Equal(3, Host.Textures.Count);
        Assert.Equal(new[] { "Score: 0", "Crush Chain: x0", "Wave: 1" }, Host.Texts.Take(3));
        var player = Play.Player.transform;
        player.rotation = Quaternion.Euler(new Vector3(0, 0, 90));
        Play.Hold(1 / 60f);
        Assert.Equal(20f, player.rotation.eulerAngles.z);
        player.rotation = Quaternion.Euler(new Vector3(0, 0, -90));
        Play.Hold(1 / 60f);
        Assert.Equal(340f, player.rotation.eulerAngles.z);
    }

    /// <summary>
    /// The last line Program.Run writes must report quitting at t=1.00.
    /// </summary>
    [Fact]
    public void Quit()
    {
        var lines = Run("1", "0.1:Escape", "5").Trim().Split('\n');
        Assert.Equal("t=1.00 quit", lines.Last());
    }

    /// <summary>
    /// With no input the player still jumps more than a unit above its ground height and fires
    /// within 5 s; top keeps the highest feet position seen.
    /// </summary>
    [Fact]
    public void HandsOffPlay()
    {
        Play.Start(afk: true);
        Play.Sounds.Clear();
        var player = Play.Player.gameObject;
        float ground = GroundY(player), top = ground;
        Play.Until(() => (top = System.Math.Max(top, GroundY(player))) > ground + 1 && Play.Sounds.Contains("wavPlayerFire"), 5);
        Assert.True(top > ground + 1);
        Assert.Contains("wavPlayerFire", Play.Sounds);
    }

    [Fact]
    public void Effects()
    {
        Play.Start();
        var boom = Play.Place("MineExplosion", 0, 0).GetComponent<ExplosionScript>();
        var text = Play.Place("CrushComboText", 0, 0).GetComponent<TextMesh>();
        var alart = Play.Place("MineWarning", 0, 0).GetComponent<AlartScript>();
        var sprites = new System.Collections.Generic.List<Sprite>();
        // 24 steps of 1/60 s cover 0.4 s, so the sprites at steps 6, 12 and 18 fall on 0.1 s, 0.2
        // s and 0.3 s.
        for (int i = 0; i < 24; i++)
        {
            Play.Hold(1 / 60f);
            sprites.Add(alart.GetComponent<SpriteRenderer>().sprite);
        }
        // Warning markers change sprite every 0.1 s, wrapping to the first.
        Assert.Equal(new[] { 1, 0, 1 }.Select(i => alart.alartSprites[i]), new[] { 6, 12, 18 }.Select(i => sprites[i]));
        Assert.NotEqual(sprites[6], sprites[5]);
        Assert.Contains(boom.GetComponent<SpriteRenderer>().sprite, boom.FoomSprites);
        // About 1.05 s in, the explosion has hidden its sprite. By 2.5 s the combo text has risen
        // past y = 3.5 at about half opacity, and by 3.1 s it is gone.
        Play.Hold(0.65f);
        Assert.False(boom.GetComponent<SpriteRenderer>().enabled);
        Play.Hold(1.45f);
        Assert.True(text.transform.position.y > 3.5f);
        Assert.InRange(text.color.a, 0.4f, 0.6f);
        Play.Hold(0.6f);
        Assert.True(text == null);
    }
}
