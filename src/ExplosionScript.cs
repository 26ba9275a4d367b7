/*
 * Flickers an explosion: every tenth of a second it shows a random sprite with a random spin and a
 * small jitter, until its lifetime runs out and the sprite is hidden.
 */
using UnityEngine;

public class ExplosionScript : MonoBehaviour
{
	//randomly cycle between able sprites

	public float fLifeTime;
	public float fFrameTime;
	
	public Sprite[] FoomSprites;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		SpriteRenderer sr  = GetComponent<SpriteRenderer>();
		
		fLifeTime -= Time.deltaTime;
		
		if (fLifeTime < 0)
		{
			sr.enabled = false;
			return;
		}
		
		if (fFrameTime >= 0)
			fFrameTime -= Time.deltaTime;
		
		if (fFrameTime <= 0)
		{
			fFrameTime = .1f;
			sr.sprite =  FoomSprites[Random.Range(0, FoomSprites.Length)];
			
			Vector3 angles = transform.rotation.eulerAngles;
			angles.z = Random.value*360;
			transform.rotation =  Quaternion.Euler(angles);
			
			Vector3 p = transform.position;
			// Shifts each axis by up to 0.1 either way; a Random.value of 0.75 gives +0.05.
			p.x += (-.1f + .2f*Random.value);
			p.y += (-.1f + .2f*Random.value);
			transform.position = p;
		}
	}
}
