/*
 * Keeps a "collected / total" readout for the scene's pickups and opens the exit once all of them
 * are taken. Start resets both counters, counts every object tagged "Pickup" and subscribes to
 * each one's OnPickup event. Each raised event then goes through CountPickupsOnCollecting, which
 * raises the count, checks for completion and redraws the text.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class CountPickupsNetwork : NetworkBehaviour
{
    public int collected;
    public int totalPickupables;

    private Text pickupText;
    private GameObject exit;

    void Start()
    {
        exit = GameObject.FindGameObjectWithTag("Exit");
		pickupText = GetComponent<Text> ();

        // falls der Text nicht gefunden wird
        if (pickupText == null)
        {
            Debug.LogError("Komponente Text auf aktuellem GameObject nicht gefunden");
        }

        collected = 0;
        totalPickupables = 0;

        CountAndSubscribeToAllOnPickupEvents();
        UpdateText();
    }

    void CountPickupsOnCollecting()
    {
        collected++;
        // Only exact equality opens the exit. With 5 tagged pickups, the fifth OnPickup sets
        // collected to 5 and turns the exit's BoxCollider into a trigger.
        if (collected == totalPickupables)
        {
            exit.GetComponent<BoxCollider>().isTrigger = true;

        }
        UpdateText();
    }

    void Update()
    {
        if (Input.GetKeyDown (KeyCode.C)) {
			Debug.Log ("Collected: " + collected);
			Debug.Log ("Total Pickups: " + totalPickupables);
		}
    }

    public void UpdateText()
    {
        // Renders text such as "3 / 5". It relies on pickupText having been set in Start.
        pickupText.text = collected.ToString() + " / " + totalPickupables.ToString();
    }

    public void CountAndSubscribeToAllOnPickupEvents()
    {
        GameObject[] goArray = GameObject.FindGameObjectsWithTag("Pickup");
        foreach (GameObject g in goArray)
        {
            // The total grows before the component check, so a tagged object without
            // PickupableNetwork still counts toward the total but never adds to collected.
            totalPickupables++;
            PickupableNetwork pickupable = g.GetComponent<PickupableNetwork>();
            if (pickupable == null)
            {
                Debug.LogError("Script 'PickupableNetwork' bei GameObject mit Tag 'Pickup' nicht gefunden");
                continue;
            }
            pickupable.OnPickup += CountPickupsOnCollecting;
        }
    }
}
