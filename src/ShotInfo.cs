using UnityEngine;
using System.Collections.Generic;   // for the List

/// <summary>
/// Holds burst settings and timers for one weapon; its owner must call Update each frame for the
/// timers to run.
/// </summary>
[System.Serializable]       // lets me see it in the editor
public class ShotInfo
{
    public  GameObject          ProjectileToFire;       // to select from inside the editor
    public  int                 ShotsInBurst;
    public  float               DelayBetweenShotsInBurst;
    public  float               DelayBetweenBursts;
    int                         iShotsRemainingInBurst;
    float                       fBetweenBurstsTimer;     
    float                       fBetweenShotsTimer;
    bool                        bDuringBurst;

    // if a ship can have multiple bullets and this is on, it'll auto fire the #2 and onward
    public  bool                OnceBurstStartsAutoFireOn;  

    public void Start(bool bIsMonster)
    {
        if (bIsMonster == true)
        {
            // Monsters start with a random share of the burst delay so a group does not fire in
            // step; other shooters may fire at once.
            fBetweenBurstsTimer = DelayBetweenBursts * Random.value;
            bDuringBurst = false;
        }

        iShotsRemainingInBurst  = ShotsInBurst;   // start "avail" at max

    }

   public void Update()
    {
        TickTimers();   // still a "state" of sorts. (as in the ShotInfo class state)

    }

    void TickTimers()
    {
        if (bDuringBurst == false)
        {
            // tick down the between burst timer
            if (fBetweenBurstsTimer > 0)
            {
                fBetweenBurstsTimer -= Time.deltaTime;
            }

            // Once the burst delay is over, the shot timer is cleared so the first shot of the
            // next burst is not held back.
            if (fBetweenBurstsTimer <= 0)
            {
                bDuringBurst = false;
                fBetweenShotsTimer = 0;
            }
        }
        else // durin a burst
        {
            // The gap between shots only counts down for bursts of more than one shot.
            if (ShotsInBurst > 1)
            {
                // tick down the inter-burst gun firing timer
                if (fBetweenShotsTimer > 0f)
                {
                    fBetweenShotsTimer -= Time.deltaTime;
                }
            }
        }
    }

    public  bool ShouldAutoFire()       // this is where I break the "priority" tiers/chains and make it a bit more complex
    {
        return (bDuringBurst == true && OnceBurstStartsAutoFireOn == true);
    }

    // as opposed to the other types of stuff, this one actually owns all the timers and calc's them and fires off projectiles
    public bool TryFire(Vector3 vOrigin, Vector2 direction, float fSpeed)
    { 
        bool bFiredOne = false;
        // A shot needs both timers at zero or less, so a shot can never come early inside a burst
        // or before the burst delay ends.
        if (fBetweenBurstsTimer <= 0 && fBetweenShotsTimer <= 0)
        {
            bFiredOne = true;



            GameObject newBullet = Object.Instantiate(ProjectileToFire);
            newBullet.transform.position = vOrigin;
            Projectile pj = newBullet.GetComponent<Projectile>();
            // Physics projectiles ignore the passed direction and speed; they use their own
            // direction and speed, scattered by up to the drift on each axis.
            if (pj.UsePhysicsToLaunch == true)
            {
                Vector2 vMomentum = pj.vDirection;
                vMomentum.x += pj.PhysicsLaunchDrift * -1f + UnityEngine.Random.value * pj.PhysicsLaunchDrift * 2f;
                vMomentum.y += pj.PhysicsLaunchDrift * -1f + UnityEngine.Random.value * pj.PhysicsLaunchDrift * 2f;
                vMomentum.Normalize();
                Debug.Log("Firing in this direction: " + vMomentum+" at speed " + pj.fSpeed);
                Rigidbody2D     projectileRB = pj.GetComponent<Rigidbody2D>();
                projectileRB.AddForce(vMomentum * pj.fSpeed);
            }
            else
            {
                pj.fSpeed = fSpeed;
                // A zero direction keeps the projectile's own direction rather than aiming it
                // nowhere.
                if (direction != Vector2.zero)
                {
                    pj.vDirection = direction;
                }

                Vector2 vMomentum = pj.vDirection;
                vMomentum.x += pj.PhysicsLaunchDrift * -1f + UnityEngine.Random.value * pj.PhysicsLaunchDrift * 2f;
                vMomentum.y += pj.PhysicsLaunchDrift * -1f + UnityEngine.Random.value * pj.PhysicsLaunchDrift * 2f;
                vMomentum.Normalize();

                pj.vDirection = vMomentum;
            }

            iShotsRemainingInBurst--;
            fBetweenShotsTimer = DelayBetweenShotsInBurst;
            // On the last shot the burst delay starts and the count refills, so with 3 shots per
            // burst the count runs 3, 2, 1 and back to 3.
            if (iShotsRemainingInBurst <= 0)        // end of burst
            {
                fBetweenBurstsTimer = DelayBetweenBursts;
                bDuringBurst = false;
                iShotsRemainingInBurst = ShotsInBurst;
            }
            else
            {
                bDuringBurst = true;
            }
        }

        return bFiredOne;
    }
}
