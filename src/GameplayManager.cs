/*
 * Runs a two-player match as a state machine polled from Update: title screen, title fade-out,
 * rounds with a countdown and scoring, then a winner screen. Start caches the kill boxes, the
 * camera's CameraScript, both players' RagdollTest components and their FrictionPoint children,
 * all reached through the CameraScript player references, so those must be assigned first. A kill
 * box reporting one player gives the other player a point, and NextRound either resets both
 * players with a three-second countdown or calls GameEnd. DisableControl freezes players and kill
 * boxes, and EnableControl frees them when the countdown passes zero.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameplayManager : MonoBehaviour {
    /// <summary>
    /// Values are 0 title, 1 title fading, 2 rounds in play, 3 game over; the state only moves
    /// forward, and leaving state 3 reloads the scene.
    /// </summary>
    private int gameState = 0;
    public bool AI = false;
    public GameObject titleUI;
    private Image titleUIImage;
    public Text subTitleUIText;
    private Color titleUIColor;
    public GameObject TimerUI;
    private Text TimerUIText;
    public GameObject CenterUI;
    private Text CenterUIText;
    public Text SubCenterUIText;
    private Color CenterUITextColor;
    public ParticleSystem titleParticle;
    private float titleParticleEmmision;
    /// <summary>
    /// A score of N shows the first N icons of that player's snowflake array.
    /// </summary>
    private int player1Score = 0, player2Score = 0;
    public bool grabStartPosAtStart;
    public Vector3 startPosP1, startPosP2;
    /// <summary>
    /// Counts down in seconds only while gameState is 2; NextRound sets it to 3.
    /// </summary>
    private float startTimer = 0;
    public GameObject[] P1SnowflakesUI;
    public GameObject[] P2SnowflakesUI;
    public GameObject[] killBoxObj;
    private KillBoxScript[] killBoxObjScript;
    public GameObject cameraObj;
    private CameraScript cameraObjScript;
    private RagdollTest player1Script, player2Script;
    private FrictionPoint[] player1FPs, player2FPs;

	// Use this for initialization
	void Start ()
    {
        killBoxObjScript = new KillBoxScript[killBoxObj.Length];
        for(int i = 0; i < killBoxObj.Length; i++)
        {
            killBoxObjScript[i] = killBoxObj[i].GetComponent<KillBoxScript>();
        }
        cameraObjScript = cameraObj.GetComponent<CameraScript>();

        // Found by searching upward, so the camera's player objects may be children of the ragdoll
        // that holds RagdollTest.
        player1Script = cameraObjScript.player1.gameObject.GetComponentInParent<RagdollTest>();
        player2Script = cameraObjScript.player2.gameObject.GetComponentInParent<RagdollTest>();

        player1FPs = player1Script.gameObject.GetComponentsInChildren<FrictionPoint>();
        player2FPs = player2Script.gameObject.GetComponentsInChildren<FrictionPoint>();

        TimerUIText = TimerUI.GetComponent<Text>();
        CenterUIText = CenterUI.GetComponent<Text>();
        titleUIImage = titleUI.GetComponent<Image>();
        titleUIColor = Color.white;
        
        CenterUITextColor = Color.black;
        // Alpha zero keeps the center and subtitle text invisible until state 3 fades it in.
        CenterUITextColor.a = 0.0f;
        // Must come after the player and kill-box lookups above, because it uses them.
        DisableControl();
        
        titleParticleEmmision = titleParticle.emission.rateOverTime.constant;

        if(grabStartPosAtStart)
        {
            startPosP1 = cameraObjScript.player1.transform.position;
            startPosP2 = cameraObjScript.player2.transform.position;
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
        //While on the title screen, disable players
        if(gameState == 0) //State 0: Title Screen
        {
            DisableControl();
        }

        if(gameState == 0) //State 0: Title Screen
        {
            if(Input.GetKey(KeyCode.Space) || Input.GetKeyDown("joystick button 0"))
            {
                NextRound();
                // NextRound places the players and sets the timer now, but the countdown only runs
                // once the fade reaches state 2.
                gameState = 1;
            }
        }

        if(gameState == 1) //State 1: Animating Out
        {
            // Drops 0.02 per frame, so the fade takes about 50 frames whatever the frame rate.
            titleUIColor.a -= 0.02f;
            titleUIImage.color = titleUIColor;
            subTitleUIText.color = CenterUITextColor;
            titleUIImage.transform.localPosition += Vector3.up;

            if(titleUIColor.a <= 0)
            {
                gameState = 2;
            }
        }

        if(gameState == 2) //State 2: Getting Points or Tie!
        {
            //If player has left title screen, play the following
            titleParticle.Stop();


            for(int i = 0; i < killBoxObjScript.Length; i++)
            { 
                // Clearing playerTouching after scoring makes one contact count once; each score
                // also stops growing at its snowflake array length.
                if(killBoxObjScript[i].playerTouching != null)
                {
                    // Player 1 touching a kill box gives the point to player 2, and the reverse
                    // below.
                    if(killBoxObjScript[i].playerTouching == cameraObjScript.player1 && player2Score < P2SnowflakesUI.Length )
                    {
                        player2Score++;
                        killBoxObjScript[i].playerTouching = null;
                        NextRound();
                    }
                    if(killBoxObjScript[i].playerTouching == cameraObjScript.player2 && player1Score < P1SnowflakesUI.Length )
                    {
                        player1Score++;
                        killBoxObjScript[i].playerTouching = null;
                        NextRound();
                    }
                }
            }

            // With startTimer at 3, CeilToInt shows 3, 2, then 1, and the text is cleared from 0
            // down to -1; below -1 the timer no longer changes.
            if(startTimer > -1) //create a timer that stops at 0, then become -1
            {
                startTimer -= 1.0f * Time.deltaTime;
                if(Mathf.CeilToInt(startTimer) > 0)
                    TimerUIText.text = Mathf.CeilToInt(startTimer).ToString();
                else
                    TimerUIText.text = null;
            }

            // Control is enabled once, on the frame the countdown passes 0.
            if(startTimer < 0 && startTimer >= -Time.deltaTime)
            {
                EnableControl();                
            }
        }

        if(gameState == 3) //State 3: Some bitch won
        {
            CenterUITextColor.a += 0.02f;
            CenterUIText.color = CenterUITextColor;
            SubCenterUIText.color = CenterUITextColor;

            if(Input.GetKey(KeyCode.Space) || Input.GetKeyDown("joystick button 0"))
            {
                // Reloading the active scene starts again from the title state with zero scores.
                SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            }
        }
	}

    void NextRound()
    {
        // Example: at 2 to 2, a point makes it 3 to 2, so this test fails and GameEnd runs instead
        // of a reset.
        if(player1Score < 3 && player2Score < 3)
        {
            startTimer = 3;
            player1Script.body.position = startPosP1;
            player2Script.body.position = startPosP2;
            player1Script.body.eulerAngles = new Vector3(-90, 180, 0);
            player2Script.body.eulerAngles = new Vector3(-90, 180, 0);
        }
        else
        {
            GameEnd();
        }
        
        // Runs on both branches, so players stay frozen during the countdown and after the game
        // ends.
        DisableControl();
        
        // Icons are switched on cumulatively; a score of 2 activates indexes 0 and 1.
        for(int i = 0; i < player1Score; i++)
        {
            P1SnowflakesUI[i].gameObject.SetActive(true);
        }
        for(int i = 0; i < player2Score; i++)
        {
            P2SnowflakesUI[i].gameObject.SetActive(true);
        }
    }

    void GameEnd()
    {
        gameState = 3;
        if(player1Score > player2Score)
        {
            CenterUIText.text = "Player 1 Wins!";
        }
        if(player1Score < player2Score)
        {
            CenterUIText.text = "Player 2 Wins!";
        }
        CenterUI.SetActive(true);
    }

    void EnableControl()
    {
        // Resetting the ragdolls and friction points before enabling them drops the motion left
        // over from the teleport in NextRound.
        player1Script.Reset();
        player2Script.Reset();
        for(int i = 0; i < player1FPs.Length; i++)
        {
            player1FPs[i].Reset();
        }
        for(int i = 0; i < player2FPs.Length; i++)
        {
            player2FPs[i].Reset();
        }

        if(AI)
        {
            // The AI component is looked up only when AI is set, so a scene without Player2AI
            // works with AI off.
            cameraObjScript.player2.gameObject.GetComponentInParent<Player2AI>().enabled = true;
        }

        this.player1Script.enabled = true;
        this.player2Script.enabled = true;

        // Kill-box colliders are live only during play, so KillBoxScript cannot record contacts
        // while players are frozen.
        for(int i = 0; i < killBoxObjScript.Length; i++)
        {
            killBoxObj[i].GetComponent<Collider>().enabled = true;
        }
    }

    void DisableControl()
    {
        player1Script.Reset();
        player2Script.Reset();

        for(int i = 0; i < player1FPs.Length; i++)
        {
            player1FPs[i].Reset();
        }
        for(int i = 0; i < player2FPs.Length; i++)
        {
            player2FPs[i].Reset();
        }

        cameraObjScript.player1.gameObject.GetComponentInParent<RagdollTest>().enabled = false;
        cameraObjScript.player2.gameObject.GetComponentInParent<RagdollTest>().enabled = false;

        if(AI)
        {
            cameraObjScript.player2.gameObject.GetComponentInParent<Player2AI>().enabled = false;
        }

        for(int i = 0; i < killBoxObjScript.Length; i++)
        {
            killBoxObj[i].GetComponent<Collider>().enabled = false;
        }
    }

}
