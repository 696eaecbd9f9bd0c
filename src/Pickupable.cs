/*
 * A collectible that reacts when an object tagged Player enters its trigger. In single player it
 * raises OnPickup; Start subscribes DestroyThis to that event, so the item removes itself
 * alongside any other listeners. In multiplayer it attaches itself above the PlayerAnchor object
 * and hands counting to CountPickups.
 */
using UnityEngine;

public class Pickupable : MonoBehaviour
{
    public delegate void OnPickupEvent();
    public event OnPickupEvent OnPickup;

    private GameObject pickup;
    private GameObject playerAnchor;
    private CountPickups pickupScript;

    void Start()
    {
        this.OnPickup += DestroyThis;
        // The pickup that is carried in multiplayer is this one.
        pickup = gameObject;
        playerAnchor = GameObject.Find("PlayerAnchor");
        pickupScript = GameObject.FindGameObjectWithTag("PickupContent").GetComponent<CountPickups>();
    }

    void OnTriggerEnter(Collider other)
    {
        if (IsInContactWithPlayer(other))
        {
            if (Application.loadedLevelName.Contains("multiplayer"))
            {
                pickup.GetComponent<Spinning>().enabled = false;
				pickup.GetComponent<Pickupable>().enabled = false;
				// Parented to PlayerAnchor and placed 2 units above it in the anchor's local
				// space, so it travels with the player.
				pickup.transform.parent = playerAnchor.transform;
				pickup.GetComponent<Spinning>().enabled = true;
				pickup.GetComponent<Pickupable>().enabled = true;
				pickup.transform.localPosition = new Vector3(0, 2, 0);

                //adds the pickup to the list and subscribes to events
                pickupScript.totalPickupables = 1;
                pickupScript.CountAndSubscribeToAllOnPickupEvents();

            }
            else
            {
                TriggerOnPickupEvent();
            }
        }
    }

    private void TriggerOnPickupEvent()
    {
        // Raising an event with no subscribers would throw, which is why the null check is needed.
        if(OnPickup != null)
        {
            OnPickup();
        }
    }

    private bool IsInContactWithPlayer(Collider other)
    {
        return other.tag == "Player";
    }

    private void DestroyThis()
    {
        Destroy(gameObject);
	}
}
