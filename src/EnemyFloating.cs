using UnityEngine;

public class EnemyFloating : EnemyController
{
	/// <summary>
	/// Scaled by deltaTime each frame, so the force per frame depends on frame rate.
	/// </summary>
	public float FloatingImpetusPerSecond;
	protected bool bShouldBoost = false;
	
	protected override bool UpdateGrounded()
	{
		// Reset every frame, so the boost only applies while a foot box overlaps ground.
		bShouldBoost = false;
		//iterate through all collision detection objects on this
		foreach (GameObject go in collisionFeet)
		{
			// Every collisionFeet object must carry a BoxCollider2D.
			BoxCollider2D myCollider = go.GetComponent<BoxCollider2D>();
			
			//let's try getting the collider bounds - it's got a size, so it should be concrete?
			Collider2D[] colliders = Physics2D.OverlapAreaAll(myCollider.bounds.min, myCollider.bounds.max, m_whatIsGround);
			foreach (Collider2D c in colliders)
			{
				if (c.gameObject!=this.gameObject)
				{
					bShouldBoost = true;
				}
			}
		}
		
		return bShouldBoost;
	}
	
	public override void UpdateMotion()
	{	
		base.UpdateMotion();
		
		if (bShouldBoost)
			m_myBody.AddForce( new Vector2(0, FloatingImpetusPerSecond * Time.deltaTime));
	}
}
