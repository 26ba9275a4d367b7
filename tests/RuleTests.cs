using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RuleTests
{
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
        Assert.True(autoFire[0] && autoFire[7] && !autoFire[14] && !autoFire[30]);
        var bullets = Play.All<Projectile>().Where(p => p.vDirection == new Vector2(0, 1)).ToList();
        Assert.Equal(6, bullets.Count);
        Assert.All(bullets, b => Assert.Equal(9, b.fSpeed));
    }
}
