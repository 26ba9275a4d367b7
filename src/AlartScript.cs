using UnityEngine;

/// <summary>
/// Cycles through alartSprites every 0.1 seconds, wrapping to the first sprite after the last.
/// </summary>
public class AlartScript : MonoBehaviour
{
    SpriteRenderer m_sr;
    public Sprite[]            alartSprites;

    // hack for shape change
    int iAlartIdx;
    float fTimer;

    // Use this for initialization
    void Start()
    {
        m_sr = GetComponent<SpriteRenderer>();

        fTimer = 0.1f;
    }

    // Update is called once per frame
    void Update()
    {
        // Counts down a 0.1 second frame timer; adding 0.1 rather than resetting keeps the average
        // rate steady when a frame overshoots.
        fTimer -= Time.deltaTime;
        if (fTimer < 0f)
        {
            fTimer += 0.1f;

            iAlartIdx++;
            if (iAlartIdx >= alartSprites.Length)
                iAlartIdx = 0;

            m_sr.sprite = alartSprites[iAlartIdx];
        }
    }
}
