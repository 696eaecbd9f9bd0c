/*
 * Turns a steady look along this object's forward ray into UI clicks. Every frame a 2000-unit
 * raycast picks the first collider ahead. That collider gets pointer-enter events while a
 * countdown of highlightTime seconds runs. When the countdown ends, the collider gets a pointer
 * click. Start wires the tagged Start and End buttons so these clicks load the first level or
 * quit. hit, lastHit and hitButton carry the gaze target from one frame to the next, so exit
 * events reach the object that was entered.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RaycastingForSinglePlayerMenu : MonoBehaviour {

    /// <summary>
    /// Start overwrites any Inspector value with 2 seconds, and ResetTimeToLookAt copies it into
    /// the countdown.
    /// </summary>
    public float highlightTime;

    /// <summary>
    /// Filled by IsRaycastHitting each frame; the click and highlight calls read it in the same
    /// frame.
    /// </summary>
    private RaycastHit hit;
    private float timeLeftToLookAt;
    private PointerEventData pointer;
    /// <summary>
    /// True after any frame whose ray hit a collider, whatever its tag, so the next frame knows to
    /// send an exit.
    /// </summary>
    private bool hitButton;
    /// <summary>
    /// Previous frame's target, kept so pointer-exit goes to the object that was entered even after
    /// the ray has moved on.
    /// </summary>
    private RaycastHit lastHit;

    // Use this for initialization
    void Start () {
        highlightTime = 2.0f;
        // One event object is reused for every enter, exit and click; it binds to the EventSystem
        // current at Start.
        pointer = new PointerEventData (EventSystem.current);
        ResetTimeToLookAt();   
        AddListenerToButtons();
    }
	
	// Update is called once per frame
	void Update () {
        // The countdown restarts when the gaze leaves, moves to another collider or has clicked.
        if(IsRaycastHitting()) {
            // Compares transforms, so two colliders on one object count as the same target.
            if(hitButton && lastHit.transform != hit.transform) {
                DehighlightButton();
                ResetTimeToLookAt();
            }
            lastHit = hit;
            hitButton = true;
            // At 60 fps with highlightTime 2, about 0.0167 is subtracted per frame, so the click
            // fires on roughly the 120th frame on one target.
            timeLeftToLookAt -= Time.deltaTime;
            // Pointer-enter is sent on every frame of the hit, not only on the first.
            HighlightButton();
            if(IsHighlightingTimeOver()) {
                ClickOnButton();
                ResetTimeToLookAt();
            }
        }
        else {
            if(hitButton) {
                DehighlightButton();
                hitButton = false;
            }
            // Without a hit the countdown resets every frame, so time spent looking earlier never
            // carries over.
            ResetTimeToLookAt();
        }
    }

    public void StartGame() {
        // Loads by scene name, so a scene called level_1 must be in the build.
        Application.LoadLevel("level_1");
    }

    public void EndGame() {
        Application.Quit();
    }

    /// <summary>
    /// Registered once from Start; a missing tag or Button component logs an error and skips only
    /// that button.
    /// </summary>
    private void AddListenerToButtons() {
        GameObject startBtn = GameObject.FindGameObjectWithTag("StartButton");
        if(startBtn == null) {
            Debug.LogError("GameObject mit Tag 'StartButton' in der Szene nicht gefunden");
        }
        else {
            Button startButton = startBtn.GetComponent<Button>();
            if(startButton == null) {
                Debug.LogError("Komponente 'Button' bei GameObject mit Tag 'StartButton' nicht gefunden");
            }
            else {
                startButton.onClick.AddListener(StartGame);
            }
        }

        GameObject endBtn = GameObject.FindGameObjectWithTag("EndButton");
        if(endBtn == null) {
            Debug.LogError("GameObject mit Tag 'EndButton' in der Szene nicht gefunden");
        }
        else {
            Button endButton = endBtn.GetComponent<Button>();
            if(endButton == null) {
                Debug.LogError("Komponente 'Button' bei GameObject mit Tag 'EndButton' nicht gefunden");
            }
            else {
                endButton.onClick.AddListener(EndGame);
            }
        }
    }

    //executes raycast
    private bool IsRaycastHitting() {
        // Returns the first collider up to 2000 units along this transform's forward axis.
        return Physics.Raycast(this.transform.position, this.transform.forward, out hit, 2000.0f);
    }

    //does the player already look at the button long enough?
    private bool IsHighlightingTimeOver() {
        return timeLeftToLookAt <= 0.0f;
    }

    //makes button interaction possible
    private void ClickOnButton() {
        // ExecuteEvents.Execute calls handlers on this GameObject only, so the collider must sit
        // on the same object as the Button.
        ExecuteEvents.Execute(hit.transform.gameObject, pointer, ExecuteEvents.pointerClickHandler);
    }

    //highlights button that was hit by raycast
    private void HighlightButton() {
        ExecuteEvents.Execute(hit.transform.gameObject, pointer, ExecuteEvents.pointerEnterHandler);
    }

    //dehighlights button again
    private void DehighlightButton() {
        ExecuteEvents.Execute(lastHit.transform.gameObject, pointer, ExecuteEvents.pointerExitHandler);
    }

    //resets time to look at button before clicking on it
    private void ResetTimeToLookAt() {
        timeLeftToLookAt = highlightTime;
    }
}
