using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Script in Wand
/// Setzt Wand in Aktion nach Kollision mit Schalter
/// </summary>

public class WandAnimationNetwork : NetworkBehaviour {

    private Collider[] ObjectsWithinRange;
    private Collider Durchgang;
    private int i;
    private Vector3 newPosition;
    private bool isDown;

    // Ereignis zum Steuereung des Wandanimation / Schalter
    public delegate void OnHitEvent();

    public event OnHitEvent OnHit;

    void Start() {
        // Other scripts can add handlers to OnHit; this one lowers the nearest wall.
        OnHit += new OnHitEvent(DetectWall);
        isDown = false;
    }

    void OnTriggerEnter(Collider other) {
        if (IsInContactWithPlayer(other)) {
            TriggerOnHitEvent();
        }
    }

    private void TriggerOnHitEvent() {               // Startet eine Aktion
        // With no subscribers the event is null, and invoking it would throw.
        if (OnHit != null) {
            OnHit();
        }
    }

    private bool IsInContactWithPlayer(Collider other) {            // Fragt ab ob Player mit Schalter kollidiert ist
        return other.tag == "Player";
    }

    private void DetectWall() {                                     // Ermittle Wand im Radius

        Debug.Log("DestroyWall() Called");
        
        // The sphere is centred on the switch position from MazeNetwork, not on this object, with
        // a radius of 2.
        ObjectsWithinRange = Physics.OverlapSphere(MazeNetwork.getSchalterPos(), 2f);           // Prüft Objekte im Radius
        for (i = 0; i < ObjectsWithinRange.Length; ++i) {                                       // Schleife über alle im Radius befindlichen Objekte
            
            if (ObjectsWithinRange[i].CompareTag("Wall")) {                                     // Wand als Ziel für die Animation gefunden

                Durchgang = ObjectsWithinRange[i];

                StartCoroutine(MoveDown());

                break;                                                                          // Schleife nach der ersten gefundenen Wand verlassen
            }
        }
    }

    private void Update() {
        // Once the wall is down, one MoveUp coroutine brings it back; isDown is cleared at once so
        // no further one starts.
        if (isDown == true) {                           // Sonst Endlosschleife wenn Animation beendet

            // nach vorgegebene Ziet Wand wieder herholen
            isDown = false;
            StartCoroutine(MoveUp());
        } else {
        }

        if (Input.GetKeyDown(KeyCode.S)) {
            Debug.Log(isDown);
        }
    }

    IEnumerator MoveDown() {                                                                    // Coroutine Wanad absenken
        float timeSinceStarted = 0.01f;

        while (true) {
            newPosition = new Vector3(Durchgang.transform.position.x, -5f, Durchgang.transform.position.z);
            // Lerp with a factor of 0.01 moves 1% of the remaining distance per frame, so the
            // speed depends on frame rate. The target is never reached exactly, hence the 0.01
            // tolerance. From 0 to -5 this takes about 618 frames.
            Durchgang.transform.position = Vector3.Lerp(Durchgang.transform.position, newPosition, timeSinceStarted);
            if (Durchgang.transform.position.y <= newPosition.y + 0.01f) {
                isDown = true;
                break;
            }
            yield return null;
        }
    }

    IEnumerator MoveUp() {                                                                      // Coroutine Wand wieder nach oben bewegen

        Debug.Log("MoveUp() Called");
        float timeSinceStarted = 0.01f;

        while (true) {
            newPosition = new Vector3(Durchgang.transform.position.x, 0f, Durchgang.transform.position.z);
            Durchgang.transform.position = Vector3.Lerp(Durchgang.transform.position, newPosition, timeSinceStarted);
            if (Durchgang.transform.position.y >= newPosition.y - 0.01f) {
                isDown = false;
                break;
            }
            yield return null;
        }
    }
}
