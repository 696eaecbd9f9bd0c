/*
 * Acts when the player enters this trigger: it raises OnLevelEnd if no object tagged Pickup
 * remains, and otherwise raises OnPickupsLeft. Separately, it listens to the Countdown's
 * OnLevelEnd and then loads the InterLevelMenu scene.
 */
using UnityEngine;

public class LevelCompleteTrigger : MonoBehaviour {

	public event OnPlayerTriggersEvent OnLevelEnd;
	public event OnPlayerTriggersEvent OnPickupsLeft;

	public delegate void OnPlayerTriggersEvent();

	void Start () 
	{
		SubscribeToEvents ();
	}


	// [*PATTERN: Singleton-Listener] Subscribe to desired events from other GameObjects!
	private void SubscribeToEvents()
	{
		var countdown = GameObject.FindGameObjectWithTag ("Countdown");
		if(countdown == null)
		{
			Debug.LogError("GameObject mit Tag 'Countdown' in der Szene nicht gefunden");
			return;
		}

		var countdownScript = countdown.GetComponent<Countdown>();
		if(countdownScript == null)
		{
			Debug.LogError("Script 'Countdown' bei GameObject mit Tag 'Countdown' nicht gefunden");
			return;
		}

		// Only the Countdown's level-end event is handled here, so the scene loads after that
		// countdown finishes and not on contact.
		countdownScript.OnLevelEnd += LoadNextScene;
	}

	/*
	 * Called when the player ('MainCharacter') collides with the 'ExitTrigger'
	 */
	void OnTriggerEnter(Collider other)
	{
		// Only colliders tagged Player count, so other objects entering the trigger are ignored.
		if (IsInContactWithPlayer (other)) {
			if (IsNoPickupLeft ()) {
				EndLevel ();
			} else {
				NotifyPickupsAreLeft ();
			}
		}
	}

	private void EndLevel()
	{
		if(OnLevelEnd != null)
		{
			OnLevelEnd();
		}
	}

	private void NotifyPickupsAreLeft()
	{
		if(OnPickupsLeft != null)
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
		// FindGameObjectsWithTag returns only active objects, so a pickup stops counting once it
		// is deactivated, destroyed or retagged.
		GameObject[] pill = GameObject.FindGameObjectsWithTag ("Pickup");
		if(pill.Length == 0)
		{
			return true;
		}
		return false;
	}

	/*
	 * Loads the InterLevelMenu scene.
	 */
	private void LoadNextScene()
	{
		Application.LoadLevel ("InterLevelMenu");
	}
}
