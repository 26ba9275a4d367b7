/*
 * A boss body that wanders and is shielded by its attached guns: every hit is passed to one random
 * gun, and the body itself never loses health here. Once no guns remain, Update throws out a burst
 * of particles, calls Died, awards score once and clears the master controller's ActiveBoss.
 * AttachGunToMe parents each gun to the body, gives it extra health on late waves and picks a new
 * ship name. UpdateMotion picks a fresh random destination every 1 to 5 seconds and moves toward
 * it at 2 units per second.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class BossNose : EnemyController
{
    /// <summary>
    /// Entries become null when a gun object is destroyed; Update prunes those and treats an empty
    /// list as the boss's death.
    /// </summary>
    public List<GameObject> attachedGuns;
    public GameObject       ParticleOnTurretsFromDamageTransfer;
    public String[]         ShipNameList;
    public String           strShipName;
    Vector3                 bossDest;

    float                   fTimeTillNewDest;

    public void AttachGunToMe(GameObject newGun)
    {
        if (attachedGuns == null)
            attachedGuns = new List<GameObject>();

        // Duplicate attaches are ignored, so a gun is not parented, buffed or counted twice.
        if (attachedGuns.Contains(newGun))
            return;

        attachedGuns.Add(newGun);

        newGun.transform.parent = transform;

        // The master controller is looked up by object name only on first need.
        if (mcs == null)
            mcs = GameObject.Find("MasterController").GetComponent<MasterControllerScript>();

        EnemyController ec = newGun.GetComponent<EnemyController>();
        if (mcs.iWhatWaveIsIt > 10)
        {
            // Integer division: on wave 17, 17 / 5 = 3, so the gun gains 3 * 3 = 9 health; waves
            // 10 and below add nothing.
            ec.SetMaxHealth(ec.Health + mcs.iWhatWaveIsIt / 5 * 3);
        }

        // Picked again on every attach, so the name from the last attached gun is the one that
        // stays.
        strShipName = ShipNameList[UnityEngine.Random.Range(0, ShipNameList.Count())];
    }

	// Update is called once per frame
    public override void UpdateMotion()
    {
        fTimeTillNewDest -= Time.deltaTime;
        if (fTimeTillNewDest < 0)
        {
            // New destinations fall in x from -1 to 8 and y from -1 to 1.5.
            fTimeTillNewDest = 1f + UnityEngine.Random.value * 4f;
            bossDest.x = -1f + UnityEngine.Random.value * 9f;
            bossDest.y = -1f + UnityEngine.Random.value * 2.5f;
        }

        Vector3 v = bossDest - transform.position;
        v.Normalize();
        Vector3 pos = transform.position;
        pos += v * 2f * Time.deltaTime;
        transform.position = pos;

    }

    public override void Update()
    {
        base.Update();

        // Drops guns that have been destroyed since the last frame.
        for (int i=0;i<attachedGuns.Count;i++)
        {
            if (attachedGuns[i] == null)
            {
                attachedGuns.RemoveAt(i);
            }
        }

        if (attachedGuns.Count == 0)
        {
            // Twenty particles are scattered over a 3-unit-wide, 4-unit-tall area to the right of
            // the body and destroyed after 2 s.
            for (int i=0;i<20;i++)
            {
                GameObject newParticle  = GameObject.Instantiate(ParticleOnTurretsFromDamageTransfer);
                Vector3 vPos            = transform.position;
                vPos.x += UnityEngine.Random.value * 3f;
                vPos.y += -2f + UnityEngine.Random.value * 4f;
                newParticle.transform.position = vPos;
                GameObject.Destroy(newParticle, 2);
            }
            Died();
            // Score is given only while ActiveBoss is set and it is cleared right after, so it is
            // awarded once; e.g. wave 12 gives 50000 + 12000 = 62000.
            if (mcs.ActiveBoss != null)
            {
                mcs.AddScore(50000 + mcs.iWhatWaveIsIt * 1000);
                mcs.playerScript.Speakerbox.PlayOneShot(mcs.playerScript.wavBossCrushed);
            }
            mcs.ActiveBoss = null;
        }
    }

    public override void TakeDamage(Projectile p)
    {
        // Projectile hits take the same path as direct damage, through a random gun.
        TakeDamage(p.DamageOnHit);
    }

    public override void TakeDamage(float fDamage)
    {
        // pick a random gun, har har
        if (attachedGuns == null || attachedGuns.Count == 0)
            return;

        // Range with int bounds excludes the top value, so the index is always within the list.
        int         iRandomGun  = UnityEngine.Random.Range(0, attachedGuns.Count);
        GameObject  targGun     = attachedGuns[iRandomGun];
        if (targGun != null)
        {
            EnemyController ec = targGun.GetComponent<EnemyController>();
            ec.TakeDamage(fDamage);

            GameObject newParticle = GameObject.Instantiate(ParticleOnTurretsFromDamageTransfer);
            newParticle.transform.position = ec.transform.position;
            GameObject.Destroy(newParticle, 2);

            // A gun whose own handling has marked it dead leaves the list at once, before Update
            // sees it destroyed.
            if (ec.bHandledDead == true)
            {
                attachedGuns.Remove(ec.gameObject);
            }
        }
    }
}
