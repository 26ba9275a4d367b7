/*
 * A building that, once Died is called, swaps to its crushed sprite, turns off its box collider,
 * spawns dust particles, adds score and plays a crush sound. Repeat calls are ignored, so score is
 * given at most once. Each building destroys itself 12 seconds after Start regardless. The trigger
 * handler only writes log messages.
 */
using UnityEngine;

public class CrushableBuilding : MonoBehaviour
{
    public  int                 Health;
    int                         iRemainingHealth;
    public  Sprite              CrushedSprite;
    public  bool                bHandledDead;
    public  GameObject          CrushedParticle;


    void Start ()
    {
        iRemainingHealth        = Health;
        GameObject.Destroy(gameObject, 12f);        // just to make sure!
	}

    public void Died(bool bWasCrushed)
    {
        // Guard keeps a second call from adding score or spawning particles again.
        if (bHandledDead == true)
            return;  
        bHandledDead = true;

        SpriteRenderer          sr = GetComponent<SpriteRenderer>();
        sr.sprite   = CrushedSprite;
        
        BoxCollider2D           bc = GetComponent<BoxCollider2D>();
        // With the collider off, the crushed building no longer blocks or triggers anything.
        bc.enabled  = false;

        Vector3 vPos = transform.position;
        // When crushed, four particles are laid out from 1 unit left of the building in 0.5-unit
        // steps (x offsets -1, -0.5, 0, 0.5) with y jitter of up to 0.2 each way.
        if (bWasCrushed)
        {
            vPos.x -= 1f;
            for (int i = 0; i < 4; i++)
            {
                GameObject newParticle = GameObject.Instantiate(CrushedParticle);
                newParticle.transform.position = vPos;
                vPos.x += 0.5f;
                vPos.y += -0.2f + 0.4f * Random.value;
                // Parented so the particles move with the building; each is destroyed after 2 s.
                newParticle.transform.parent = transform;
                GameObject.Destroy(newParticle, 2);
            }
        }
        else
        {
            GameObject newParticle = GameObject.Instantiate(CrushedParticle);
            newParticle.transform.position = vPos;
            vPos.x += 0.5f;
            vPos.y += -0.2f + 0.4f * Random.value;
            newParticle.transform.parent = transform;
            GameObject.Destroy(newParticle, 2);
        }

        MasterControllerScript mcs = GameObject.Find("MasterController").GetComponent<MasterControllerScript>();
        // On wave 5 this adds 1000 + 500 = 1500.
        mcs.AddScore(1000 + mcs.iWhatWaveIsIt * 100);
        if (mcs.playerScript != null)
        {
            mcs.playerScript.Speakerbox.PlayOneShot(mcs.playerScript.wavCrushBuilding);
        }
    }

    /// <summary>
    /// Only logs the contact; it has no effect on health or state.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {
        Debug.LogWarning("omg touched by layer " + other.gameObject.layer + "and player is " + LayerMask.NameToLayer("PlayerProjectile"));
        if (other.gameObject.layer == LayerMask.NameToLayer("Player") ||
            other.gameObject.layer == LayerMask.NameToLayer("PlayerProjectile"))
        {
            Debug.LogWarning("Shot or player'd!!");
        }
    }
}
