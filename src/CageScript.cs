/*
 * A breakable cage holding an ally. Start marks the trapped ally caged and increments the master
 * controller's ActiveCages; each way out of the cage decrements it again. Touching the player
 * while the player is higher pops the cage via Died, which throws shrapnel, unparents the ally and
 * sends it toward the player. A cage that drifts left of x -8 is removed without releasing its
 * ally.
 */
using UnityEngine;

public class CageScript : EnemyFloating
{
    public bool             FloatingCage;
    public bool             BoundToEnemy;
    public GameObject       CageShrapnel;
    public GameObject       AllyTrappedInMe;
    protected override void Start()
    {
        base.Start();

        if (FloatingCage)
        {
            // Moves the first collision foot down by a random 0 to 4 units.
            float fMaxBobHeight = Random.value * -4f;
            Vector3 vPos = collisionFeet[0].transform.position;
            vPos.y += fMaxBobHeight;
            collisionFeet[0].transform.position = vPos;
        }

        if (AllyTrappedInMe != null)
        {
            AllyController allyInKitty = AllyTrappedInMe.GetComponent<AllyController>();
            if (allyInKitty != null)
            {
                // Caged makes the ally's UpdateMotion return early, so it stays put inside the
                // cage.
                allyInKitty.CurrentState = AllyController.AllyState.caged;
            }
        }

        mcs.ActiveCages += 1;
    }

    public override void Died()
    {
        // A second hit before the end-of-frame Destroy must not pop the cage again.
        if (bHandledDead)
            return;
        bHandledDead = true;

        for (int i = 0; i < 9; i++)
        {
            GameObject newShrapnel = Instantiate(CageShrapnel);
            newShrapnel.transform.position = transform.position;
            Rigidbody2D rb = newShrapnel.GetComponent<Rigidbody2D>();
            // A random point in the unit circle times 800 to 1500 gives random direction and
            // strength; torque is between -500 and 500.
            rb.AddForce(Random.insideUnitCircle * (Random.value * 700f + 800f));
            rb.AddTorque(Random.value * 1000f - 500f);
            Destroy(newShrapnel, 3f);
        }

        if (AllyTrappedInMe != null)
        {
            // Unparented so the ally survives the cage's Destroy and can move independently.
            AllyTrappedInMe.transform.parent = null;

            AllyController allyInKitty = AllyTrappedInMe.GetComponent<AllyController>();
            if (allyInKitty != null)
            {
                allyInKitty.CurrentState = AllyController.AllyState.heading_to_player;
            }
        }

        // Balances the increment in Start.
        mcs.ActiveCages -= 1;
        Destroy(gameObject);
    }

    public override void UpdateMotion()
    {
        // Bound cages skip their own motion, including the left-edge cleanup below.
        if (BoundToEnemy == true)
            return;

        if (!FloatingCage)
            bShouldBoost = false;

        base.UpdateMotion();

        // Removal here bypasses Died, so no shrapnel appears and the trapped ally is not released.
        if (transform.position.x < -8)
        {
            mcs.ActiveCages -= 1;
            Destroy(gameObject);
        }
    }

    public override void OnCollisionEnter2D(Collision2D other)
    {
        PlayerController pc = other.gameObject.GetComponent<PlayerController>();
        if (pc != null)
        {
            Rigidbody2D playerRB = pc.GetComponent<Rigidbody2D>();
            Vector3 vPlayerPos = playerRB.transform.position;
            // Compares the player's transform position with the cage's, so only a touch from above
            // counts.
            if (vPlayerPos.y > transform.position.y)                // player must be above to pop the cage
            {
                Died();
            }
        }
    }
}
