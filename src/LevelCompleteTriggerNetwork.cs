/*
 * When a collider tagged "Player" enters this trigger, the script counts scene objects tagged
 * "Pickup". If none remain it raises OnLevelEnd, otherwise OnPickupsLeft, and subscribers decide
 * what follows. Separately, at Start it hooks the Countdown component's OnLevelEnd so that event
 * loads the "InterLevelMenu" scene.
 */
using UnityEngine;
using UnityEngine.Networking;

public class LevelCompleteTriggerNetwork : NetworkBehaviour
{
    void Start()
    {
        SubscribeToEvents();
    }

    private void SubscribeToEvents()
    {
        // Wiring needs an object tagged "Countdown" that carries a Countdown script; if either is
        // missing, an error is logged and the scene load is never hooked up.
        GameObject countdownGameObject = GameObject.FindGameObjectWithTag("Countdown");
        if (countdownGameObject == null)
        {
            Debug.LogError("GameObject mit Tag 'Countdown' in der Szene nicht gefunden");
            return;
        }

        Countdown countdown = countdownGameObject.GetComponent<Countdown>();
        if (countdown == null)
        {
            Debug.LogError("Script 'Countdown' bei GameObject mit Tag 'Countdown' nicht gefunden");
            return;
        }

        // Only the countdown's event loads the next scene; this class's own OnLevelEnd does not.
        countdown.OnLevelEnd += LoadNextScene;
    }

    void OnTriggerEnter(Collider other)
    {
        if (IsInContactWithPlayer(other))
        {
            if (IsNoPickupLeft())
            {
                EndLevel();
            }
            else
            {
                NotifyPickupsAreLeft();
            }
        }
    }

    private void EndLevel()
    {
        // Raising an event with no subscribers would throw a NullReferenceException, hence the
        // check.
        if (OnLevelEnd != null)
        {
            OnLevelEnd();
        }
    }

    private void NotifyPickupsAreLeft()
    {
        if (OnPickupsLeft != null)
        {
            OnPickupsLeft();
        }
    }

    private bool IsInContactWithPlayer(Collider other)
    {
        return other.tag == "Player";
    }

    private bool IsNoPickupLeft()
    {
        // The search runs on every player entry and returns only active objects, so a pickup
        // counts until it is destroyed or deactivated.
        GameObject[] pickupItems = GameObject.FindGameObjectsWithTag("Pickup");
        if (pickupItems.Length == 0)
        {
            return true;
        }
        return false;
    }

    private void LoadNextScene()
    {
        Application.LoadLevel("InterLevelMenu");
    }

    #region UNet
    // Do not remove this, needed for workaround of version issue for children which do not have own network variable syncing! See https://forum.unity3d.com/threads/unet-weaver-cecil-has-to-be-reference-but-isnt-try-fix-it.297016/.
    private void UNetVersion() { }

    // Disable need for extra 'AffectedPackages' by always sending all.
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        // Returning false tells UNet that nothing was written.
        return false;
    }

    // Disable need for extra 'AffectedPackages' by always receiving all.
    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {

    }
    #endregion

    /// <summary>
    /// Both events share this parameterless delegate.
    /// </summary>
    public delegate void OnPlayerTriggersEvent();
    public event OnPlayerTriggersEvent OnLevelEnd;
    public event OnPlayerTriggersEvent OnPickupsLeft;
}
