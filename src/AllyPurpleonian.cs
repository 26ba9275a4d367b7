/*
 * An ally that periodically zaps a scene object with a stretched laser quad. Update runs a cycle:
 * an initial 5 s wait, then an active window (1 s the first time, 0.8 s later) during which an
 * attached ally picks a target, draws the laser to it and deals 1 damage every 0.2 s. When the
 * window ends, the laser is hidden, the target cleared and the wait reset to 3 s. Targets are
 * found by random sampling of all scene objects, limited to the Monster or Cage layers, to objects
 * with an EnemyController, and to a position range.
 */
using UnityEngine;

public class AllyPurpleonian : AllyController
{
    public  MeshFilter      purpleLaserQuad;
    GameObject              lightningTarget;
    /// <summary>
    /// The active-window timer only starts counting once this has gone below zero.
    /// </summary>
    float                   fTimeUntilNextLightning     = 5.0f;
    float                   fActiveLightningTimer       = 1f;
    /// <summary>
    /// Not reset when a window ends, so any leftover carries into the next window's first pulse.
    /// </summary>
    float                   fDamageTimer                = 0.2f;

    public  GameObject      laserBone;
    
	protected override void Start ()
    {
        base.Start();

        // Replaces any inspector value with the first MeshFilter found on this object or its
        // children.
        purpleLaserQuad = GetComponentInChildren<MeshFilter>();
	}
	
	// Update is called once per frame
	public override void Update ()
    {
        base.Update();

        fTimeUntilNextLightning -= Time.deltaTime;
        if (fTimeUntilNextLightning < 0)
        {
            // A target is picked only while attached and only when none is held, so normally one
            // per window; a destroyed target compares equal to null and gets replaced.
            if (lightningTarget == null && CurrentState == AllyState.attached)
            {
                lightningTarget = PickSomethingToShootAt();
            }

            fActiveLightningTimer -= Time.deltaTime;
            if (fActiveLightningTimer > 0)
            {
                if (CurrentState == AllyState.attached)
                {
                    // Does nothing when no target was found, but the window still runs down.
                    DrawLaserBetweenSelfAnd(lightningTarget);

                    fDamageTimer -= Time.deltaTime;
                    if (fDamageTimer <= 0)
                    {
                        PulseDamageOnTarget();
                        // A 0.8 s window therefore gives about four pulses.
                        fDamageTimer = 0.2f;
                    }
                }
            }
            else
            {
                HideLaser();
                lightningTarget = null;
                // The 3 s wait and 0.8 s window replace the initial 5 s and 1 s values for every
                // later cycle.
                fTimeUntilNextLightning = 3f;
                fActiveLightningTimer = 0.8f;
            }
        }

	}

    void DrawLaserBetweenSelfAnd(GameObject target)
    {
        if (target == null)
            return;


        MeshRenderer mr = purpleLaserQuad.GetComponent<MeshRenderer>();
        mr.enabled = true;
       
        Vector3 vTargetPos = target.transform.position;
        Vector3 v = vTargetPos - laserBone.transform.position;
        // Distance from the laser bone, not from this object, sets the beam length.
        float   fTotalDistance = v.magnitude;


        Vector3 vQuadPos = laserBone.transform.position;
        v.Normalize();
        // Half the normalized vector times the full distance is the midpoint; e.g. bone at (0,0),
        // target at (6,8) gives distance 10 and quad centre (3,4).
        vQuadPos += v * fTotalDistance * 0.5f;
        purpleLaserQuad.transform.position = vQuadPos;

        // Pointing the quad's local x along the beam makes the x scale below stretch it from bone
        // to target.
        purpleLaserQuad.transform.right = v;

        Vector3 vScale = purpleLaserQuad.transform.localScale;
        vScale.x = fTotalDistance;
        // Random thickness of 0.1 to 0.3 each frame makes the beam flicker.
        vScale.y = 0.1f + Random.value * 0.2f;
        purpleLaserQuad.transform.localScale = vScale;

        Material laserMat = purpleLaserQuad.GetComponent<MeshRenderer>().material;

        // Tiles the texture once per 4 units, so a 10-unit beam shows it 2.5 times instead of
        // stretching it.
        laserMat.mainTextureScale = new Vector2(fTotalDistance / 4f, 1);

        // scroll the texture along, horizontally
        Vector2 vTextureOffset = laserMat.mainTextureOffset;
        // The random negative step scrolls the texture at an uneven speed.
        vTextureOffset.x += Time.smoothDeltaTime * Random.value * -12.05f;
        laserMat.mainTextureOffset = vTextureOffset;

    }

    void PulseDamageOnTarget()
    {
        if (lightningTarget != null)
        {
            // The sound plays on every pulse with a live target; damage only if the target has an
            // EnemyController.
            playerScript.Speakerbox.PlayOneShot(playerScript.wavPurpleRay);
            EnemyController targetController = lightningTarget.GetComponent<EnemyController>();
            if (targetController != null)
            {
                targetController.TakeDamage(1);
            }
        }
    }

    void HideLaser()
    {
        MeshRenderer mr = purpleLaserQuad.GetComponent<MeshRenderer>();
        mr.enabled = false;
    }

    /// <summary>
    /// Samples with replacement, up to 100 tries, rejecting objects that are on another layer, lie
    /// right of x 14 or below y -5, or lack an EnemyController; returns null if every try fails.
    /// </summary>
    GameObject PickSomethingToShootAt()
    {
        GameObject [] allObjects    = FindObjectsOfType<GameObject>();
        int iKeepTrying             = 100;
        GameObject targs            = null;

        int iCount = allObjects.Length;
        while (targs == null && iKeepTrying > 0)
        {
            iKeepTrying--;
            targs = allObjects[Random.Range(0, iCount)];

            if (targs.layer != LayerMask.NameToLayer("Monster") && targs.layer != LayerMask.NameToLayer("Cage"))
            {
                targs = null;
                continue;
            }


            if (targs.transform.position.x > 14)
            {
                targs = null;
                continue;
            }
            if (targs.transform.position.y < -5)
            {
                targs = null;
                continue;
            }

            EnemyController EC = targs.GetComponent<EnemyController>();
            if (EC == null)
            {
                targs = null;
                continue;
            }
        }

        // do a particle effect
        if (targs != null)
        {
            // The impact effect is loaded by name from Resources and parented to the target so it
            // follows it.
            GameObject newParticle = Instantiate(Resources.Load("LaserImpact")) as GameObject;

            newParticle.transform.position = targs.transform.position;
            newParticle.transform.parent = targs.transform;
        }

        return targs;
    }
}
