/*
 * Tracks the player's health, which drops by one on each collision with an object tagged
 * "opponent". Start caches the UI texts, the info panel and the pickup counter, and records the
 * position of each "Pickup" object and the player's own start point. If health is left and pickups
 * were collected, a hit destroys the remaining pickups, spawns new ones from the prefab at each
 * recorded spot, and resets the counter. The player is then moved back to the start. At zero
 * health the game shows "GAME OVER!" and quits three seconds later.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Networking;

public class healthNetwork : NetworkBehaviour {

    private int healthPointsStart;
    private Vector3 startPosition;
    private Text healthText;
    private Text pickupText;

    public GameObject pickup;
    private GameObject[] pickups;
    private int countPickups;

    private Vector3[] pickupStarts;

    private CountPickupsNetwork pickupScript;
    private InfoPanelNetwork infoScript;

    public int healthPoints = 3;

    /// <summary>
    /// The wait lets the game-over message stay visible before the application quits.
    /// </summary>
    IEnumerator exitAppAfter3Seconds() {
        yield return new WaitForSeconds(3);
        Application.Quit();
        print("EXIT");

    }

    void Start() {
        infoScript = GameObject.FindGameObjectWithTag("InfoPanel").GetComponent<InfoPanelNetwork>();
        pickupScript = GameObject.FindGameObjectWithTag("PickupContent").GetComponent<CountPickupsNetwork>();
        pickups = GameObject.FindGameObjectsWithTag("Pickup");
        // The level number is the text after the first "_", e.g. "multiplayer_1" gives 1.
        int pickupsInGame = int.Parse(Application.loadedLevelName.Substring(Application.loadedLevelName.IndexOf("_") + 1));                 // Parst den Substring nach dem ersten "_" und speichert die Nummer des Levels

        // The array length comes from the level number, but only the first countPickups slots are
        // filled with found positions.
        pickupStarts = new Vector3[pickupsInGame];
        countPickups = pickups.Length;
        for (int i = 0; i < countPickups; i++) {
            pickupStarts[i] = pickups[i].transform.position;
        }

        startPosition = gameObject.transform.position;
        healthPointsStart = healthPoints;
        healthText = GameObject.FindGameObjectWithTag("HealthContent").GetComponent<Text>();
        pickupText = GameObject.FindGameObjectWithTag("PickupContent").GetComponent<Text>();
        UpdateText();
    }

    void OnCollisionEnter(Collision collisionInfo) {
        if (collisionInfo.collider.tag == "opponent") {             
            healthPoints--;

            print("Got You - Lose Energy!!!");
            print("Healthpoints: " + healthPoints);
            if (healthPoints > 0) {

                // Respawning happens only when something was collected. Otherwise the existing
                // pickups stay where they are.
                if (pickupScript.collected > 0) {
                    GameObject[] pickups = GameObject.FindGameObjectsWithTag("Pickup");
                    foreach (GameObject existingPickup in pickups) {
                        Destroy(existingPickup);
                    }
                    pickupScript.collected = 0;
                    pickupScript.UpdateText();

                    for (int i = 0; i < countPickups; i++) {
                        Instantiate(pickup, pickupStarts[i], Quaternion.identity);
                    }

                    // The new instances have their own events, so the counter is zeroed and has to
                    // count and subscribe again.
                    pickupScript.totalPickupables = 0;
                    pickupScript.CountAndSubscribeToAllOnPickupEvents();

                }
                transform.position = startPosition;
                UpdateText();
            } else {
                infoScript.ShowMessage("GAME OVER!", false);
                StartCoroutine(exitAppAfter3Seconds());
            }
        }
    }

    private void UpdateText() {
        // Shows current over starting health, e.g. "2 / 3" after one hit.
        healthText.text = healthPoints.ToString() + " / " + healthPointsStart.ToString();
    }
}
