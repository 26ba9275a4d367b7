/*
 * An ally whose per-frame motion is chosen by CurrentState: caged does nothing, wild_and_free
 * falls back to the inherited enemy motion, heading_to_player homes in on the player, and attached
 * follows the player in the way AttachToPlayerStyle picks. HeadTowardPlayer is the only place that
 * switches to attached; it seeds the timer and offset that AttachedMotion then reads, and
 * registers the ally with the player once. Died runs the inherited handling and then frees the
 * ally again. Attacks are ticked in UpdateAttacks but fired only through CheckBurstFire or
 * TryAttack, always along DirectionToFire at speed 8.
 */
using UnityEngine;
using System.Linq;

public class AllyController : EnemyController
{

    public enum AllyState
    {
        caged,
        wild_and_free,
        heading_to_player,
        attached
    }

    public enum AttachStyle
    {
        orbit_player,
        stick_to_player,
        stack_on_head
    }

    /// <summary>
    /// CageScript also writes this: its Start sets caged and its Died sets heading_to_player.
    /// </summary>
    public AllyState CurrentState;
    public AttachStyle AttachToPlayerStyle;
    public Vector2 DirectionToFire = new Vector2(1, 0);

    /// <summary>
    /// Countdown read by AttachedMotion: orbit_player picks a new offset each time it runs out,
    /// stick_to_player moves only while it is still positive.
    /// </summary>
    float fTimeTillNextFloat;
    /// <summary>
    /// Offset added to the player's position to get the point an attached ally eases toward.
    /// </summary>
    Vector3 vOrbitDest;
    public bool AddsJumpPower;
    public bool AddPeachFloatTime;

    /// <summary>
    /// Used as an absolute position by stack_on_head, without adding the player's position.
    /// </summary>
    public Vector3 vStackOnHeadPosition;

    /// <summary>
    /// Only advances each attack's timers; nothing is fired here.
    /// </summary>
    public override void UpdateAttacks()
    {
        for (int i = 0; i < Attacks.Count(); i++)
        {
            Attacks[i].Update();
        }
    }

    public override void UpdateMotion()
    {
        // Caged returns first, so a caged ally neither moves nor runs the base motion.
        if (CurrentState == AllyState.caged)
            return;
        else if (CurrentState == AllyState.heading_to_player)
            HeadTowardPlayer();
        else if (CurrentState == AllyState.wild_and_free)
            base.UpdateMotion();
        else if (CurrentState == AllyState.attached)
            AttachedMotion();
    }

    public override void Died()
    {
        base.Died();
        // Set after the base call so the ally ends up free no matter what the base handling did to
        // the state.
        CurrentState = AllyState.wild_and_free;
    }



    void HeadTowardPlayer()
    {
        Vector3 vPlayerPosition = playerScript.transform.position;
        Vector3 vHeading = vPlayerPosition - transform.position;
        // Squared distance is taken before normalizing and compared with 0.25 squared (0.0625) to
        // skip a square root; it is measured before this frame's step.
        float fSqrMagnitude = vHeading.sqrMagnitude;
        vHeading.Normalize();
        Vector3 newPosition = transform.position;
        // Constant-speed step, so the ally closes in at MoveTowardPlayerSpeed units per second.
        newPosition += vHeading * MoveTowardPlayerSpeed * Time.deltaTime;
        transform.position = newPosition;

        float fMinDistance = 0.25f;
        if (fSqrMagnitude < fMinDistance * fMinDistance)
        {
            CurrentState = AllyState.attached;
            if (AttachToPlayerStyle == AttachStyle.orbit_player)
            {
                // For orbit_player the first offset is zero, so the ally eases onto the player
                // itself for the first 2 seconds.
                fTimeTillNextFloat = 2.0f;
                vOrbitDest = Vector3.zero;
            }
            else if (AttachToPlayerStyle == AttachStyle.stick_to_player)
            {
                // Parenting makes the ally move with the player; it then drifts toward its random
                // offset (z forced to -1.5) for 1 second and stops.
                transform.parent = playerScript.transform;
                fTimeTillNextFloat = 1f;
                vOrbitDest = Random.onUnitSphere;
                vOrbitDest.z = -1.5f;
            }
            else if (AttachToPlayerStyle == AttachStyle.stack_on_head)
            {
                playerScript.StackAllyOnHead(this.gameObject);
            }

            // Guard keeps the list free of duplicates and plays the gain sound only on the first
            // attach.
            if (!playerScript.listAttachedAllies.Contains(this))
            {
                playerScript.listAttachedAllies.Add(this);
                playerScript.Speakerbox.PlayOneShot(playerScript.wavGainAlly);
            }
        }
    }

    /// <summary>
    /// Only attacks that are mid-burst and have OnceBurstStartsAutoFireOn set fire here, so later
    /// shots of a burst go off without input.
    /// </summary>
    public void CheckBurstFire()
    {
        for (int i = 0; i < Attacks.Count(); i++)
        {
            if (Attacks[i].ShouldAutoFire())
                Attacks[i].TryFire(transform.position, DirectionToFire, 8f);
        }
    }

    public virtual void AttachedMotion()
    {
        StayVertical();

        // Ticks for every style, though only the two floating styles read it.
        fTimeTillNextFloat -= Time.deltaTime;
        Vector3 vPos;
        Vector3 vDest;
        switch (AttachToPlayerStyle)
        {
            case AttachStyle.orbit_player:
                if (fTimeTillNextFloat <= 0)
                {
                    // Adding to the overshoot instead of resetting keeps the interval at 0.5 to
                    // 2.0 seconds after the late frame.
                    fTimeTillNextFloat += Random.value * 1.5f + 0.5f;

                    vOrbitDest = Random.onUnitSphere;
                    vOrbitDest.z = -1.5f;
                    // Flipping y keeps the offset level with or above the player; e.g. (0.6, -0.8,
                    // 0.0) becomes (0.6, 0.8, -1.5), then (1.2, 1.6, -3) after doubling.
                    if (vOrbitDest.y < 0)
                        vOrbitDest.y *= -1;

                    vOrbitDest *= 2.0f;
                    Debug.Log("wanna float here! " + vOrbitDest);
                }
                vPos = transform.position;
                vDest = playerScript.transform.position + vOrbitDest;
                // Moves 3.5 times deltaTime of the remaining gap each frame, an ease-out; at 60
                // fps that is about 5.8% of the gap per frame.
                vPos += 3.5f * Time.deltaTime * (vDest - vPos);
                transform.position = vPos;
                break;
            case AttachStyle.stick_to_player:
                if (fTimeTillNextFloat > 0)
                {
                    vPos = transform.position;
                    vDest = playerScript.transform.position + vOrbitDest;
                    // Once the timer passes zero this stops, leaving the ally at its current
                    // position relative to its player parent.
                    vPos += 1.5f * Time.deltaTime * (vDest - vPos);
                    transform.position = vPos;
                }
                break;
            case AttachStyle.stack_on_head:
                vPos = transform.position;
                // Same 3.5-per-second ease-out, toward the stored head position.
                vPos += 3.5f * Time.deltaTime * (vStackOnHeadPosition - vPos);
                transform.position = vPos;
                break;
        }
    }

    /// <summary>
    /// Tries every attack; each ShotInfo's own timers decide whether a shot actually leaves.
    /// </summary>
    public virtual void TryAttack()
    {
        for (int i = 0; i < Attacks.Count(); i++)
        {
            Attacks[i].TryFire(transform.position, DirectionToFire, 8f);
        }
    }
}
