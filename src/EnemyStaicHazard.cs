using UnityEngine;

public class EnemyStaicHazard : EnemyController
{
	public override void UpdateMotion()
	{	
		// The base method moves it left toward the player.
		base.UpdateMotion();//not the most efficient, but works to move it left
	}
	
}
