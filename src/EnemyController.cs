using UnityEngine;
using System.Linq;

/// <summary>
/// Base enemy: drifts along MoveDirection each frame, fires its Attacks, and trades contact damage
/// with the player. Subclasses override grounding, motion and Update.
/// </summary>
public class EnemyController : MonoBehaviour
{
	public float JumpForce = 1200.0f;
	public float MoveTowardPlayerSpeed = 1.0f;
	public Vector2 MoveDirection = new Vector2(-1,0);
	public float Health = 1;
	protected Rigidbody2D m_myBody;
	protected MasterControllerScript mcs;
	protected PlayerController playerScript;
	int iJumpCounter = 0;
	float fHackAssNoJumpDelay=0;
	
	public GameObject[] collisionFeet;    
	public LayerMask m_whatIsGround;
	
	private SpriteRenderer m_mySpriteRenderer;
	
	public Sprite[] idleSprites;
	Sprite[] currentSpriteCollection;
	int iSpriteIndex;
	
	float fAnimTimer = 0;
	
	//normal weapon stuff!
	public ShotInfo[] Attacks;
	
	public bool bHandledDead = false;
	
	protected float m_health;

	public bool bStaticObstacle = false;

	// Use this for initialization
	protected virtual void Start ()
	{	
		m_myBody = GetComponent<Rigidbody2D>();
		m_mySpriteRenderer = GetComponent<SpriteRenderer>();
		currentSpriteCollection=idleSprites;
		iSpriteIndex = 0;
		// Both lookups are by scene object name, so renaming either object breaks every enemy at
		// Start.
		mcs = GameObject.Find("MasterController").GetComponent<MasterControllerScript>();
		playerScript = GameObject.Find("TestMans").GetComponent<PlayerController>();
		
		// m_health is the live value; Health stays the maximum and also scales the score awarded
		// on death.
		m_health = Health;
		
		//helps to set up any attack delay timers for cooldown
		for (int i=0;i<Attacks.Count();i++)
		{
			Attacks[i].Start(true);
		}
	
		// Anything spawned below y = -10 is removed straight away.
		if (transform.position.y < -10)
		{
			Destroy(this.gameObject);
		}
	}
	
	public void SetMaxHealth(float fHealth)
	{
		Health = fHealth;
		m_health = Health;
	}
	
	protected virtual bool UpdateGrounded()
	{
		// While the delay runs, the enemy never counts as grounded and iJumpCounter is not reset.
		if (fHackAssNoJumpDelay>0)
			return false;
		
		bool _bReturn = false;
		foreach (GameObject go in collisionFeet)
		{
			Vector3 p = go.transform.position;
			Collider2D[] colliders = Physics2D.OverlapCircleAll(new Vector2(p.x,go.transform.position.y), .1f, m_whatIsGround);
			foreach (Collider2D c in colliders)
			{
				// Ignores the enemy's own collider so it cannot stand on itself.
				if (c.gameObject!=this.gameObject)
				{
					_bReturn = true;
					iJumpCounter = 0;
				}
			}
		}
		
		return _bReturn;
	}
	
	public virtual void Update ()
	{
		// Once dead, the enemy stops moving, animating and firing and only tumbles until it is
		// destroyed.
		if (bHandledDead)
			return;
		
		UpdateGrounded();
		UpdateSprites();
		
		UpdateMotion();
		UpdateAttacks();
		
		
		//what else? animation updates
		//attack movement updates
		if (fAnimTimer>0)
			fAnimTimer -= Time.deltaTime;
		
		if (fHackAssNoJumpDelay>0)
			fHackAssNoJumpDelay-=Time.deltaTime;
	}
	
	public virtual void UpdateAttacks()
	{
		//check if they've fired a weapon
		for (int i = 0; i < Attacks.Count();i ++)
		{
			//attack controller - how often this enemy attempts/can fire.
			Attacks[i].Update();
			//see if the player's in range
			if (transform.position.x < 12)
			{
				// Shot speed grows with the speed multiplier, e.g. a multiplier of 2 gives 12 +
				// 7 = 19.
				float fShotSpeed = 12;
				fShotSpeed += 3.5f*mcs.GetEnemySpeedMultiplier();
				//fire if ready!
				Attacks[i].TryFire(transform.position, Vector2.zero,  fShotSpeed );
			}
		}
	}
	
