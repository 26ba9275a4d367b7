using UnityEngine;

public class HurtTrigger : MonoBehaviour
{
	public float JumpForceOnTouch;
	public float DelayBetweenFiring = .5f;
	public float DamageOnTouch = 1;
	float m_fFireDelay;
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (m_fFireDelay > 0)
			m_fFireDelay -= Time.deltaTime;
	}
	
	void OnTriggerEnter2D(Collider2D other) 
	{
		// The player is found by object name and skips the enemy push below.
		if (other.gameObject.name=="TestMans")
		{
			HandleTouchPlayer(other);
			return;
		}
		
		//see if we can push another enemy
		EnemyController ec = other.GetComponent<EnemyController>();
		// Other enemies get half the player's upward push and take no damage.
		if (ec!=null && JumpForceOnTouch!=0)
		{
			Rigidbody2D rb2d = other.GetComponent<Rigidbody2D>();
			if ( rb2d!=null )
			{
				rb2d.AddForce(new Vector2(0, JumpForceOnTouch/2));
			}
		}
	}
	
	void HandleTouchPlayer(Collider2D other)
	{
		// A touch within DelayBetweenFiring of the last one does nothing.
		if (m_fFireDelay <= 0)
			m_fFireDelay = DelayBetweenFiring;
		else
			return;

		PlayerController pc = other.GetComponent<PlayerController>();
		
		// The player's invulnerability also blocks the bounce and the block cratering.
		if (pc.CantBeDamaged())
			return;
		
		pc.TakeDamage ( DamageOnTouch);
		
		
		if (JumpForceOnTouch!=0)
		{
			Rigidbody2D rb2d = other.GetComponent<Rigidbody2D>();
			if ( rb2d!=null )
			{
				rb2d.AddForce(new Vector2(0, JumpForceOnTouch));
			}
		}
		
		// A player hit on a block's hurt trigger craters that block, and BombedOut ignores repeat
		// calls.
		GroundBlockMovementScript gbms = GetComponentInParent<GroundBlockMovementScript>();
		if (gbms!=null)
		{
			gbms.BombedOut();
		}
	}
}
