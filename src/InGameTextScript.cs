using UnityEngine;

public class InGameTextScript : MonoBehaviour {

	/// <summary>
	/// The text rises at 1.5 units per second and lasts 3 seconds.
	/// </summary>
	private float fLifeTime = 3;
	TextMesh tm;
	// Use this for initialization
	void Start ()
	{
		tm = GetComponent<TextMesh>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		Vector3 pos = transform.position;
		pos.y += 1.5f * Time.deltaTime;
		transform.position = pos;
		
		fLifeTime -= Time.deltaTime;
		
		
		//start fading it out?
		if (fLifeTime < 1)
		{
			//fade it out
			Color c = tm.color;
			// Alpha falls from 1 to 0 over the last second.
			c.a = fLifeTime;
			tm.color = c;
		}
		
		if (fLifeTime < 0)
		{
			Destroy(this.gameObject);
		}
	}
}