	public virtual void StayVertical()
	{
		//constantly orient straight up!
		Vector3 angles = transform.rotation.eulerAngles;
		angles.z = 0;
		transform.rotation =  Quaternion.Euler(angles);
	}
	
	public virtual void Died()
	{
		if (bHandledDead)
			return;
		
		//we're not really a child of this canon, so don't let it tumble!
		transform.parent = null;
		
		//this will cap the enemy updates - don't want a possible double-death!
		bHandledDead = true;
		
		if (m_myBody!=null)
		{
			m_myBody.isKinematic = false;
			m_myBody.fixedAngle = false;
			
			m_myBody.AddTorque ( Random.value*200f );
			m_myBody.AddForce(Vector2.up * ( 600 + Random.value*600));
		}
		this.gameObject.layer = LayerMask.NameToLayer("NoCollide");
		
		// The 4 second delay lets the tumble play out before removal.
		Destroy(this.gameObject, 4.0f);
		
		// The int cast applies to Health before the multiply, so Health 1.5 scores 100, not 150.
		mcs.AddScore((int)Health*100);
	}
	
	public virtual void UpdateMotion()
	{
		//initial editor app actions
		if ( mcs == null )
			return;
			
		float moveSpeed = MoveTowardPlayerSpeed;
		//move toward the player!
		moveSpeed += moveSpeed*.5f*mcs.GetEnemySpeedMultiplier();
		
		Vector3 p = transform.position;
		float z = p.z;
		p += (new Vector3(MoveDirection.x, MoveDirection.y, 0) )* (moveSpeed) * Time.deltaTime ;
		// Keeps z unchanged so draw depth is not disturbed.
		p.z =  z;
		transform.position = p;
		
		StayVertical();
	}
	
	void UpdateSprites()
	{
		if (fAnimTimer > 0f)
			return;
			
		if (currentSpriteCollection==null)
			return;
				
		// Wraps to the first frame, and also covers a collection that was swapped for a shorter
		// one.
		if (iSpriteIndex >= currentSpriteCollection.Count())
			iSpriteIndex = 0;
		
		m_mySpriteRenderer.sprite = currentSpriteCollection[iSpriteIndex];
		iSpriteIndex++;
		
		// The next frame shows after 0.2 seconds.
		fAnimTimer = .2f;
	}
	
	public virtual void TakeDamage(Projectile p)
	{
		m_health -= p.DamageOnHit;
		if (m_health <=0)
		{
			Died();
			return;
		}
		
		playerScript.Speakerbox.PlayOneShot( playerScript.wavShotHitAThing, 1 );
	}
	
	public virtual void TakeDamage(float fDamage)
	{
		m_health -= fDamage;
		if (m_health <=0)
		{
			Died();
			return;
		}
		
		playerScript.Speakerbox.PlayOneShot( playerScript.wavShotHitAThing, 1 );
	}
	
	public virtual void OnDestroy()
	{
	}
	
	public virtual void OnCollisionEnter2D(Collision2D other) 
	{
		PlayerController pc = other.gameObject.GetComponent<PlayerController>();
		if (pc!=null)
		{
			//collisions damage it unless it's lying flat on the ground
			if (!bStaticObstacle)
			{	
				//get the position of where we're about to go against
				Vector3 vHitPos = pc.transform.position;
				
				//if we land on top of it, it takes the hit instead of us
				if (vHitPos.y > transform.position.y)
				{
					TakeDamage(3.0f);
				}
				else
					pc.TakeDamage (1.0f);
			}
			else
				pc.TakeDamage (1.0f);
			
			//auto bump us back on our butt if we hit
			Rigidbody2D rb2d = pc.GetComponent<Rigidbody2D>();
			if ( rb2d!=null )
			{
				rb2d.AddForce(new Vector2(0, 400.0f));
			}
			
			// A static obstacle always dies after the player touches it, whichever side the
			// contact came from.
			if (bStaticObstacle)
				Died();
			
		}
	}
}
