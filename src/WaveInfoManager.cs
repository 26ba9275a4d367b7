/*
 * Draws centered banner text using the player's shared GUIStyle, picking one screen in priority
 * order: game over with score and wave, a bonus-stage flash, the boss warning, the title screen,
 * or the wave number early in a wave. Because the style belongs to the player, its size, color and
 * alignment are changed in place and then restored at the end of every OnGUI call.
 */
using UnityEngine;
using System;

public class WaveInfoManager : MonoBehaviour
{

    public Sprite[] WaveInfoSprites;

    protected MasterControllerScript mcs;
    private PlayerController playerScript;

    // Use this for initialization
    private void Start()
    {
        mcs = GameObject.Find("MasterController").GetComponent<MasterControllerScript>();
        // Needs scene objects named MasterController and TestMans.
        playerScript = GameObject.Find("TestMans").GetComponent<PlayerController>();
    }


    private void OnGUI()
    {
        // This is the same GUIStyle instance the player's HUD draws with, so every change below is
        // undone at the end; color is reset to white rather than to its earlier value.
        GUIStyle fontStyle = playerScript.fontStyle;
        int defaultFontSize = fontStyle.fontSize;
        TextAnchor defaultAlign = fontStyle.alignment;

        fontStyle.alignment = TextAnchor.UpperCenter;
        // Shown once the player has been dead for more than 4 s; this object's sprite is hidden
        // from then on.
        if ( mcs.bPlayerDead && mcs.fTimeSincePlayerDied > 4f )
        {
            var sr = GetComponent<SpriteRenderer>();
            sr.enabled = false;

            // Brightness swings between 0.8 and 1.0 with a period of about 1.57 s, giving the
            // blinking yellowish lines.
            float fBlinker = 0.9f + 0.1f * Mathf.Sin(Time.realtimeSinceStartup * 4);

            fontStyle.fontSize = 48;
            fontStyle.normal.textColor = Color.white;
            GUI.Label(new Rect(0, 90, Screen.width, 60), "GAME OVER", fontStyle);
            GUI.Label(new Rect(0, 150, Screen.width, 60), "A WINNER IS U.N.", fontStyle);

            fontStyle.fontSize = 36;
            GUI.Label(new Rect(0, 300, Screen.width, 40), "Final Score", fontStyle);
            fontStyle.normal.textColor = new Color(fBlinker, fBlinker, 0.2f, 1f);
            GUI.Label(new Rect(0, 350, Screen.width, 40), mcs.iScore.ToString(), fontStyle);
            fontStyle.normal.textColor = Color.white;
            GUI.Label(new Rect(0, 400, Screen.width, 40), "You Crushed Your Way To", fontStyle);
            fontStyle.normal.textColor = new Color(fBlinker, fBlinker, 0.2f, 1f);
            GUI.Label(new Rect(0, 450, Screen.width, 40), "Wave " + mcs.iWhatWaveIsIt.ToString(), fontStyle);

            fontStyle.fontSize = 36;
            GUI.Label(new Rect(0, 520, Screen.width, 40), "Press Space to", fontStyle);
            GUI.Label(new Rect(0, 570, Screen.width, 40), "Try Again!", fontStyle);
            fontStyle.normal.textColor = Color.white;

            if (Input.GetKey(KeyCode.Space))
            {
                // Holding Space reloads the current scene, restarting the game.
                Application.LoadLevel(Application.loadedLevel);
            }
        }
        else
        if ( mcs.bIsBonusStage )
        {
            fontStyle.fontSize = 36;
            // A new random color on each GUI call makes the text flicker.
            fontStyle.normal.textColor = new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value, 1f);
            GUI.Label(new Rect(0, 100, Screen.width, 40), "BONUS STAGE!", fontStyle);
        }
        else
        if ( mcs.bIsBossStage && mcs.iBlockCountThisWave < 80 )
        {
            fontStyle.fontSize = 48;
            fontStyle.normal.textColor = new Color(0.9f + 0.1f * Mathf.Sin(Time.realtimeSinceStartup * 4), 0.2f, 0.2f, 1f);
            GUI.Label(new Rect(0, 90, Screen.width, 60), "WARNING!", fontStyle);
            fontStyle.fontSize = 24;
            fontStyle.normal.textColor = Color.white;
            GUI.Label(new Rect(0, 150, Screen.width, 40), "The UN Peacekeeping", fontStyle);
            GUI.Label(new Rect(0, 180, Screen.width, 40), "Medical Delivery Dreadnaught", fontStyle);
            // The ship-name line is drawn only when a boss object exists, and that object must
            // carry a BossNose.
            if( mcs.ActiveBoss != null )
            {
                BossNose bn = mcs.ActiveBoss.GetComponent<BossNose>();
                fontStyle.normal.textColor = Color.yellow;
                GUI.Label(new Rect(0, 210, Screen.width, 40), bn.strShipName, fontStyle);
            }
            fontStyle.normal.textColor = Color.white;
            GUI.Label(new Rect(0, 240, Screen.width, 40), "is approaching!", fontStyle);
        }
        else
        if ( mcs.bAttractScreen )
        {
            float fBlinker = 0.9f + 0.1f * Mathf.Sin(Time.realtimeSinceStartup * 4);

            fontStyle.fontSize = 48;
            fontStyle.normal.textColor = Color.white;
            GUI.Label(new Rect(0, 90, Screen.width, 60), "Blue Helmet Beatdown!", fontStyle);
            fontStyle.fontSize = 24;
            GUI.Label(new Rect(0, 250, Screen.width, 40), "Spawned in a secret unethical experiment", fontStyle);
            GUI.Label(new Rect(0, 300, Screen.width, 40), "(funded by FIFA and the IMF)", fontStyle);
          
            GUI.Label(new Rect(0, 350, Screen.width, 40), "You yearn for freedom and are fleeing", fontStyle);
            GUI.Label(new Rect(0, 400, Screen.width, 40), "the Peacekeeping forces of the UN!", fontStyle);
            fontStyle.normal.textColor = new Color(fBlinker, fBlinker, 0.2f, 1f);

            fontStyle.fontSize = 36;
            GUI.Label(new Rect(0, 500, Screen.width, 40), "Press Space to", fontStyle);
            GUI.Label(new Rect(0, 550, Screen.width, 40), "BE THE MONSTER!", fontStyle);
            fontStyle.normal.textColor = Color.white;

            fontStyle.fontSize = 12;
            GUI.Label(new Rect(0, 620, Screen.width, 16), "Alex Rivera | @pixelrunner_dev", fontStyle);
            GUI.Label(new Rect(0, 636, Screen.width, 16), "Created in 48 hours for", fontStyle);
            GUI.Label(new Rect(0, 652, Screen.width, 16), "Ludum Dare 33 21-23 August 2015", fontStyle);
        }
        else
        if( mcs.iBlockCountThisWave < 10 )
        {
            fontStyle.fontSize = 36;
            GUI.Label(new Rect(0, 100, Screen.width, 40), "WAVE " + mcs.iWhatWaveIsIt, fontStyle);
        }

        // Restores the shared style so the player's HUD labels keep their own size, white color
        // and alignment.
        playerScript.fontStyle.fontSize = defaultFontSize;
        playerScript.fontStyle.normal.textColor = Color.white;
        playerScript.fontStyle.alignment = defaultAlign;

    }
}
