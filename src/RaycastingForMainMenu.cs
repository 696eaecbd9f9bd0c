using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Gaze-driven menu: whatever the forward ray from this object hits is highlighted, and after
/// highlightTime seconds of uninterrupted looking it is clicked.
/// </summary>
public class RaycastingForMainMenu : MonoBehaviour {
    public float highlightTime;

    private RaycastHit hit;
    private float timeLeftToLookAt;
    private PointerEventData pointer;
    private bool hitButton;
    private RaycastHit lastHit;

    // Use this for initialization
    void Start () {
        // Overrides any value set in the Inspector, so the dwell time is always 2 seconds.
        highlightTime = 2.0f;
        //necessary for executing events on uGUI elements
        pointer = new PointerEventData (EventSystem.current);
        ResetTimeToLookAt();   
        AddListenerToButtons();
    }
	
	// Update is called once per frame
	void Update () {
        if(IsRaycastHitting()) {
            // Moving the gaze straight from one collider to another leaves the first one and
            // restarts the countdown for the second.
            if(hitButton && lastHit.transform != hit.transform) {
                DehighlightButton();
                ResetTimeToLookAt();
            }
            lastHit = hit;
            hitButton = true;
            timeLeftToLookAt -= Time.deltaTime;
            HighlightButton();
            // The timer restarts after a click, so a target held in view is clicked once per
            // highlightTime.
            if(IsHighlightingTimeOver()) {
                ClickOnButton();
                ResetTimeToLookAt();
            }
        }
        else {
            // hitButton makes sure exit is sent only once after looking away, not every empty
            // frame.
            if(hitButton) {
                DehighlightButton();
                hitButton = false;
            }
            ResetTimeToLookAt();
        }
    }

    public void StartGame() {
        Application.LoadLevel("level_1");
    }

    public void EndGame() {
        Application.Quit();
        Debug.Log("EXIT");
    }

    /// <summary>
    /// Missing tagged objects or Button components are only logged, and the menu still runs without
    /// that listener.
    /// </summary>
    private void AddListenerToButtons() {
        GameObject singlePlayerBtn = GameObject.FindGameObjectWithTag("SinglePlayerButton");
        if(singlePlayerBtn == null) {
            Debug.LogError("GameObject mit Tag 'SinglePlayerButton' in der Szene nicht gefunden");
        }
        else {
            Button singlePlayerButton = singlePlayerBtn.GetComponent<Button>();
            if(singlePlayerButton == null) {
                Debug.LogError("Komponente 'Button' bei GameObject mit Tag 'SinglePlayerButton' nicht gefunden");
            }
            else {
                singlePlayerButton.onClick.AddListener(StartGame);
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
        // The ray reaches 2000 units and hits any collider, not just buttons.
        return Physics.Raycast(this.transform.position, this.transform.forward, out hit, 2000.0f);
    }

    //does the player already look at the button long enough?
    private bool IsHighlightingTimeOver() {
        return timeLeftToLookAt <= 0.0f;
    }

    //makes button interaction possible
    private void ClickOnButton() {
        ExecuteEvents.Execute(hit.transform.gameObject, pointer, ExecuteEvents.pointerClickHandler);
    }

    //highlights button that was hit by raycast
    private void HighlightButton() {
        ExecuteEvents.Execute(hit.transform.gameObject, pointer, ExecuteEvents.pointerEnterHandler);
    }

    //dehighlights button again
    private void DehighlightButton() {
        // Uses lastHit because hit is no longer valid in the frame where the ray missed.
        ExecuteEvents.Execute(lastHit.transform.gameObject, pointer, ExecuteEvents.pointerExitHandler);
    }

    //resets time to look at button before clicking on it
    private void ResetTimeToLookAt() {
        timeLeftToLookAt = highlightTime;
    }
}
