/*
 * Drives the player character each frame: it reads the arrow and space keys (or random presses
 * when mcs.bAlviriaAFK is set), slides the body within one unit of x = -3, handles up to two jumps
 * and a timed float, crushes CrushableBuilding objects landed on from above, and fires through the
 * Attack ShotInfo. Attached AllyController objects live in listAttachedAllies, and some also sit
 * in the ten-slot alliesStackedOnMyHead array, whose slot order sets their stacked heights. A hit
 * first costs a random ally, then health. Once health reaches zero, Update calls Died, which
 * notifies the master controller. OnGUI also clamps the body's tilt and draws hearts, score, combo
 * and wave.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour
{
    private Rigidbody2D m_myBody;
    public float JumpForce = 1200;
    /// <summary>
    /// Horizontal offset from the fixed x of -3, kept in [-1, 1] by Update; it also shortens the
    /// animation frame time and raises shot speed.
    /// </summary>
    private float fDeltaFromCenter;
    private MasterControllerScript mcs;
    /// <summary>
    /// Jumps used since the player was last grounded or bounced off a building; UpdateGrounded
    /// resets it to 0, and Update allows a jump only while it is below 2.
    /// </summary>
    private int iJumpCounter;
    /// <summary>
    /// Countdown set to 0.2 s after each jump; while it is positive, ground contact is ignored and
    /// no new jump can start.
    /// </summary>
    private float fHackAssNoJumpDelay;
    /// <summary>
    /// Buildings crushed since the player last stood on ground; it is shown in the GUI and as
    /// floating text from the second crush on.
    /// </summary>
    public int iCrushedBuildingsCombo;

    
    public GameObject[] collisionFeet;
    public LayerMask m_whatIsGround;
    private bool bOnGround;
    /// <summary>
    /// Seconds of invulnerability left after a hit; while positive, the injured sprites show and
    /// the renderer blinks.
    /// </summary>
    private float fDamageImmunityTimer;




    private SpriteRenderer m_mySpriteRenderer;
    public Sprite[] idleSprites;
    public Sprite[] injuredSprites;
    private Sprite[] currentSpriteCollection;
    private int iSpriteIndex;    
    /// <summary>
    /// Seconds until the next sprite frame; Update counts it down.
    /// </summary>
    private float fAnimTimer;

    public GameObject baseProjectile;
    public List<AllyController> listAttachedAllies;

    public ShotInfo Attack;

    /// <summary>
    /// Time since the jump started or since the player was last grounded; a float can only begin
    /// after 0.25 s.
    /// </summary>
    private float fTimeFromStartOfJump;
    /// <summary>
    /// Float budget granted by allies at the first jump and spent while floating.
    /// </summary>
    private float fPeachFloatTimeRemaining;

    /// <summary>
    /// Head-stack slots; the ally in slot i is aimed 1.25 * (i + 1) units above the player.
    /// </summary>
    private GameObject[] alliesStackedOnMyHead;
    private float fTimerToShuffleStack;


    public GameObject DoubleJumpParticle;
    public GameObject PeachFloatParticle;
    /// <summary>
    /// Particle instance parented to the player while a float runs; null when not floating.
    /// </summary>
    private GameObject boundPeachFloatParticle;
    public float MaxHealth;
    private float fHealthRemaining;
    public Texture texHeartIcon;

    public GUIStyle fontStyle;

    /// <summary>
    /// Keeps Died from running twice; being dead is judged by IsDead from health alone.
    /// </summary>
    private bool bDead;

    public AudioSource Speakerbox;
    public AudioClip wavGainAlly;
    public AudioClip wavLoseAlly;
    public AudioClip wavGetHurt;
    public AudioClip wavCrushBuilding;
    public AudioClip wavPlayerFire;
    public AudioClip wavShotHitAThing;
    public AudioClip wavPurpleRay;
    public AudioClip wavBossCrushed;

    private void Start()
    {
        m_myBody = GetComponent<Rigidbody2D>();
        m_mySpriteRenderer = GetComponent<SpriteRenderer>();
        currentSpriteCollection = idleSprites;
        iSpriteIndex = 0;

        // Needs a scene object named MasterController carrying a MasterControllerScript.
        mcs = GameObject.Find("MasterController").GetComponent<MasterControllerScript>();

        listAttachedAllies = new List<AllyController>();
        Attack.Start(false);

        // Ten head-stack slots; GetNextSpotForStackingOnHead returns -1 once all of them are
        // filled.
        alliesStackedOnMyHead = new GameObject[10];

        fHealthRemaining = MaxHealth;

        bDead = false;
    }

    /// <summary>
    /// Ends a float: the particle stops emitting and is destroyed after 2 s so it can fade out, and
    /// the body goes back to dynamic physics unless health is gone.
    /// </summary>
    private void EndPeachFloat()
    {
        if (boundPeachFloatParticle != null)
        {
            ParticleSystem ps = boundPeachFloatParticle.GetComponent<ParticleSystem>();
            ps.Stop();
            Destroy(boundPeachFloatParticle, 2);
            boundPeachFloatParticle = null;
        }

        if( !IsDead() )
        {
            m_myBody.isKinematic = false;
        }
    }

    /// <summary>
    /// Returns the first empty slot index, or -1 when all ten are taken; StackAllyOnHead uses -1 to
    /// send the ally to orbit instead.
    /// </summary>
    public int GetNextSpotForStackingOnHead()
    {
        for( int i=0; i<alliesStackedOnMyHead.Count(); i++)
        {
            if( alliesStackedOnMyHead[i] == null)
            {
                return i;
            }
        }
        return -1;

    }

    /// <summary>
    /// Packs stacked allies toward slot 0 by moving each non-null entry down into the gap before
    /// it, repeating passes until nothing moves. Example: [A, null, B, null, C] becomes [A, B, C,
    /// null, null] within one pass, and a second pass finds no change.
    /// </summary>
    public void CollapseHeadStack()
    {
        bool bChanged = true;
        while (bChanged)
        {
            bChanged = false;
            for (int i = 0; i < alliesStackedOnMyHead.Count(); i++)
            {
                if (alliesStackedOnMyHead[i] == null)
                {
                    for (int j = i + 1; j < alliesStackedOnMyHead.Count(); j++)
                    {
                        if (alliesStackedOnMyHead[j] != null)
                        {
                            bChanged = true;
                            alliesStackedOnMyHead[j - 1] = alliesStackedOnMyHead[j];
                            alliesStackedOnMyHead[j] = null;
                        }
                    }
                }
            }
        }

        PointAllStackedAlliesTowardSpot();
    }

    /// <summary>
    /// Gives each stacked ally a target 1.25 units per slot above the player, jittered by up to 0.5
    /// in x and 0.2 in y either way. vSpot rises even for empty slots, so a gap leaves a gap in
    /// height until CollapseHeadStack packs the array.
    /// </summary>
    public void PointAllStackedAlliesTowardSpot()
    {
        Vector3 vSpot = transform.position;
        vSpot.y += 1.25f;
        for (int i = 0; i < alliesStackedOnMyHead.Count(); i++)
        {
            if (alliesStackedOnMyHead[i] != null)
            {
                AllyController ac = alliesStackedOnMyHead[i].GetComponent<AllyController>();
                ac.vStackOnHeadPosition = vSpot;
                ac.vStackOnHeadPosition.x += -0.5f + (Random.value * 1f);
                ac.vStackOnHeadPosition.y += -0.2f + (Random.value * 0.4f);
            }

            vSpot.y += 1.25f;
        }

        
    }

    /// <summary>
    /// Puts the ally in the first free head slot; with all ten full, it switches the ally's attach
    /// style to orbit the player instead.
    /// </summary>
    public void StackAllyOnHead(GameObject ally)
    {
        AllyController ac = ally.GetComponent<AllyController>();

        int iNextSpot = GetNextSpotForStackingOnHead();
        if( iNextSpot == -1 )
        {
            ac.AttachToPlayerStyle = AllyController.AttachStyle.orbit_player;
            return;
        }
        
        alliesStackedOnMyHead[iNextSpot] = ally;
    
        PointAllStackedAlliesTowardSpot();
    }

    /// <summary>
    /// Tests a 0.1-radius circle at each foot object against m_whatIsGround. A CrushableBuilding
    /// found there is told it died. It counts as properly crushed only when the player is falling
    /// (y velocity below zero). A proper crush bounces the player with 400 force, or 600 with Up
    /// held, and resets the jump count. Any other collider that is not the player itself counts as
    /// ground unless the post-jump delay is running.
    /// </summary>
    protected virtual bool UpdateGrounded()
    {
        // Check if the character is standing on any platforms.
        bOnGround = false;
        foreach (var groundCheck in collisionFeet)
        {
            Vector3 vCheck = groundCheck.transform.position;
            Collider2D[] groundColliders = Physics2D.OverlapCircleAll(new Vector2(vCheck.x, groundCheck.transform.position.y), 0.1f, m_whatIsGround);
            for (int i = 0; i < groundColliders.Length; i++)
            {
                if (groundColliders[i].gameObject != gameObject)
                {
                    CrushableBuilding crushable = groundColliders[i].GetComponent<CrushableBuilding>();
                    if (crushable != null)
                    {
                        bool bProperlyCrushed = (m_myBody.velocity.y < 0);
                        crushable.Died(bProperlyCrushed);
                        if (bProperlyCrushed)
                        {
                            iCrushedBuildingsCombo++;
                            if (iCrushedBuildingsCombo > 1)
                            {
                                // Combo text appears from the second crush in a chain, 2 units
                                // above the player, for example "x3" on the third.
                                GameObject comboText = Instantiate(Resources.Load("CrushComboText")) as GameObject;
                                TextMesh comboMesh = comboText.GetComponent<TextMesh>();
                                comboMesh.text = "x" + iCrushedBuildingsCombo;
                                Vector3 vComboText = transform.position;
                                vComboText.y += 2f;
                                comboText.transform.position = vComboText;
                            }
                            float fBounceForce = 400f;
                            if (Input.GetKey(KeyCode.UpArrow))
                            {
                                fBounceForce *= 1.5f;
                            }
                            Vector2 vCurrentVelocity = m_myBody.velocity;
                            // Vertical speed is zeroed before the bounce force, so the bounce
                            // height does not depend on how fast the player was falling.
                            vCurrentVelocity.y = 0f;
                            m_myBody.velocity = vCurrentVelocity;
                            m_myBody.AddForce(new Vector2(0, fBounceForce));
                            fTimeFromStartOfJump = 0f;
                            iJumpCounter = 0;
                        }
                    }
                    else
                    {
                        if( fHackAssNoJumpDelay <= 0)
                        {
                            bOnGround = true;
                            iJumpCounter = 0;
                        }
                    }
                }
            }
        }

        if( bOnGround )
        {
            fTimeFromStartOfJump = 0f;
            iCrushedBuildingsCombo = 0;
            EndPeachFloat();
        }

        return bOnGround;
    }

    /// <summary>
    /// Picks the injured set during immunity, then advances one frame once the timer has run out.
    /// Frame time is 0.1 s at center and drops as fDeltaFromCenter rises: 0.04 s at +1 and 0.16 s
    /// at -1.
    /// </summary>
    private void UpdateSprites()
    {
        if( CantBeDamaged() )
        {
            currentSpriteCollection = injuredSprites;
        }
        else
        {
            currentSpriteCollection = idleSprites;
        }

        if( fAnimTimer > 0 )
            return;
        if (currentSpriteCollection == null)
            return;
        // Wrapping here also covers a switch to a sprite set shorter than the current index.
        if( iSpriteIndex >= currentSpriteCollection.Count())
        {
            iSpriteIndex = 0;
        }
        m_mySpriteRenderer.sprite = currentSpriteCollection[iSpriteIndex];
        iSpriteIndex++;
        fAnimTimer = 0.1f - (0.06f * fDeltaFromCenter);
    }

    public bool CantBeDamaged()
    {
        return fDamageImmunityTimer > 0f;
    }

    /// <summary>
    /// Does nothing during immunity; otherwise it starts one second of immunity. If any ally is
    /// attached, a random one in [0, Count) dies instead of health being lost, and it is cleared
    /// from any head-stack slot.
    /// </summary>
    public void TakeDamage( float fDamageAmount )
    {        
        if ( CantBeDamaged() )
        {
            return;
        }

        fDamageImmunityTimer = 1f;
        if (listAttachedAllies.Count > 0)
        {
            // lose an ally rather than taking damage
            int iRandomIndex = Random.Range(0, listAttachedAllies.Count);
            AllyController ac = listAttachedAllies[iRandomIndex];
            GameObject dyingAlly = ac.gameObject;
            for (int i = 0; i < alliesStackedOnMyHead.Length; i++)
            {
                if (alliesStackedOnMyHead[i] == dyingAlly)
                {
                    alliesStackedOnMyHead[i] = null;
                }
            }
            
            ac.Died();
            listAttachedAllies.Remove(ac);
            Speakerbox.PlayOneShot(wavLoseAlly);
        }
        else
        {
            fHealthRemaining -= fDamageAmount;
        }
    }

    /// <summary>
    /// Runs once: it frees rotation, spins the body and tosses it upward with a force of 600 to
    /// 1200, moves it to the NoCollide layer, destroys it after 4 s and notifies the master
    /// controller.
    /// </summary>
    public void Died()
    {
        if ( bDead )
        {
            return;
        }

        bDead = true;

        if (m_myBody != null)
        {
            m_myBody.isKinematic = false;
            m_myBody.fixedAngle = false;
            m_myBody.AddTorque(Random.value * 8000);
            m_myBody.AddForce(Vector2.up * (600 + (Random.value * 600)));
        }
        gameObject.layer = LayerMask.NameToLayer("NoCollide");        
        Destroy(gameObject, 4f);

        mcs.OnPlayerDied();

    }

    /// <summary>
    /// Judged by health alone, so this is true as soon as health reaches zero, even before Died has
    /// run.
    /// </summary>
    public bool IsDead()
    {
        return fHealthRemaining <= 0;
    }

    /// <summary>
    /// Besides drawing, clamps the z tilt to 20 degrees either side of upright; eulerAngles reports
    /// 0 to 360, so angles from 20 to 180 become 20 and angles from 180 to 340 become 340.
    /// </summary>
    public void OnGUI()
    {

        var euler = transform.rotation.eulerAngles;
        var angle = euler.z;
        if (angle > 180)
        {
            if (angle < 340)
            {
                angle = 340;
            }
        }
        else if (angle > 20)
        {
            angle = 20;
        }
        euler.z = angle;
        transform.rotation = Quaternion.Euler(euler);

        var heartRect = new Rect(16, 16, 32, 32);
        // One heart per started point of health, 48 pixels apart; for example, 2.5 health draws 3
        // hearts.
        for (int i = 0; i < fHealthRemaining; i++)
        {
            GUI.DrawTexture(heartRect, texHeartIcon);
            heartRect.x += 48;
        }


        GUI.Label(new Rect(250, 16, 140, 32), "Score: " + mcs.iScore, fontStyle);
        GUI.Label(new Rect(450, 16, 140, 32), "Crush Chain: x" + iCrushedBuildingsCombo, fontStyle);
        GUI.Label(new Rect(700, 16, 140, 32), "Wave: " + mcs.iWhatWaveIsIt, fontStyle);
    }

    /// <summary>
    /// Lets each attached ally check its burst fire on every living frame.
    /// </summary>
    private void UpdateAllies()
    {
        foreach (var ally in listAttachedAllies)
        {
            ally.CheckBurstFire();
        }
    }

    /// <summary>
    /// Per frame, in order: the death check, the fall reset, animation, and, while alive,
    /// grounding, allies and attack. Timers come next. Input, movement and shooting run last, and
    /// only when not dead and not on the attract screen.
    /// </summary>
    private void Update()
    {
        if (fHealthRemaining <= 0)
        {
            Died();
        }

        if (!IsDead())
        {
            // Falling below y = -5 puts the player back at y = 2 and marks it airborne.
            if (transform.position.y < -5f)
            {
                Vector3 vPos = transform.position;
                vPos.y = 2f;
                transform.position = vPos;
                bOnGround = false;
            }
        }






        UpdateSprites();
        if ( !IsDead() )
        {
            UpdateGrounded();
            UpdateAllies();
            Attack.Update();
        }

        if( fAnimTimer > 0 )
        {
            fAnimTimer -= Time.deltaTime;
        }

        if( fHackAssNoJumpDelay > 0 )
        {
            fHackAssNoJumpDelay -= Time.deltaTime;
        }

        if( fDamageImmunityTimer > 0f )
        {
            fDamageImmunityTimer -= Time.deltaTime;
            // Toggling the renderer every frame makes the player blink; the next check turns it
            // back on once immunity ends.
            m_mySpriteRenderer.enabled = !m_mySpriteRenderer.enabled;            
        }

        if (fDamageImmunityTimer <= 0f)
        {
            m_mySpriteRenderer.enabled = true;
            
        }

        if( fTimerToShuffleStack > 0 )
        {
            fTimerToShuffleStack -= Time.deltaTime;
        }

        // While airborne, the stack targets are re-jittered every frame; on the ground, only after
        // a random 0 to 3 s.
        if( fTimerToShuffleStack <= 0f || !bOnGround )
        {
            fTimerToShuffleStack = Random.value * 3f;
            PointAllStackedAlliesTowardSpot();
        }

        if ( !bOnGround )
        {
            fTimeFromStartOfJump += Time.deltaTime;
        }

        float fSidewaysSpeed = 1;

        // The rest of this is input & conrol stuff
        if ( mcs.bAttractScreen )
        {
            // Force you to 1 spot left of center if on the start screen
            Vector3 vPos = transform.position;
            vPos.x = -3f;
            transform.position = vPos;
            return;
        }

        if ( IsDead() || mcs.bAttractScreen )
        {
            return;
        }

        bool bIdle = true;

        if (Input.GetKey(KeyCode.RightArrow))
        {
            fDeltaFromCenter += fSidewaysSpeed * Time.deltaTime;
            bIdle = false;
        }

        if (Input.GetKey(KeyCode.LeftArrow))
        {
            fDeltaFromCenter -= fSidewaysSpeed * Time.deltaTime;
            bIdle = false;
        }

        // The up arrow drives both jumping and floating; with bAlviriaAFK set, it also counts as
        // pressed on about 8% of frames at random.
        bool bAlviriaPressed = Input.GetKey(KeyCode.UpArrow);
        if (mcs.bAlviriaAFK && Random.value > 0.92f)
        {
            bAlviriaPressed = true;
        }


        // The body is set dynamic every frame; HandlePeachFloatLogic below makes it kinematic
        // again while a float is active.
        m_myBody.isKinematic = false;
        if ( bAlviriaPressed && !bOnGround )
        {
            HandlePeachFloatLogic();
        }

        // The post-jump delay spaces jumps at least 0.2 s apart, so a held key cannot spend both
        // jumps on consecutive frames.
        if( bAlviriaPressed && iJumpCounter < 2 && fHackAssNoJumpDelay <= 0 )
        {
            HandleJumpLogic();
        }


        // If he's inputting left/right we want to stay there, but if
        // he's not inputting anything we want to tend toward the center
        if ( bIdle )
        {
            // Drifts back toward zero at half the steering speed and stops at zero rather than
            // overshooting.
            if (fDeltaFromCenter > 0)
            {
                fDeltaFromCenter -= Time.deltaTime * fSidewaysSpeed * 0.5f;
                if (fDeltaFromCenter < 0)
                {
                    fDeltaFromCenter = 0f;
                }
            }
            if (fDeltaFromCenter < 0)
            {

                fDeltaFromCenter += Time.deltaTime * fSidewaysSpeed * 0.5f;
                if (fDeltaFromCenter > 0)
                {
                    fDeltaFromCenter = 0f;
                }
            }
        }

        fDeltaFromCenter = Mathf.Clamp(fDeltaFromCenter, -1f, 1f);

        Vector3 vPosition = transform.position;
        // x is written directly as -3 plus the offset, so it always lies between -4 and -2.
        vPosition.x = -3f + fDeltaFromCenter;
        transform.position = vPosition;
        mcs.SetPlayerDeltaFromRootPosition(fDeltaFromCenter);

        bool bShootInput = Input.GetKey(KeyCode.Space);
        // With bAlviriaAFK set, about 6% of frames fire automatically.
        if( mcs.bAlviriaAFK && Random.value > 0.94f )
        {
            bShootInput = true;
        }
        if ( bShootInput )
        {
            // Shots go right at 12 plus 5 per unit of offset, so 7 at the far left and 17 at the
            // far right. Allies try to attack whether or not the player's own shot fired.
            if (Attack.TryFire(transform.position, new Vector2(1, 0), (12 + (5 * fDeltaFromCenter))))
            {
                Speakerbox.PlayOneShot(wavPlayerFire);
            }
            foreach (var ally in listAttachedAllies)
            {
                ally.TryAttack();
            } 
        }

    }

    /// <summary>
    /// Counts allies with AddsJumpPower and builds float time: 1 s for the first AddPeachFloatTime
    /// ally plus 0.5 s for each further one, so three such allies give 2 s. A second jump needs at
    /// least one jump-power ally. Force is JumpForce times 1.1 per helper; two helpers give 1200 ×
    /// 1.21 = 1452.
    /// </summary>
    private void HandleJumpLogic()
    {
        // Allies might help person double jump
        int iNumAlliesHelping = 0;
        float fPeachFloatTime = 0f;
        foreach (var ally in listAttachedAllies)
        {
            if (ally.AddsJumpPower)
            {
                iNumAlliesHelping++;
            }
            if (ally.AddPeachFloatTime)
            {
                if (fPeachFloatTime == 0)
                {
                    fPeachFloatTime = 1f;
                }
                else
                {
                    fPeachFloatTime += 0.5f;
                }
            }
        }

        if (iJumpCounter == 1 && iNumAlliesHelping < 1)
        {
            return;
        }
        iJumpCounter++;
        float fJumpForceDelta = JumpForce;
        for (int i = 0; i < iNumAlliesHelping; i++)
        {
            fJumpForceDelta *= 1.1f;
        }

        // The first jump uses the full force and sets the float budget; the second uses 60% of the
        // force and spawns a one-second particle.
        if (iJumpCounter == 1)
        {
            m_myBody.AddForce(new Vector2(0, fJumpForceDelta));
            fTimeFromStartOfJump = 0;
            fPeachFloatTimeRemaining = fPeachFloatTime;
        }
        else
        {
            GameObject dblJump = Instantiate(DoubleJumpParticle);
            dblJump.transform.position = transform.position;
            Destroy(dblJump, 1);
            m_myBody.AddForce(new Vector2(0, (fJumpForceDelta * 0.6f)));
        }
        // Holds off ground detection for 0.2 s so the body can leave the ground before
        // UpdateGrounded resets iJumpCounter.
        fHackAssNoJumpDelay = 0.2f;
    }

    /// <summary>
    /// Floats only after 0.25 s of jump time, while the body is not rising and budget remains.
    /// During a float the body turns kinematic so gravity stops acting, the budget drains, and one
    /// particle is spawned and parented so it follows. If any condition fails, the float ends.
    /// </summary>
    private void HandlePeachFloatLogic()
    {
        // peach float
        if (fTimeFromStartOfJump > 0.25f)
        {
            if (m_myBody.velocity.y <= 0)
            {
                if (fPeachFloatTimeRemaining > 0)
                {
                    m_myBody.isKinematic = true;
                    fPeachFloatTimeRemaining -= Time.deltaTime;
                    if (boundPeachFloatParticle == null)
                    {
                        boundPeachFloatParticle = Instantiate(PeachFloatParticle);
                        boundPeachFloatParticle.transform.position = transform.position;
                        boundPeachFloatParticle.transform.parent = transform;

                    }
                    return;
                }
            }
        }
        EndPeachFloat();


    }            
}
