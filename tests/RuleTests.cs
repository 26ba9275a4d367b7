/*
 * Checks single game rules by setting fields or calling methods directly on a started run rather
 * than playing it out. The rules cover gun bursts, score multipliers, ground speed, wave limits
 * and the stage cycle, caps on cages and stacked allies, damage and immunity, boss guns, contact
 * from above or beside, cratering and respawn. Most tests step only a frame or two, so the effect
 * of one call is read right after it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RuleTests
{
    /// <summary>
    /// Start(false) readies the gun. Each loop pass tries to fire, reads ShouldAutoFire and then
    /// calls Update, so the timers advance once per pass after the shot.
    /// </summary>
    [Fact]
    public void ShotInfoFiresBurstsOfShotsWithTheirDelays()
    {
        Play.Start();
        var gun = new ShotInfo { ProjectileToFire = Play.Player.Attack.ProjectileToFire, ShotsInBurst = 3, DelayBetweenShotsInBurst = 0.1f, DelayBetweenBursts = 0.5f, OnceBurstStartsAutoFireOn = true };
        gun.Start(false);
        var fired = new List<int>();
        var autoFire = new List<bool>();
        for (int frame = 0; frame < 60; frame++)
        {
            if (gun.TryFire(Vector3.zero, new Vector2(0, 1), 9)) fired.Add(frame);
            autoFire.Add(gun.ShouldAutoFire());
            gun.Update();
        }
        // Three shots 0.1 s apart (a frame late, as the timer lands a hair above zero), then 0.5 s to the next burst.
        Assert.Equal(new[] { 0, 7, 14, 44, 51, 58 }, fired);
        // Auto-fire stays on between shots of a burst (frames 0 and 7) and is off after the
        // burst's last shot (14) and during the pause (30).
        Assert.True(autoFire[0] && autoFire[7] && !autoFire[14] && !autoFire[30]);
        // All six bullets travel straight up at the speed of 9 passed to TryFire.
        var bullets = Play.All<Projectile>().Where(p => p.vDirection == new Vector2(0, 1)).ToList();
        Assert.Equal(6, bullets.Count);
        Assert.All(bullets, b => Assert.Equal(9, b.fSpeed));
    }

    /// <summary>
    /// With a crush chain of 3, the same 10 points become 40, that is 10 × (3 + 1).
    /// </summary>
    [Fact]
    public void AddScoreMultipliesByTheCrushChain()
    {
        var mcs = Play.Start();
        mcs.AddScore(10);
        Assert.Equal(10, mcs.iScore);
        Play.Player.iCrushedBuildingsCombo = 3;
        mcs.AddScore(10);
        Assert.Equal(40, mcs.iScore);
    }

    /// <summary>
    /// Base speed 5 is doubled on a bonus stage and tripled on a boss stage, giving 30 with both.
    /// With an offset of 0.5, (5 + 2 × 0.5) × 3 = 18, matching the 2 per unit seen in Steering. 3
    /// damage from a fresh start ends the player and stops the ground.
    /// </summary>
    [Fact]
    public void GroundSpeedDoublesOnBonusTriplesOnBossAndStopsForADeadPlayer()
    {
        var mcs = Play.Start();
        Assert.Equal(5f, mcs.GetGroundMoveSpeed());
        mcs.bIsBonusStage = true;
        Assert.Equal(10f, mcs.GetGroundMoveSpeed());
        mcs.bIsBossStage = true;
        Assert.Equal(30f, mcs.GetGroundMoveSpeed());
        mcs.bIsBonusStage = false;
        mcs.SetPlayerDeltaFromRootPosition(0.5f);
        Assert.Equal(18f, mcs.GetGroundMoveSpeed());
        Play.Player.TakeDamage(3);
        Assert.Equal(0f, mcs.GetGroundMoveSpeed());
    }

    /// <summary>
    /// With the count one below a wave's limit, the first new block keeps the wave, and the second
    /// moves to the next wave with the count reset to -30. From wave 8 the limit is 50 plus the
    /// wave: 58, 61, 63.
    /// </summary>
    [Fact]
    public void WavesEndAtTheirThresholdsAndCycleFromWaveEight()
    {
        var mcs = Play.Start();
        var tail = new Vector2(30, -4);
        foreach (var (wave, limit) in new[] { (1, 40), (2, 80), (3, 100), (4, 100), (5, 100), (6, 120), (7, 120), (8, 58), (11, 61), (13, 63) })
        {
            mcs.iWhatWaveIsIt = wave;
            mcs.iBlockCountThisWave = limit - 1;
            mcs.GenerateNewBlockAtTail(tail);
            Assert.Equal(wave, mcs.iWhatWaveIsIt);
            mcs.GenerateNewBlockAtTail(tail);
            Assert.Equal((wave + 1, -30), (mcs.iWhatWaveIsIt, mcs.iBlockCountThisWave));
        }
        // Waves cycle in fives: wave % 5 == 4 is a boss stage (9, 14), 0 is a bonus stage (10,
        // 15), and 12 is neither. The two boss stages leave two BossNose objects.
        foreach (var wave in new[] { 9, 10, 12, 14, 15 })
        {
            mcs.iWhatWaveIsIt = wave;
            mcs.iBlockCountThisWave = 0;
            mcs.GenerateNewBlockAtTail(tail);
            Assert.Equal((wave % 5 == 4, wave % 5 == 0), (mcs.bIsBossStage, mcs.bIsBonusStage));
            mcs.IncrementWave();
        }
        Assert.Equal(2, Play.All<BossNose>().Count);
    }

    /// <summary>
    /// Resetting the count to 0 before each block keeps wave 8 from ending. 100 blocks with 3
    /// active cages make no cage, and with 2 they make exactly one, raising the count to 3.
    /// </summary>
    [Fact]
    public void NoMoreThanThreeCages()
    {
        var mcs = Play.Start(8);
        var tail = new Vector2(30, -4);
        void Blocks(int count)
        {
            for (int i = 0; i < count; i++)
            {
                mcs.iBlockCountThisWave = 0;
                mcs.GenerateNewBlockAtTail(tail);
                Play.Hold(1 / 60f);
            }
        }
        mcs.ActiveCages = 3;
        Blocks(100);
        Assert.Empty(Play.All<CageScript>());
        mcs.ActiveCages = 2;
        Blocks(100);
        Assert.Single(Play.All<CageScript>());
        Assert.Equal(3, mcs.ActiveCages);
    }

    /// <summary>
    /// Of eleven freed allies, the first ten stack on the head; GetNextSpotForStackingOnHead then
    /// gives -1 and the eleventh orbits. The tenth sits about 12.5 above the player.
    /// </summary>
    [Fact]
    public void TenAlliesStackOnTheHeadThenTheyOrbit()
    {
        Play.Start(8);
        var allies = Enumerable.Range(0, 11).Select(_ => Play.Free("CagedPoot")).ToList();
        Assert.Equal(allies, Play.Player.listAttachedAllies);
        Assert.Equal(-1, Play.Player.GetNextSpotForStackingOnHead());
        Assert.All(allies.Take(10), a => Assert.Equal(AllyController.AttachStyle.stack_on_head, a.AttachToPlayerStyle));
        Assert.Equal(AllyController.AttachStyle.orbit_player, allies[10].AttachToPlayerStyle);
        Assert.InRange(allies[9].vStackOnHeadPosition.y - Play.Player.transform.position.y, 12.5f - 0.2f, 12.5f + 0.2f);
    }

    /// <summary>
    /// Losing the ally absorbs the first hit and starts a blink, and the hit one frame later leaves
    /// three textures. After a second the sprite is steady again, and the next hit drops the count
    /// to two.
    /// </summary>
    [Fact]
    public void AHitTakesAnAllyFirstThenHealthWithASecondOfImmunity()
    {
        Play.Start();
        var player = Play.Player;
        var ally = Play.Free("CagedCrab");
        player.TakeDamage(1);
        Assert.Contains("wavLoseAlly", Host.Sounds);
        Assert.Empty(player.listAttachedAllies);
        Assert.True(ally.bHandledDead);
        var sprite = player.GetComponent<SpriteRenderer>();
        Play.Hold(1 / 60f);
        bool shown = sprite.enabled;
        player.TakeDamage(1);
        Play.Hold(1 / 60f);
        Assert.Equal(3, Host.Textures.Count);
        Assert.NotEqual(shown, sprite.enabled);
        Play.Hold(1);
        Assert.True(sprite.enabled);
        player.TakeDamage(1);
        Play.Hold(1 / 60f);
        Assert.Equal(2, Host.Textures.Count);
    }

    /// <summary>
    /// Each hit on the nose kills one attached gun. After the last gun, the nose dies on the next
    /// frame and pays 100 + 50000 + 1000 at wave 1.
    /// </summary>
    [Fact]
    public void EachHitOnTheBossGoesToAGunAndItDiesWithItsLastGun()
    {
        var mcs = Play.Start();
        var nose = Play.Place("boss_nose", 8, 5).GetComponent<BossNose>();
        var guns = new[] { Play.Place("boss_turret", 7, 6), Play.Place("boss_bomb_hatch", 9, 4) };
        foreach (var gun in guns) nose.AttachGunToMe(gun);
        mcs.ActiveBoss = nose.gameObject;
        Play.Hold(1 / 60f);
        nose.TakeDamage(1f);
        Assert.Single(nose.attachedGuns);
        Assert.Single(guns, g => g.GetComponent<EnemyController>().bHandledDead);
        nose.TakeDamage(1f);
        Assert.Empty(nose.attachedGuns);
        Assert.False(nose.bHandledDead);
        int score = mcs.iScore;
        Play.Hold(1 / 60f);
        Assert.True(nose.bHandledDead);
        Assert.True(mcs.ActiveBoss == null);
        Assert.Equal(score + 100 + 50000 + 1000, mcs.iScore);
        Assert.Contains("wavBossCrushed", Play.Sounds);
        // Past wave 10, each gun gets wave / 5 * 3 more health.
        mcs.iWhatWaveIsIt = 11;
        var late = Play.Place("boss_turret", 7, 1);
        nose.AttachGunToMe(late);
        Assert.Equal(7, late.GetComponent<EnemyController>().Health);
    }

    /// <summary>
    /// A cage beside the player survives half a second of contact, while one placed 0.6 below the
    /// falling player's feet opens within a second.
    /// </summary>
    [Fact]
    public void ACageOpensOnlyFromAbove()
    {
        Play.Start(2);
        var player = Play.Player;
        var beside = Play.Place("CagedCrab", -3, -2.3f);
        Play.Hold(0.5f);
        Assert.True(beside != null);
        Play.Hold(0.3f, KeyCode.UpArrow);
        Assert.True(Play.Until(() => player.GetComponent<Rigidbody2D>().velocity.y < 0, 1));
        var below = Play.Place("CagedCrab", -3, player.GetComponent<BoxCollider2D>().bounds.min.y - 0.6f);
        Assert.True(Play.Until(() => below == null, 1));
    }

    /// <summary>
    /// Landing on a tank kills it and bounces the player. Touching one from the side costs a
    /// texture, leaves the tank alive and knocks the player up. A spike wall beside the player
    /// costs another texture and also dies.
    /// </summary>
    [Fact]
    public void EnemyContactHurtsWhicheverSideIsBelow()
    {
        Play.Start();
        var player = Play.Player;
        var body = player.GetComponent<Rigidbody2D>();
        Play.Hold(0.3f, KeyCode.UpArrow);
        Assert.True(Play.Until(() => body.velocity.y < 0, 1));
        var landedOn = Play.Place("enemy_tank", -3, player.GetComponent<BoxCollider2D>().bounds.min.y - 0.6f).GetComponent<EnemyController>();
        Assert.True(Play.Until(() => landedOn.bHandledDead, 1));
        Assert.True(body.velocity.y > 0);
        Assert.True(Play.Until(() => body.velocity.y == 0, 2));
        var beside = Play.Place("enemy_tank", -2.2f, -2.5f).GetComponent<EnemyController>();
        Play.Hold(1 / 60f);
        Assert.Equal(2, Host.Textures.Count);
        Assert.False(beside.bHandledDead);
        Assert.True(body.velocity.y > 0);
        Object.Destroy(beside.gameObject);
        // 1.1 s outlasts the one second of immunity that follows a hit.
        Play.Hold(1.1f);
        var spikes = Play.Place("enemy_spike_wall", -2.6f, -2.5f).GetComponent<EnemyController>();
        Play.Hold(1 / 60f);
        Assert.Single(Host.Textures);
        Assert.True(spikes.bHandledDead);
    }

    /// <summary>
    /// A player shot at a plain block and a boss bomb at a block carrying a building are both used
    /// up in one frame. Only the bombed block gets its crater sprite, which kills the building on
    /// it. A second BombedOut call leaves a single explosion.
    /// </summary>
    [Fact]
    public void ShotsAreUsedUpOnBlocksAndBombsCraterThem()
    {
        Play.Start();
        var blocks = Play.All<GroundBlockMovementScript>().Where(b => b.transform.position.x > 0).OrderBy(b => b.transform.position.x).ToList();
        var (plain, bombed) = (blocks[0], blocks[1]);
        var building = Play.Place("building_babies", bombed.transform.position.x, -2.75f).GetComponent<CrushableBuilding>();
        building.transform.parent = bombed.transform;
        var bombPrefab = ((GameObject)Resources.Load("boss_bomb_hatch")).GetComponent<EnemyController>().Attacks[0].ProjectileToFire;
        var shot = Play.Place(Play.Player.Attack.ProjectileToFire, plain.transform.position.x, -2.9f);
        var bomb = Play.Place(bombPrefab, bombed.transform.position.x, -2.9f);
        Play.Hold(1 / 60f);
        Assert.True(shot == null && bomb == null);
        Assert.NotSame(plain.BombedOutSprite, plain.GetComponent<SpriteRenderer>().sprite);
        Assert.Same(bombed.BombedOutSprite, bombed.GetComponent<SpriteRenderer>().sprite);
        Assert.True(building.bHandledDead);
        bombed.BombedOut();
        Assert.Single(Play.All<ExplosionScript>());
    }

    /// <summary>
    /// SpawnNewPlayer during a boss stage replaces the player, clears the boss and returns to wave
    /// 1 at base speed 5.
    /// </summary>
    [Fact]
    public void ARespawnTakesTheNewPlayerAndEndsTheStage()
    {
        var mcs = Play.Start(9);
        Assert.True(Play.Until(() => mcs.ActiveBoss != null, 10));
        var old = Play.Player;
        mcs.SpawnNewPlayer();
        Play.Hold(1 / 60f);
        Assert.True(old == null && mcs.playerScript != null);
        Assert.True(mcs.ActiveBoss == null);
        Assert.Equal((1, 5f), (mcs.iWhatWaveIsIt, mcs.GetGroundMoveSpeed()));
    }
}
