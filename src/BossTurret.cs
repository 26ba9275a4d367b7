using UnityEngine;
using System.Linq;

public class BossTurret : EnemyController
{

	// Update is called once per frame
	public override void UpdateMotion ()
    {
                // just watch the player
        Vector3 dir     = playerScript.transform.position - transform.position;
        dir.Normalize();
        // Crossing the aim direction with +z turns the turret's right axis 90 degrees away from
        // the player.
        this.transform.right = Vector3.Cross(dir, new Vector3(0,0,1));

	}

    /// <summary>
    /// Left empty so the turret can rotate freely while aiming.
    /// </summary>
    public override void StayVertical()
    {
    }

    public override void UpdateAttacks()
    {
        // fire down at him
        Vector3 dir = playerScript.transform.position - transform.position;
        dir.x += -0.2f + Random.value * 0.4f;

        dir.Normalize();
        for (int i = 0; i < Attacks.Count(); i++)
        {
            Attacks[i].Update();

            // Fires only once x is under 12; the burst timers keep ticking before that.
            if (transform.position.x < 12f)
            {
                // auto adjust speed to be in same ballpark as the player regardless of mutations
                float fSpeed = 15 + 5.5f * mcs.GetEnemySpeedMultiplier();
                Attacks[i].TryFire(transform.position, dir, fSpeed);
            }
        }
    }
}
