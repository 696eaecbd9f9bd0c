using UnityEngine;
using System.Collections;

/// <summary>
/// Lets the player pause by looking at a MovementPauseTrigger, which shows the minimap; it also
/// handles opponent visibility and the slowdown penalty.
/// </summary>
public class RaycastingForMovementPauseTrigger : MonoBehaviour {
    //delegate prototype MovementEvent
    public delegate void OnMovementEvent();
    //instantiation for Event via delegation
    public event OnMovementEvent OnPauseMovement;
    public event OnMovementEvent OnRestartMovement;

    private RaycastHit hit;
    private Maze maze;
    private bool isMovementPaused;
    private bool isTriggerHittable;
    private float originalSpeed;
    private GameObject[] opponents;
    private bool slowDown;
    private bool minimapAllowed;
    private bool pauseAllowed;
    private Camera[] minimapCameras = new Camera[2]; 
    private Coroutine hideTimer;
    private Coroutine speedTimer;

    //turns minimap cam on after 10 seconds
    IEnumerator activateMinimap() {
        // Before this delay runs out, pausing still works but the minimap cameras stay off.
        yield return new WaitForSeconds(10);
        minimapAllowed = true;
    }
    //turns timepause on after 5 seconds
    IEnumerator enablePause() {
        // Until this fires, looking at the trigger has no effect at all.
        yield return new WaitForSeconds(5);
        pauseAllowed = true;
    }
    //turns back slowDown after 10 seconds
    IEnumerator resetSpeed() {
        yield return new WaitForSeconds(10);
        // Restores the speed captured in Start, not whatever speed was in effect when the slowdown
        // began.
        this.GetComponent<PlayerControllerScript>().walkSpeed = originalSpeed;
        slowDown = false;
    }
    //hide opponents after 10 seconds
    IEnumerator hideOpponentsFromMinimap() {
        yield return new WaitForSeconds(10);
        foreach(GameObject opp in opponents) {
            // Layer 9 is the layer opponents go back to after the reveal; layer 0 is used while
            // they are shown.
            opp.layer = 9;
        }
    }


    //sets the ortographic size of the mini map camera, based on level size
    private void setOrtographicSize()
    {
        //getsCurrentLevel
        int levelNr = int.Parse(Application.loadedLevelName.Substring(Application.loadedLevelName.IndexOf("_") + 1));
        // Levels outside 1-10 keep size 0.
        int size = 0;
        //sets value according to current level
        if(levelNr == 1)
        {
            size = 15;
        }
        if (levelNr == 2)
        {
            size = 24;
        }
        if(levelNr == 3)
        {
            size = 27;
        }
        if(levelNr == 4)
        {
            size = 35;
        }
        if(levelNr == 5)
        {
            size = 50;
        }
        if(levelNr == 6)
        {
            size = 55;
        }
        if (levelNr == 7)
        {
            size = 65;
        }
        if(levelNr == 8)
        {
            size = 75;
        }
        if(levelNr == 9)
        {
            size = 80;
        }
        if(levelNr == 10)
        {
            size = 110;
        }

        //sizes of both cams are equalized
        minimapCameras[0].GetComponent<Camera>().orthographicSize = size;
        minimapCameras[1].GetComponent<Camera>().orthographicSize = size;
    }

	// Use this for initialization
	void Start () {
        SubscribeToEvents();
        maze = GameObject.FindGameObjectWithTag("MazeGenerator").GetComponent<Maze>();
        opponents = GameObject.FindGameObjectsWithTag("alien");
        foreach (GameObject opp in opponents) {
            Debug.Log(opp.layer);
        }
        originalSpeed = this.GetComponent<PlayerControllerScript>().walkSpeed;
        slowDown = false;
        isMovementPaused = false;
        isTriggerHittable = true;
        minimapAllowed = false;
        pauseAllowed = false;
        StartCoroutine(activateMinimap());
        StartCoroutine(enablePause());
        //gets cams in scene
        minimapCameras[0] = GameObject.FindGameObjectsWithTag("MinimapCamera")[0].GetComponent<Camera>();
        minimapCameras[1] = GameObject.FindGameObjectsWithTag("MinimapCamera")[1].GetComponent<Camera>();
        setOrtographicSize();
    }

    private void SubscribeToEvents() {
        OnPauseMovement += PauseMovement;
        OnRestartMovement += RestartMovement;
    }

    // Update is called once per frame
    void Update () {
        // isTriggerHittable makes the pause a toggle: each time the gaze enters the trigger it
        // flips once, and it is re-armed only after the gaze leaves.
        if(IsRaycastHittingMovementPauseTrigger() && pauseAllowed) {
            if(isTriggerHittable) {
                isTriggerHittable = false;
                if(isMovementPaused) {
                    OnRestartMovement();
                }
                else {
                    OnPauseMovement();
                }
            }
        }
        else {
            isTriggerHittable = true;
        }
        // "O" for testing and "Magnet" in Python
        //when user uses "O" all opponents get removed from mini map
        if (Input.GetKeyDown(KeyCode.O) || ( DInput.magnet_trigger == 1 ) )
        {
            foreach (GameObject opp in opponents)
            {
                opp.layer = 0;
            }
            // Each press restarts the hide timer, so the opponents show for 10 seconds from the
            // latest one.
            if (hideTimer != null) {
                StopCoroutine(hideTimer);
            }
            hideTimer = StartCoroutine(hideOpponentsFromMinimap());
            slowDown = true;
        }
    }

    private void PauseMovement() {
        isMovementPaused = true;
        if (minimapAllowed)
        {
            minimapCameras[0].enabled = true;
            minimapCameras[1].enabled = true;

        }
    }

    private void RestartMovement() {
        isMovementPaused = false;
        // Cameras are turned off even if the pause had not turned them on.
        minimapCameras[0].enabled = false;
        minimapCameras[1].enabled = false;

        if (slowDown) {
            // Example: a walkSpeed of 6 becomes 3 until resetSpeed runs.
            this.GetComponent<PlayerControllerScript>().walkSpeed = originalSpeed*0.5f;
            // A restart within the 10 seconds restarts them instead of adding another reset.
            if (speedTimer != null) {
                StopCoroutine(speedTimer);
            }
            speedTimer = StartCoroutine(resetSpeed());
        }
    }

    //executes raycast
    private bool IsRaycastHitting() {
        return Physics.Raycast(this.transform.position, this.transform.forward, out hit, 1000.0f);
    }

    //if raycast hit a movement pause trigger
    private bool IsRaycastHittingMovementPauseTrigger() {
        return IsRaycastHitting() && hit.transform.tag == "MovementPauseTrigger";
    }
}
