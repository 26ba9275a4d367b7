using UnityEngine;

/// <summary>
/// This class is in charge of the state of the game, as well as gamewide constants such as the player's speed or the type of block to spawn after
/// the player has traversed a block.
/// </summary>
public class MasterControllerScript : MonoBehaviour {
    //game state variables
	private float moveSpeedModifierFromPlayerInput;//range [-2..2] -- speed modifier from player touch.
    public GameObject[] GroundBlockTypePrefabs;
    private float fPlayerDeltaFromOrigin;//this is how far the player's currently away from the vertical center of the screen.
    private GroundBlockMovementScript LastPlacedBlock;
    public bool bAlviriaAFK;

    //level development variables:
    public int iWhatWaveIsIt;
    public int iBlockCountThisWave;
    public PlayerController playerScript;
    public int ActiveCages;
    public bool bIsBonusStage;

    public bool bIsBossStage;
    public GameObject ActiveBoss;

    public int iScore;

    public GameObject PlayerPrefab;
    public float fTimeSincePlayerDied;
    public bool bPlayerDead;

    public bool bAttractScreen;

    public float fGroundMovespeedBase = 5.0f;

	void Start () //Initializes the level.
    {
        // The wave number is used with a remainder and as an array index, so it must be at least
        // 1.
        if (iWhatWaveIsIt < 1) //make sure iWhatWaveIsIt is at least 1 (so code that uses remainders of it don't blow up). 
        {
            iWhatWaveIsIt = 1;
        }
        // Same rule as after a wave: -15 gives 14 safe blocks, and only once attract mode has
        // ended, since attract does not count blocks.
        iBlockCountThisWave = -15; //how many blocks to put over the pit at the start.
        PrepareLevelWithBlocks(); //place initial 12 blocks.
        // The player object is looked up by this exact name. SpawnNewPlayer gives new players the
        // same name so the lookup keeps working.
        playerScript = GameObject.Find ("TestMans").GetComponent<PlayerController>();

        ActiveCages = 0;

        bAttractScreen = true;

	}

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
        if (bPlayerDead)
        {
            fTimeSincePlayerDied += Time.deltaTime;
        }
        // Holding space also counts, not only a fresh press.
        if (bAttractScreen && Input.GetKey(KeyCode.Space))
        {//if we're in attract and player touches screen, stop attract.
            bAttractScreen = false;
        }
        // No block has been placed yet, so there is no tail to extend.
        if (LastPlacedBlock == null)
        {
            return;
        }
        // At most one block is added per frame. The tail keeps extending as long as the last block
        // stays left of x=24.
        if (LastPlacedBlock.transform.position.x < 24)
        {//when the most recently generated block ends up in the renderable area spawn a new one so we always have level ahead
            GenerateNewBlockAtTail(LastPlacedBlock.transform.position);
        }
    }

    public void OnPlayerDied()
    {
        // The timer restarts on each death and is advanced in Update while bPlayerDead is set.
        this.fTimeSincePlayerDied=0.0f;
        this.bPlayerDead=true;
    }

    public void SpawnNewPlayer()
    {
        if (playerScript != null)
        {
            if (playerScript.gameObject != null)
            {
                Destroy(playerScript.gameObject);
            }
            Destroy(playerScript);
            // A new player is only instantiated when an old one existed, and is taken directly,
            // since the old one keeps the name until its Destroy at the end of the frame.
            // Otherwise the lookup below must find an existing object named TestMans.
            GameObject newPlayerObject = GameObject.Instantiate(PlayerPrefab);
            newPlayerObject.name = "TestMans";
            this.playerScript = newPlayerObject.GetComponent<PlayerController>();
        }
        else
        {
            this.playerScript = GameObject.Find("TestMans").GetComponent<PlayerController>();
        }
        // The count is reset to 0 rather than a negative value, so the first block after a respawn
        // already goes through wave spawning with no safe run.
        this.iWhatWaveIsIt = 1;
        this.iScore = 0;
        this.iBlockCountThisWave = 0;
        this.bIsBonusStage = false;
        this.bIsBossStage = false;
        this.ActiveBoss = null;
    }

    /// <summary>
    /// sets how far off the player is from the vertical center of the screen.
    /// </summary>
    /// <param name="fDelta"></param>
	public void SetPlayerDeltaFromRootPosition(float fDelta)
    {
        this.fPlayerDeltaFromOrigin=fDelta;
        // The input modifier is twice the delta, so the [-2..2] range in the field comment matches
        // a delta in [-1..1].
        this.moveSpeedModifierFromPlayerInput=2*fDelta;
    }

    /// <summary>
    /// gets how fast the ground is moving to the left.
    /// </summary>
    /// <returns></returns>
    public float GetGroundMoveSpeed()
    {
        // Zero while the player is dead also stops ground generation from outrunning the respawn.
        if (playerScript==null || playerScript.IsDead())
        {//if no player or player's dead, no move speed.
            return 0;
        }
        // Worked example: base 5 with a player delta of 0.5 gives 5 + 1 = 6. A bonus stage doubles
        // this to 12, and a boss stage triples it to 18.
        float fResult=fGroundMovespeedBase+moveSpeedModifierFromPlayerInput;
        if (bIsBonusStage)
        {
            fResult*=2.0f;
        }
        if (bIsBossStage)
        {
            fResult*=3.0f;
        }
        return fResult;
    }

    /// <summary>
    /// How much tachyon mod is enemy's speed?
    /// </summary>
    /// <returns></returns>
    public float GetEnemySpeedMultiplier()
    {
        return this.fPlayerDeltaFromOrigin;
    }


    /// <summary>
    /// call from players to increment score.
    /// </summary>
    /// <param name="thesePoints"></param>
    public void AddScore(int thesePoints)
    {
        // The building combo multiplies points: 10 points with a combo of 3 scores 30. A combo of
        // 0 or less adds the plain points.
        if (playerScript.iCrushedBuildingsCombo > 0)
        {
            this.iScore += thesePoints * playerScript.iCrushedBuildingsCombo;
        }
        else
        {
            this.iScore += thesePoints;
        }
    }

    /// <summary>
    /// sets up level blocks at the start so player doesn't fall on the 1st block
    /// </summary>
    public void PrepareLevelWithBlocks()
    {
        // Twelve blocks 2 units apart run from x=0.1 to x=22.1. The last one is already under the
        // 24 threshold in Update, so another block is added on the first frame.
        Vector2 vPlacementPos = new Vector2 (0.1f, -4.0f); //start place a little more left
        for(var i = 0; i < 12; i++)
        {
            var newBlock = GameObject.Instantiate(this.GroundBlockTypePrefabs[0]);
            newBlock.transform.position = vPlacementPos;
            vPlacementPos.x+=2.0f;
            LastPlacedBlock = newBlock.GetComponent<GroundBlockMovementScript>();
            LastPlacedBlock.bMadeFirstMove = true;
        }
    }

    /// <summary>
    /// draws wave name at start of a wave.
    /// </summary>
    private void DrawWaveInfo()
    {
        // Only waves 1 to 8 have a name sprite. The index is wave minus 1, so WaveInfoSprites
        // needs at least 8 entries.
        if (iWhatWaveIsIt >= 1 && iWhatWaveIsIt < 9)
        {
            GameObject goSprites = GameObject.Find("WaveInfoSprite");
            SpriteRenderer spriteRenderer = goSprites.GetComponent<SpriteRenderer>();
            spriteRenderer.enabled = true;
            WaveInfoManager waveManager = goSprites.GetComponent<WaveInfoManager>();
            spriteRenderer.sprite = waveManager.WaveInfoSprites[iWhatWaveIsIt - 1];
        }
    }

    /// <summary>
    /// This places a new block (or set of blocks) at the tail end of the level to ensure new ground is always to the right/bottom of the screen.
    /// </summary>
    /// <param name="vOldPos"></param>
    public void GenerateNewBlockAtTail(Vector2 vOldPos)
    {
        if (!this.bAttractScreen)//if we're not in attract, keep track of block count
        {
            this.iBlockCountThisWave++;
        }
        // The wave name shows while the count is under 10, including the whole negative safe run.
        if (this.iBlockCountThisWave < 10 && !this.bAttractScreen && !bPlayerDead)//if we just started a wave (and we shouldn't show wave info when 
        {//attracting or when player starts dying) then show the wave info.
            DrawWaveInfo();
        }
        else
        {//otherwise, hide wave info
            GameObject goSprites = GameObject.Find("WaveInfoSprite");
            SpriteRenderer spriteRenderer = goSprites.GetComponent<SpriteRenderer>();
            spriteRenderer.enabled = false;
        }
        // Attract mode always lays safe ground and never counts blocks, so waves do not progress
        // during attract.
        if (iBlockCountThisWave < 0 || this.bAttractScreen)
        { //at the beginning of a level (or in attract screen), just spawn "safe" ground
            SpawnNewBlock(0, vOldPos);
            return;
        }
        // This check comes after safe ground is placed and before scoring, so a dead player scores
        // nothing and gets no hazards.
        if (playerScript.IsDead())
        {//if the player's dead, don't spawn new stuff
            return;
        }

        // Each non-safe block adds 10 directly, bypassing AddScore, so the combo multiplier does
        // not apply here.
        iScore += 10;
        switch(iWhatWaveIsIt)
        {
            case 1:
                this.SpawnWave1(vOldPos);
                break;
            case 2:
                this.SpawnWave2(vOldPos);
                break;
            case 3:
                this.SpawnWave3(vOldPos);
                break;
            case 4:
                this.SpawnWave4(vOldPos);
                break;
            case 5:
                this.SpawnWave5(vOldPos);
                break;
            case 6:
                this.SpawnWave6(vOldPos);
                break;
            case 7:
                this.SpawnWave7(vOldPos);
                break;
            default: 
                this.SpawnWave8OrHigher(vOldPos);
                break;
        }
    }

    /// <summary>
    /// This function places a ground block at the tail end of the level
    /// </summary>
    /// <param name="iBlockID"> an index into the list of all possible GameObjects we can generate by instantiating.</param>
    private Vector3 SpawnNewBlock(int iBlockID, Vector3 newBlockPosition)
    {
        // Old centre plus half the old width, then plus half the new width, makes the blocks
        // touch. For example, an old block at x=10 with width 2 and a new block of width 4 gives
        // 10 + 1 + 2 = 13.
        newBlockPosition.x += LastPlacedBlock.WidthInUnits / 2.0f; //move new position to just to the right of the edge of the last block we spawned.
        // The ground line sits at -4 with a jitter of plus or minus 0.05, so y falls in [-4.05,
        // -3.95) before the prefab's own offset is added.
        newBlockPosition.y = -4 + Random.value * .1f - .05f; //set the new position so any new gound spawns on the new ground line -- these are the magic {offscreen} numbers;
        var newBlock = GameObject.Instantiate(this.GroundBlockTypePrefabs[iBlockID]);
        GroundBlockMovementScript newGroundScript = newBlock.GetComponent<GroundBlockMovementScript>();
        newBlockPosition.x += (newGroundScript.WidthInUnits * .5f); //this will guarantee flushness, but so will adjusting that prefab...
        newBlockPosition.y += (newGroundScript.PlacementOffset.y); //account for prefab placement decision.
        newBlock.transform.position = newBlockPosition; //place the new block there
        // This still reads the previous block, because LastPlacedBlock is only reassigned below. A
        // mine block gets a warning only when the block before it has no HurtTrigger child. Block
        // ID 2 never gets a warning.
        if (iBlockID == 1 && LastPlacedBlock != null) {//mine trigger - needs to be placed on prior block.
			HurtTrigger priorHurtTrigger = LastPlacedBlock.GetComponentInChildren<HurtTrigger>();
			if (priorHurtTrigger == null) {
				GameObject mineWarningPrefab = Instantiate(Resources.Load ("MineWarning")) as GameObject;
                Vector3 newPosit = newBlockPosition;
                newPosit.y += .75f;
                mineWarningPrefab.transform.position = newPosit;
                mineWarningPrefab.transform.parent = newBlock.transform;
			}
		}
        // This must stay after the mine check above, and it must run before any building or actor
        // is parented to LastPlacedBlock by the caller.
        LastPlacedBlock = newGroundScript;

        return newBlockPosition; //for 'flat' stuff, DOB etc...
    }

    private void MakeBuilding(Vector3 newBlockPosition)
    {
        string prefabName=string.Empty;
        // The integer upper bound is exclusive, so the roll is 1 to 4 and every case names a
        // prefab.
        switch (Random.Range (1,5))
        {
            case 1: prefabName="building_babies"; break;
            case 2: prefabName="building_justice"; break;
            case 3: prefabName="building_medicine"; break;
            case 4: prefabName="building_puppies"; break;
            default: break;
        }
        GameObject newBuilding = Instantiate(Resources.Load (prefabName)) as GameObject;
        Vector3 newPosit = newBlockPosition;
        newPosit.y += 1.25f;
        newBuilding.transform.position = newPosit;
        // This parents to the block just placed, because callers run it after SpawnNewBlock. The
        // building therefore scrolls with that block.
        newBuilding.transform.parent = this.LastPlacedBlock.transform;
    }

    private void SpawnActor(string creatureName, Vector3 newBlockPosition, float yOffset)
    {
        var creature = Instantiate(Resources.Load (creatureName)) as GameObject;
        Vector3 newPosit = newBlockPosition;
        newPosit.y += yOffset;
        creature.transform.position = newPosit;
        EnemyController creatureController = creature.GetComponent<EnemyController>();
        if (creatureController != null)
        {
            // Only static obstacles ride on the ground block. Other actors are left unparented and
            // move on their own.
            if (creatureController.bStaticObstacle == true)
            {//if creature is meant to stick around on ground plane, then make creature child on ground plane
                creature.transform.parent = this.LastPlacedBlock.transform;
            } 
        }
    }

    /// <summary>
    /// This function makes a caged ally.
    /// </summary>
    /// <param name="creatureName">prefab name</param>
    /// <param name="newBlockPosition">position for the cage</param>
    /// <param name="yOffset">how high off the ground to burst the cage</param>
    private void SpawnAlly(string creatureName, Vector3 newBlockPosition, float yOffset)
    {
        // Allies are skipped once three cages are active. This method never changes ActiveCages.
        if (this.ActiveCages >= 3)
        {
            return;
        }
        SpawnActor(creatureName,newBlockPosition, yOffset);
    }

    public void IncrementWave()
    {
        // The count starts at -30 and is incremented before it is tested. Values -29 through -1
        // give 29 safe blocks before the next wave's spawning starts.
        this.iBlockCountThisWave = -30;
        this.iWhatWaveIsIt++;
        this.bIsBonusStage=false;
        this.bIsBossStage=false;
    }

    /// <summary>
    /// returns the percent chance to generate an ally
    /// </summary>
    private float GetAllySpawnRate()
    {
        // The returned value is a threshold for Random.value, not a chance. The real ally chance
        // is 1 minus it: 10% with up to 3 attached allies, 5% with 4 to 10, and 2% with more than
        // 10.
        int iNumAttachedAllies = playerScript.listAttachedAllies.Count;
        if (iNumAttachedAllies > 10)
        {
            return .98f;
        }
        else if (iNumAttachedAllies > 3)
        {
            return .95f;
        }
        return .90f;
    }

    /// <summary>
    /// prefab has pivot at middle of body
    /// </summary>
    private void MakeBoss()
    {
        GameObject theBossNose = Instantiate(Resources.Load("boss_nose")) as GameObject;
        // The nose is placed in fixed world coordinates. Body columns start 3 units behind it and
        // are spaced 4 apart.
        theBossNose.transform.position = new Vector3(30f, 3f, -1f);
        float fBodyXPos = 33.0f;
        // Integer division sets the number of body columns. Wave 9 gives 1, waves 14 and 19 give
        // 2, and wave 24 gives 3.
        int iBossParts = (iWhatWaveIsIt / 10)+1;
        for (int i = 0; i < iBossParts; i++)
        {
            int roll = Random.Range(0, 2);
            switch (roll)
            {
                case 0: //upper and lower body segments
                    MakeBossBody(new Vector3(fBodyXPos, 4f, -1f), theBossNose);
                    MakeBossBody(new Vector3(fBodyXPos, 2f, -1f), theBossNose, true);
                    break;
                case 1://upper and mid and lower body segments
                    MakeBossBody(new Vector3(fBodyXPos, 3f, -1f), theBossNose);
                    MakeBossBody(new Vector3(fBodyXPos, 1f, -1f), theBossNose, true);
                    MakeBossBody(new Vector3(fBodyXPos, 5f, -1f), theBossNose);
                    break;
            }

            fBodyXPos += 4.0f;
        }
        this.ActiveBoss = theBossNose;
    }

    private GameObject MakeBossBody(Vector3 vLoc, GameObject nose, bool bBottomPart = false)
    {
        // The upper bound is exclusive, so the variant suffix is 1 to 3.
        GameObject bossBody = Instantiate(Resources.Load("boss_body_0" + Random.Range(1, 4))) as GameObject;
        bossBody.transform.position = vLoc;
        bossBody.transform.parent = nose.transform;
        // Every body segment gets four attachments, two above and two below its centre. Bottom
        // segments swap the lower turrets for bomb hatches.
        BossNose bossNoseScript = nose.GetComponent<BossNose>();
        //place turrets and hatches per body
        GameObject tempGun = Instantiate(Resources.Load("boss_turret")) as GameObject;
        tempGun.transform.position = new Vector3(vLoc.x - 1.5f, vLoc.y + 0.5f, -1.5f);
        bossNoseScript.AttachGunToMe(tempGun);
        tempGun = Instantiate(Resources.Load("boss_turret")) as GameObject;
        tempGun.transform.position = new Vector3(vLoc.x + 1.5f, vLoc.y + 0.5f, -1.5f);
        bossNoseScript.AttachGunToMe(tempGun);
        if (bBottomPart)
        {
            tempGun = Instantiate(Resources.Load("boss_bomb_hatch")) as GameObject;
            tempGun.transform.position = new Vector3(vLoc.x - 1.5f, vLoc.y - 0.5f, -1.5f);
            bossNoseScript.AttachGunToMe(tempGun);
            tempGun = Instantiate(Resources.Load("boss_bomb_hatch")) as GameObject;
            tempGun.transform.position = new Vector3(vLoc.x + 1.5f, vLoc.y - 0.5f, -1.5f);
            bossNoseScript.AttachGunToMe(tempGun);
        }
        else
        {
            tempGun = Instantiate(Resources.Load("boss_turret")) as GameObject;
            tempGun.transform.position = new Vector3(vLoc.x - 1.5f, vLoc.y - 0.5f, -1.5f);
            bossNoseScript.AttachGunToMe(tempGun);
            tempGun = Instantiate(Resources.Load("boss_turret")) as GameObject;
            tempGun.transform.position = new Vector3(vLoc.x + 1.5f, vLoc.y - 0.5f, -1.5f);
            bossNoseScript.AttachGunToMe(tempGun);
        }

        return bossBody;
    }

    private void SpawnWave1(Vector3 vOldBlockPos)
    {
        int iBlockID = 0;
        bool bBuilding = false;

        // The mine and building rolls use separate draws. Wave 1 gives a mine 10% of the time and
        // a building 0.9 × 0.25 = 22.5% of the time.
        if (Random.value > .90)
        {//MINE
            iBlockID = 1;
        }
        else if (Random.value > .75f)
        {//BUILDING
            bBuilding = true;
        }

        //create new block
        Vector3 newPosition = SpawnNewBlock(iBlockID, vOldBlockPos);

        if (bBuilding)
        {//BUILDING
            this.MakeBuilding(newPosition);
        }
        // Wave lengths grow: 40 blocks here, 80 in wave 2, 100 in waves 3 to 5, and 120 in waves 6
        // and 7.
        if (iBlockCountThisWave > 40)
        {
            IncrementWave();
        }
    }

    private void SpawnWave2(Vector3 vOldBlockPos)
    {
        int iBlockID = 0;
        bool bBuilding = false;
        bool bSpikeWall = false;
        bool bAlly = false;

        //see if we should spawn a mine-block or a building
        if (Random.value > .95)
        {//MINE
            iBlockID = 1;
        }
        else if (Random.value > .80)
        {//BUILDING
            bBuilding = true;
        }
        float fSpawnChance = GetAllySpawnRate();
        if (Random.value > fSpawnChance)
        {//ALLY
            bAlly = true;
        }
        else if (!bBuilding && iBlockID == 0)
        {//SPIKE WALL
            if (Random.value > .9)
            {
                bSpikeWall = true;
            }
        }

        //spawn the new "block" of gound
        Vector3 newPosition = SpawnNewBlock(iBlockID, vOldBlockPos);
        if (bBuilding == true)
        {//BUILDING
            this.MakeBuilding(newPosition);
        }
        if (bAlly == true)
        {//ALLY
            // The integer upper bound is exclusive, so only the two listed allies can be picked.
            switch (Random.Range (1,3)) {
                case 1: 
                    this.SpawnAlly ("CagedCrab", newPosition, Random.value * 2.0f + 3.5f);
                    break;
                case 2: 
                    this.SpawnAlly ("CagedBlood", newPosition, Random.value * 2.0f + 3.5f);
                    break;
            }
        }
        if (bSpikeWall == true)
        {//SPIKE WALL
            this.SpawnActor("enemy_spike_wall", newPosition, 1.5f);
        }
        if (iBlockCountThisWave > 80)
        {
            IncrementWave();
        }
    }

    private void SpawnWave3(Vector3 vOldBlockPos)
    {
        int iBlockID = 0;
        bool bBuilding = false;
        bool bTank = false;
        bool bAlly = false;

        //see if we should spawn a mine-block or a building
        if (Random.value > .95)
        {//MINE
            iBlockID = 1;
        }
        else if (Random.value > .80)
        {//BUILDING
            bBuilding = true;
        }
        float fSpawnChance = GetAllySpawnRate();
        if (Random.value > fSpawnChance)
        {//ALLY
            bAlly = true;
        }
        else if (iBlockID == 0)
        {//SPIKE WALL
            if (Random.value > .85)
            {
                bTank = true;
            }
        }

        //spawn the new "block" of gound
        Vector3 newPosition = SpawnNewBlock(iBlockID, vOldBlockPos);
        if (bBuilding == true)
        {//BUILDING
            this.MakeBuilding(newPosition);
        }
        if (bAlly == true)
        {//ALLY
            switch (Random.Range (1,5)) {
                case 1: 
                    this.SpawnAlly ("CagedCrab", newPosition, Random.value * 2.0f + 2.5f);
                    break;
                case 2: 
                    this.SpawnAlly ("CagedBlood", newPosition, Random.value * 2.0f + 2.5f);
                    break;
                case 3: 
                    this.SpawnAlly ("CagedBee", newPosition, Random.value * 2.0f + 2.5f);
                    break;
                case 4: 
                    this.SpawnAlly ("CagedPoot", newPosition, Random.value * 2.0f + 2.5f);
                    break;
            }
        }
        if (bTank == true)
        {//SPIKE WALL
            // Random.Range with ints excludes its upper bound, so this picks 1 or 2. Case 1 puts a
            // tank on building blocks and a spike wall otherwise.
            switch (Random.Range(1,3))
            {
                case 1:
                    if (bBuilding == true)
                    {
                        this.SpawnActor("enemy_tank", newPosition, 1.5f); //balance tank against ally spawn
                    }
                    else
                    {
                        this.SpawnActor("enemy_spike_wall", newPosition, 1.5f);
                    }
                    break;
                case 2:
                    this.SpawnActor("enemy_tank", newPosition, 1.5f);
                    break;
            }
        }
        if (iBlockCountThisWave > 100)
        {
            IncrementWave();
        }
    }

    private void SpawnWave4(Vector3 vOldBlockPos)
    {
        int iBlockID = 0;
        bool bBuilding = false;
        bool bTank = false;
        bool bAlly = false;

        //see if we should spawn a mine-block or a building
        if (Random.value > .90)
        {//MINE
            iBlockID = 1;
        }
        else if (Random.value > .80)
        {//BUILDING
            bBuilding = true;
        }
        float fSpawnChance = GetAllySpawnRate();
        if (Random.value > fSpawnChance)
        {//ALLY
            bAlly = true;
        }
        else if (iBlockID == 0)
        {//SPIKE WALL
            if (Random.value > .85)
            {
                bTank = true;
            }
        }

        //spawn the new "block" of gound
        Vector3 newPosition = SpawnNewBlock(iBlockID, vOldBlockPos);
        if (bBuilding == true)
        {//BUILDING
            this.MakeBuilding(newPosition);
        }
        if (bAlly == true)
        {//ALLY
            switch (Random.Range (1,6)) {
                case 1: 
                    this.SpawnAlly ("CagedCrab", newPosition, Random.value * 2.0f + 3.5f);
                    break;
                case 2: 
                    this.SpawnAlly ("CagedBlood", newPosition, Random.value * 2.0f + 3.5f);
                    break;
                case 3: 
                    this.SpawnAlly ("CagedBee", newPosition, Random.value * 2.0f + 3.5f);
                    break;
                case 4: 
                    this.SpawnAlly ("CagedPoot", newPosition, Random.value * 2.0f + 3.5f);
                    break;
                case 5: 
                    this.SpawnAlly ("CagedFlappy", newPosition, Random.value * 2.0f + 3.5f);
                    break;
            }
        }
        if (bTank == true)
        {//SPIKE WALL
            switch (Random.Range(1,4))
            {
                case 1:
                    if (bBuilding == true)
                    {
                        this.SpawnActor("enemy_tank", newPosition, 1.5f); //balance tank against ally spawn
                    }
                    else
                    {
                        this.SpawnActor("enemy_spike_wall", newPosition, 1.5f);
                    }
                    break;
                case 2:
                    this.SpawnActor("enemy_tank", newPosition, 1.5f);
                    break;
                case 3: 
                    Vector3 chopperPosition = newPosition;
                    // Choppers start at a fixed x of -12, on the opposite side from new ground, at
                    // a height between 4 and 6.
                    chopperPosition.x = -12f;
                    chopperPosition.y = 4f + Random.value * 2f;
                    this.SpawnActor("enemy_chopper", chopperPosition, 0f);
                    break; //chopper
            }
        }
        if (iBlockCountThisWave > 100)
        {
            IncrementWave();
        }
    }

    private void SpawnWave5(Vector3 vOldBlockPos)
    {
        // Setting this on every block doubles the ground speed until IncrementWave clears it.
        this.bIsBonusStage=true;
        int iBlockID = 0;
        bool bBuilding = false;
        bool bAlly = false;

        //see if we should spawn a mine-block or a building
        if (Random.value > .9)
        {//MINE
            // Bonus stages use block ID 2. SpawnNewBlock adds the mine warning only for ID 1.
            iBlockID = 2;
        }
        else if (Random.value > .5f)
        {//BUILDING
            bBuilding = true;
        }
        // Lowering the threshold by 0.1 raises the bonus stage ally chance to 20%, 15% or 12%.
        float fSpawnChance = GetAllySpawnRate()-.1f;
        if (Random.value > fSpawnChance)
        {//ALLY
            bAlly = true;
        }

        //spawn the new "block" of gound
        Vector3 newPosition = SpawnNewBlock(iBlockID, vOldBlockPos);
        if (bBuilding == true)
        {//BUILDING
            this.MakeBuilding(newPosition);
        }
        if (bAlly == true)
        {//ALLY
            switch (Random.Range (1,6)) {
                case 1: 
                    this.SpawnAlly ("CagedCrab", newPosition, Random.value * 2.0f + 3.5f);
                    break;
                case 2: 
                    this.SpawnAlly ("CagedBlood", newPosition, Random.value * 2.0f + 3.5f);
                    break;
                case 3: 
                    this.SpawnAlly ("CagedBee", newPosition, Random.value * 2.0f + 3.5f);
                    break;
                case 4: 
                    this.SpawnAlly ("CagedPoot", newPosition, Random.value * 2.0f + 3.5f);
                    break;
                case 5: 
                    this.SpawnAlly ("CagedFlappy", newPosition, Random.value * 2.0f + 3.5f);
                    break;
            }
        }
        if (iBlockCountThisWave > 100)
        {
            IncrementWave();
        }
    }

    private void SpawnWave6(Vector3 vOldBlockPos)
    {
        int iBlockID = 0;
        bool bBuilding = false;
        bool bTank = false;
        bool bAlly = false;

        //see if we should spawn a mine-block or a building
        if (Random.value > .90)
        {//MINE
            iBlockID = 1;
        }
        else if (Random.value > .80)
        {//BUILDING
            bBuilding = true;
        }
        float fSpawnChance = GetAllySpawnRate();
        if (Random.value > fSpawnChance)
        {//ALLY
            bAlly = true;
        }
        else if (iBlockID == 0)
        {//SPIKE WALL
            if (Random.value > .85)
            {
                bTank = true;
            }
        }

        //spawn the new "block" of gound
        Vector3 newPosition = SpawnNewBlock(iBlockID, vOldBlockPos);
        if (bBuilding == true)
        {//BUILDING
            this.MakeBuilding(newPosition);
        }
        if (bAlly == true)
        {//ALLY
            switch (Random.Range (1,7)) {
                case 1: 
                    this.SpawnAlly ("CagedCrab", newPosition, Random.value * 2.0f + 3.5f);
                    break;
                case 2: 
                    this.SpawnAlly ("CagedBlood", newPosition, Random.value * 2.0f + 3.5f);
                    break;
                case 3: 
                    this.SpawnAlly ("CagedBee", newPosition, Random.value * 2.0f + 3.5f);
                    break;
                case 4: 
                    this.SpawnAlly ("CagedPoot", newPosition, Random.value * 2.0f + 3.5f);
                    break;
                case 5: 
                    this.SpawnAlly ("CagedFlappy", newPosition, Random.value * 2.0f + 3.5f);
                    break;
                case 6: 
                    this.SpawnAlly ("CagedMouth", newPosition, Random.value * 2.0f + 3.5f);
                    break;
            }
        }
        if (bTank == true)
        {//SPIKE WALL
            switch (Random.Range(1,6))
            {
                case 1:
                    if (bBuilding == true)
                    {
                        this.SpawnActor("enemy_tank", newPosition, 1.5f); //balance tank against ally spawn
                    }
                    else
                    {
                        this.SpawnActor("enemy_spike_wall", newPosition, 1.5f);
                    }
                    break;
                case 2:
                    this.SpawnActor("enemy_tank", newPosition, 1.5f);
                    break;
                case 3: 
                    Vector3 chopperPosition = newPosition;
                    chopperPosition.x = -12f;
                    chopperPosition.y = 4f + Random.value * 2f;
                    this.SpawnActor("enemy_chopper", chopperPosition, 0f);
                    break; //chopper
                case 4: 
                    // Robots fill two of the five cases, so they make up 40% of wave 6 enemy
                    // spawns.
                    this.SpawnActor ("enemy_robot", newPosition, 3.5f);
                    break;
                case 5: 
                    this.SpawnActor ("enemy_robot", newPosition, 3.5f);
                    break;
            }
        }
        if (iBlockCountThisWave > 120)
        {
            IncrementWave();
        }
    }

    private void SpawnWave7(Vector3 vOldBlockPos)
    {
        int iBlockID = 0;
        bool bBuilding = false;
        bool bTank = false;
        bool bAlly = false;

        //see if we should spawn a mine-block or a building
        if (Random.value > .90)
        {//MINE
            iBlockID = 1;
        }
        else if (Random.value > .80)
        {//BUILDING
            bBuilding = true;
        }
        float fSpawnChance = GetAllySpawnRate();
        if (Random.value > fSpawnChance)
        {//ALLY
            bAlly = true;
        }
        else if (iBlockID == 0)
        {//SPIKE WALL
            if (Random.value > .85)
            {
                bTank = true;
            }
        }

        //spawn the new "block" of gound
        Vector3 newPosition = SpawnNewBlock(iBlockID, vOldBlockPos);
        if (bBuilding == true)
        {//BUILDING
            this.MakeBuilding(newPosition);
        }
        if (bAlly == true)
        {//ALLY
            switch (Random.Range (1,7)) {
                case 1: 
                    this.SpawnAlly ("CagedCrab", newPosition, Random.value * 2.0f + 3.5f);
                    break;
                case 2: 
                    this.SpawnAlly ("CagedBlood", newPosition, Random.value * 2.0f + 3.5f);
                    break;
                case 3: 
                    this.SpawnAlly ("CagedBee", newPosition, Random.value * 2.0f + 3.5f);
                    break;
                case 4: 
                    this.SpawnAlly ("CagedPoot", newPosition, Random.value * 2.0f + 3.5f);
                    break;
                case 5: 
                    this.SpawnAlly ("CagedFlappy", newPosition, Random.value * 2.0f + 3.5f);
                    break;
                case 6: 
                    this.SpawnAlly ("CagedMouth", newPosition, Random.value * 2.0f + 3.5f);
                    break;
            }
        }
        if (bTank == true)
        {//SPIKE WALL
            switch (Random.Range(1,7))
            {
                case 1:
                    if (bBuilding == true)
                    {
                        this.SpawnActor("enemy_tank", newPosition, 1.5f); //balance tank against ally spawn
                    }
                    else
                    {
                        this.SpawnActor("enemy_spike_wall", newPosition, 1.5f);
                    }
                    break;
                case 2:
                    this.SpawnActor("enemy_tank", newPosition, 1.5f);
                    break;
                case 3: 
                    Vector3 chopperPosition = newPosition;
                    chopperPosition.x = -12f;
                    chopperPosition.y = 4f + Random.value * 2f;
                    this.SpawnActor("enemy_chopper", chopperPosition, 0f);
                    break; //chopper
                case 4: 
                    this.SpawnActor ("enemy_robot", newPosition, 3.5f);
                    break;
                case 5: 
                    this.SpawnActor ("enemy_mortar", newPosition, 3.5f);
                    break;
                case 6: 
                    Vector3 jetPosition = newPosition;
                    // Jets start at a fixed x of 70, with y from 1.5 to 6.
                    jetPosition.x = 70;
                    jetPosition.y = 1.5f + Random.value * 4.5f;
                    this.SpawnActor("enemy_jet", jetPosition, 0f);
                    break;
            }
        }
        if (iBlockCountThisWave > 120)
        {
            IncrementWave();
        }
    }

    private void SpawnWave8OrHigher(Vector3 vOldBlockPos)
    {
        // Waves 8 and up cycle by remainder. Waves 8, 11, 12 and 13 are regular, 9 and 14 are boss
        // stages, and 10 and 15 are bonus stages. This is why the wave number must not drop below
        // 1.
        int iWaveMod = this.iWhatWaveIsIt % 5;
        switch(iWaveMod)
        {
            case 0://one out of five waves is a bonus stage
                SpawnHighEndBonusStage(vOldBlockPos);
                break;
            case 4://one out of five waves is a boss stage
                SpawnBossStage(vOldBlockPos);
                break;
            default://three out of five waves are normal
                SpawnHighEndRegularStage(vOldBlockPos);
                break;
        }
    }

   
    private void SpawnHighEndRegularStage(Vector3 vOldBlockPos)
    {
        int iBlockID = 0;
        bool bBuilding = false;
        bool bTank = false;
        bool bAlly = false;

        //see if we should spawn a mine-block or a building
        if (Random.value > .90)
        {//MINE
            iBlockID = 1;
        }
        else if (Random.value > .80)
        {//BUILDING
            bBuilding = true;
        }
        float fSpawnChance = GetAllySpawnRate();
        if (Random.value > fSpawnChance)
        {//ALLY
            bAlly = true;
        }
        else if (iBlockID == 0)
        {//SPIKE WALL
            // The tank threshold falls 0.04 per wave past 7. Wave 10 gives 0.85 - 0.12 = 0.73.
            // Wave 21 would give 0.29, so the floor of 0.3 applies from wave 21 on.
            float fTankThreshold = 0.85f - 0.04f * (iWhatWaveIsIt - 7);
            if (fTankThreshold < .3f)
            {
                fTankThreshold = .3f;
            }
            if (Random.value > fTankThreshold)//tank spawn threshold drops by 4% per level past the 7th, down to 30%
            {
                bTank = true;
            }
        }

        //spawn the new "block" of gound
        Vector3 newPosition = SpawnNewBlock(iBlockID, vOldBlockPos);
        if (bBuilding == true)
        {//BUILDING
            this.MakeBuilding(newPosition);
        }
        if (bAlly == true)
        {//ALLY
            switch (Random.Range (1,8)) {
                case 1: 
                    this.SpawnAlly ("CagedCrab", newPosition, Random.value * 2.0f + 3.5f);
                    break;
                case 2: 
                    this.SpawnAlly ("CagedBlood", newPosition, Random.value * 2.0f + 3.5f);
                    break;
                case 3: 
                    this.SpawnAlly ("CagedBee", newPosition, Random.value * 2.0f + 3.5f);
                    break;
                case 4: 
                    this.SpawnAlly ("CagedPoot", newPosition, Random.value * 2.0f + 3.5f);
                    break;
                case 5: 
                    this.SpawnAlly ("CagedFlappy", newPosition, Random.value * 2.0f + 3.5f);
                    break;
                case 6: 
                    this.SpawnAlly ("CagedMouth", newPosition, Random.value * 2.0f + 3.5f);
                    break;
                case 7: 
                    this.SpawnAlly ("CagedPurpleonian", newPosition, Random.value * 2.0f + 3.5f);
                    break;
            }
        }
        if (bTank == true)
        {//SPIKE WALL
            switch (Random.Range(1,7))
            {
                case 1:
                    if (bBuilding == true)
                    {
                        this.SpawnActor("enemy_tank", newPosition, 1.5f); //balance tank against ally spawn
                    }
                    else
                    {
                        this.SpawnActor("enemy_spike_wall", newPosition, 1.5f);
                    }
                    break;
                case 2:
                    this.SpawnActor("enemy_tank", newPosition, 1.5f);
                    break;
                case 3: 
                    Vector3 chopperPosition = newPosition;
                    chopperPosition.x = -12f;
                    chopperPosition.y = 4f + Random.value * 2f;
                    this.SpawnActor("enemy_chopper", chopperPosition, 0f);
                    break; //chopper
                case 4: 
                    this.SpawnActor ("enemy_robot", newPosition, 3.5f);
                    break;
                case 5: 
                    this.SpawnActor ("enemy_mortar", newPosition, 3.5f);
                    break;
                case 6: 
                    Vector3 jetPosition = newPosition;
                    jetPosition.x = 70;
                    jetPosition.y = 2f + Random.value * 4f;
                    // The 3.5 offset is added on top of the 2 to 6 range, so this jet ends up at y
                    // 5.5 to 9.5.
                    this.SpawnActor ("enemy_jet", jetPosition, 3.5f);
                    break;
            }
        }
        // Worked example: at wave 11 the limit is 120 + (11 - 70) = 61 blocks.
        if (iBlockCountThisWave > 120 + (iWhatWaveIsIt-70))
        {
            IncrementWave();
        }
    }
    private void SpawnBossStage(Vector3 vOldBlockPos)
    {
        // The boss is built only on the first block of the stage. The flag set below prevents a
        // rebuild until IncrementWave clears it.
        if (!this.bIsBossStage)
        {
            this.MakeBoss();
        }
        this.bIsBossStage=true;
        int iBlockID = 0;
        bool bBuilding = false;
        bool bAlly = false;

        //see if we should spawn a mine-block or a building
        if (Random.value > .95)
        {//MINE
            iBlockID = 2;
        }
        else if (Random.value > .95f)
        {//BUILDING
            bBuilding = true;
        }
        float fSpawnChance = GetAllySpawnRate();
        if (Random.value > fSpawnChance)
        {//ALLY
            bAlly = true;
        }

        //spawn the new "block" of gound
        Vector3 newPosition = SpawnNewBlock(iBlockID, vOldBlockPos);
        if (bBuilding == true)
        {//BUILDING
            this.MakeBuilding(newPosition);
        }
        if (bAlly == true)
        {//ALLY
            switch (Random.Range (1,8)) {
                case 1: 
                    this.SpawnAlly ("CagedCrab", newPosition, Random.value * 2.0f + 3.5f);
                    break;
                case 2: 
                    this.SpawnAlly ("CagedBlood", newPosition, Random.value * 2.0f + 3.5f);
                    break;
                case 3: 
                    this.SpawnAlly ("CagedBee", newPosition, Random.value * 2.0f + 3.5f);
                    break;
                case 4: 
                    this.SpawnAlly ("CagedPoot", newPosition, Random.value * 2.0f + 3.5f);
                    break;
                case 5: 
                    this.SpawnAlly ("CagedFlappy", newPosition, Random.value * 2.0f + 3.5f);
                    break;
                case 6: 
                    this.SpawnAlly ("CagedMouth", newPosition, Random.value * 2.0f + 3.5f);
                    break;
                case 7: 
                    this.SpawnAlly ("CagedPurpleonian", newPosition, Random.value * 2.0f + 3.5f);
                    break;
            }
        }
        // A boss wave never ends by block count. It advances only once ActiveBoss reads null,
        // which is also the case after the boss object has been destroyed.
        if (this.ActiveBoss == null)
        {
            IncrementWave();
        }
    }
    private void SpawnHighEndBonusStage(Vector3 vOldBlockPos)
    {
        // Setting this on every block doubles the ground speed until IncrementWave clears it.
        this.bIsBonusStage=true;
        int iBlockID = 0;
        bool bBuilding = false;
        bool bAlly = false;

        //see if we should spawn a mine-block or a building
        if (Random.value > .9)
        {//MINE
            iBlockID = 2;
        }
        else if (Random.value > .5f)
        {//BUILDING
            bBuilding = true;
        }
        // Same as wave 5: the ally chance becomes 20%, 15% or 12% depending on attached allies.
        float fSpawnChance = GetAllySpawnRate()-.1f;
        if (Random.value > fSpawnChance)
        {//ALLY
            bAlly = true;
        }

        //spawn the new "block" of gound
        Vector3 newPosition = SpawnNewBlock(iBlockID, vOldBlockPos);
        if (bBuilding == true)
        {//BUILDING
            this.MakeBuilding(newPosition);
        }
        if (bAlly == true)
        {//ALLY
            switch (Random.Range (1,8)) {
                case 1: 
                    this.SpawnAlly ("CagedCrab", newPosition, Random.value * 2.0f + 3.5f);
                    break;
                case 2: 
                    this.SpawnAlly ("CagedBlood", newPosition, Random.value * 2.0f + 3.5f);
                    break;
                case 3: 
                    this.SpawnAlly ("CagedBee", newPosition, Random.value * 2.0f + 3.5f);
                    break;
                case 4: 
                    this.SpawnAlly ("CagedPoot", newPosition, Random.value * 2.0f + 3.5f);
                    break;
                case 5: 
                    this.SpawnAlly ("CagedFlappy", newPosition, Random.value * 2.0f + 3.5f);
                    break;
                case 6: 
                    this.SpawnAlly ("CagedMouth", newPosition, Random.value * 2.0f + 3.5f);
                    break;
                case 7: 
                    this.SpawnAlly ("CagedPurpleonian", newPosition, Random.value * 2.0f + 3.5f);
                    break;
            }
        }
        if (iBlockCountThisWave > 100)
        {
            IncrementWave();
        }
    }
}
