/*
 * Moves a shot along vDirection at fSpeed unless UsePhysicsToLaunch is set, and cycles its sprites
 * every 0.1 s. It destroys itself after Lifetime seconds or past x = 12. On hitting an
 * EnemyController, or a PlayerController through a collision, it applies damage, spawns an impact
 * particle and removes itself.
 */
using UnityEngine;
using System.Linq;

public class Projectile : MonoBehaviour
{
    public float Lifetime = 5f;
    private float fLifeRemaining;
    public float DamageOnHit;
    private SpriteRenderer m_mySpriteRenderer;
    public Sprite[] idleSprites;
    private Sprite[] currentSpriteCollection;
    private int iSpriteIndex;
    private float fAnimTimer;

    public Vector2 vDirection;
    public float fSpeed;
    public bool UsePhysicsToLaunch;
    public float PhysicsLaunchDrift;
    public bool ShouldCraterTerrain;

    public GameObject ParticleOnImpact;

    // Use this for initialization
    private void Start()
    {
        m_mySpriteRenderer = GetComponent<SpriteRenderer>();
        currentSpriteCollection = idleSprites;
        iSpriteIndex = 0;

        fLifeRemaining = Lifetime;
    }

    // Update is called once per frame
    public virtual void Update()
    {
        UpdateSprites();
        UpdateMotion();

        fLifeRemaining -= Time.deltaTime;
        if (fLifeRemaining <= 0f)
        {
            Destroy(this.gameObject);
        }

        if (transform.position.x > 12)
        {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// With UsePhysicsToLaunch set, nothing moves the shot here, leaving motion to physics or to an
    /// override.
    /// </summary>
    public virtual void UpdateMotion()
    {
        if (!UsePhysicsToLaunch)
        {
            Vector2 vMoveDelta = transform.position;
            vMoveDelta += vDirection * fSpeed * Time.deltaTime;
            transform.position = vMoveDelta;
        }
    }

    private void UpdateSprites()
    {
        if (fAnimTimer > 0)
        {
            fAnimTimer -= Time.deltaTime;
        }
        if( fAnimTimer > 0 )
            return;
        // Returning on an empty set keeps the index below from going out of range.
        if (currentSpriteCollection == null || currentSpriteCollection.Count() == 0)
            return;
        if (iSpriteIndex >= currentSpriteCollection.Count())
        {
            iSpriteIndex = 0;
        }
        m_mySpriteRenderer.sprite = currentSpriteCollection[iSpriteIndex];
        iSpriteIndex++;
        fAnimTimer = 0.1f;
    }

    

    /// <summary>
    /// The impact effect is a separate object that lasts 2 s, so it outlives the projectile
    /// destroyed right after.
    /// </summary>
    private void ProjectileImpact()
    {
        if (ParticleOnImpact != null)
        {
            GameObject impact = Instantiate(ParticleOnImpact);            
            impact.transform.position = transform.position;
            Destroy(impact, 2);
        }
    }

    private void OnCollisionEnter2D(Collision2D coll)
    {
        EnemyController ec = coll.gameObject.GetComponent<EnemyController>();
        if (ec != null)
        {
            // The enemy receives the whole Projectile to read what it needs, while the player
            // receives only DamageOnHit.
            ec.TakeDamage(this);
            ProjectileImpact();
            Destroy(this.gameObject);
            return;
        }

        PlayerController pc = coll.gameObject.GetComponent<PlayerController>();
        if (pc != null)
        {
            pc.TakeDamage(DamageOnHit);
            ProjectileImpact();
            Destroy(this.gameObject);
            return;
        }
    }

    /// <summary>
    /// Trigger contacts hurt enemies only.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        EnemyController ec = other.gameObject.GetComponent<EnemyController>();
        if (ec != null)
        {
            ec.TakeDamage(this);
            ProjectileImpact();
            Destroy(this.gameObject);
            return;
        }
    }
}
