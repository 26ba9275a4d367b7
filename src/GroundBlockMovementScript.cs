using UnityEngine;

public class GroundBlockMovementScript : MonoBehaviour
{
	//called manually from master controller upon spawning, 
	//since instantiate can't help us put it where we want it just yet.
	public Vector2 PlacementOffset;
	
	//x will full describe how wide this thing is, for reaching the end
	public float WidthInUnits;
	
	
	public float fMoveSpeed;
	
	MasterControllerScript mcs; //cached master controller script
	
	public bool bMadeFirstMove = false;
	
	public Sprite BombedOutSprite;
	
	// Use this for initialization
	void Start ()
	{
		mcs = GameObject.Find("MasterController").GetComponent<MasterControllerScript>();
	}
	// Update is called once per frame
	void Update ()
	{
		Vector3 pos = this.transform.position;
		// Scrolls GetGroundMoveSpeed units per second, whatever the frame rate.
		pos.x -= mcs.GetGroundMoveSpeed()  * (Time.deltaTime);
		
		if (!bMadeFirstMove)
		{
			//small hack, extra increment to make them collide/stack flush with the ground
			pos.x -= mcs.GetGroundMoveSpeed()  * (Time.deltaTime);
			bMadeFirstMove=true;
		}
		
		// Despawn point depends on width, e.g. width 4 gives x < -13.
		if (pos.x < -12 - (WidthInUnits-2) *.5f)
		{
			Destroy(this.gameObject);
		}
		this.transform.position = pos;
	}
	
	void OnTriggerEnter2D(Collider2D coll) {
		
		Projectile proj = coll.gameObject.GetComponent<Projectile>();
		if ( proj!=null)
		{
			if (proj.ShouldCraterTerrain)
				BombedOut();
			
			// Every projectile that touches a block is consumed, whether or not it craters the
			// block.
			Destroy(proj.gameObject);
			
			return;
		}
		
	}
	
	void OnCollisionEnter2D(Collision2D coll) {
		
		Projectile proj = coll.gameObject.GetComponent<Projectile>();
		if ( proj!=null)
		{
			if (proj.ShouldCraterTerrain)
				BombedOut();
			
			Destroy(proj.gameObject);
			
			return;
		}
		
	}
	
	public void BombedOut()
	{
		SpriteRenderer sr = GetComponent<SpriteRenderer>();
		// Having the bombed sprite already marks the block as cratered, so repeat hits do nothing.
		if (sr.sprite == BombedOutSprite)
		{
			return;
		}
		sr.sprite = BombedOutSprite;
		
		//play an ANIM?
		GameObject mineExplosion = Instantiate(Resources.Load("MineExplosion")) as GameObject;
		mineExplosion.transform.position = transform.position;
		// Parented so the explosion and the hurt trigger scroll along with the block.
		mineExplosion.transform.parent = transform;
		
		//hurt us, damnit!
		GameObject hurt = Instantiate(Resources.Load("BombedOutHurtTrigger")) as GameObject;
		Vector3 pos = transform.position;
		pos.y += .25f;
		hurt.transform.position = pos;
		hurt.transform.parent = transform;
		
		//ALARTS REMOVES
		AlartScript alart = GetComponentInChildren<AlartScript>();
		if (alart!=null)
		{
			GameObject go = alart.gameObject;
			Rigidbody2D myBody = go.GetComponent<Rigidbody2D>();
			// A child AlartScript needs its own Rigidbody2D. The block then stops colliding and is
			// removed 4 seconds later.
			myBody.isKinematic = false;
			myBody.fixedAngle = false;
			
			myBody.AddTorque ( Random.value*900f );
			myBody.AddForce(Vector2.up * ( 300 + Random.value*400));
			
			
			gameObject.layer = LayerMask.NameToLayer("NoCollide");
			
			Destroy(this.gameObject, 4.0f);
		}
		
		CrushableBuilding cb = GetComponentInChildren<CrushableBuilding>();
		if (cb!=null)
		{
			cb.Died(false);
		}
		
	}
}
