using UnityEngine;

public class EnemyJet : EnemyController
{
	public GameObject ALART;
	GameObject m_alart = null;
	//whether or not to get ALARTS onscreen!
	Vector3 vAlartPos;
	
	protected override void Start()
	{
		base.Start();
		// The warning marker is created at spawn, even if the jet never ends up showing it.
		m_alart = Instantiate(ALART);
		vAlartPos = Vector3.zero;
	}
	
	// Update is called once per frame
	public override void Update ()
	{
		base.Update();
		
		if (transform.position.x > 20 )
		{
			//once, per spawn, find the right ALART spot
			if (vAlartPos == Vector3.zero)
			{
				Vector3 vViewPos;
				float fScreenX = 2;
				
				vAlartPos = transform.position;
				vAlartPos.x = 13;
				
				//project the original X where viewport x>.9
				while (fScreenX>.9f )
				{
					vAlartPos.x -= .5f;
					vViewPos = Camera.main.WorldToViewportPoint(vAlartPos);
					fScreenX = vViewPos.x;
				}
			}
			
			if (m_alart!=null)
			{
				vAlartPos.y = transform.position.y;
				m_alart.transform.position = vAlartPos;
			}
		}
		else
		{
			// Once the jet is at or left of x = 20, the warning is removed.
			Destroy(m_alart);
			m_alart = null;
		}
			
	
		if (transform.position.x < -10 )
		{
			Destroy(this.gameObject);
		}
	}
}
