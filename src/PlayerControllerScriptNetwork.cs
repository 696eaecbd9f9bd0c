/*
 * Moves the local player horizontally along its facing at walkSpeed while movement is unpaused,
 * with the pausing driven by events from other components. Start subscribes to a child raycasting
 * component's pause and restart events, the level-complete trigger's end event and the countdown's
 * start event. Movement starts paused, so the player stands still until the countdown raises its
 * start event. StopMovement pauses and removes all four subscriptions.
 */
using UnityEngine;
using UnityEngine.Networking;

public class PlayerControllerScriptNetwork  : NetworkBehaviour {

	public float walkSpeed;
	private Vector3 moveDirection;
	private CharacterController controller;
	private bool isMoving;
	private RaycastingForMovementPauseTriggerNetwork raycastingForMovementPauseTrigger;
	private Countdown countdownScript;
	private LevelCompleteTrigger levelCompleteTriggerScript;

	// Use this for initialization
	public void Start () {
		isMoving = false;
		moveDirection = Vector3.zero;
		controller = GetComponent<CharacterController>();
		SubscribeToEvents();
	}

	// Update is called once per frame
	public void Update () {
		// Only the owning client drives its player, so remote copies skip movement here.
		if (!isLocalPlayer)
		{
			return;
		}

		if (isMoving) {
			GenerateMovementVector ();
			Move ();
		}
	}

	public void Move() {
		// Scaling by deltaTime makes walkSpeed a per-second speed that does not depend on frame
		// rate.
		controller.Move (moveDirection * Time.deltaTime);
	}

	public void GenerateMovementVector() {
		moveDirection = transform.forward;
		// Zeroing y keeps the motion horizontal even when the player is tilted, so a forward of
		// (0, 0.6, 0.8) with walkSpeed 5 gives (0, 0, 4), shorter than walkSpeed.
		moveDirection.y = 0;
		moveDirection *= walkSpeed;
	}

	public void PauseMovement() {
		isMoving = false;
	}

	public void UnpauseMovement() {
		isMoving = true;
	}

	public void StopMovement() {
          PauseMovement();
          // Once the level ends, later restart or level-start events no longer resume movement
          // because these handlers are removed.
          UnsubscribeFromEvents();
     }

	public void UnsubscribeFromEvents() {
		raycastingForMovementPauseTrigger.OnPauseMovement -= PauseMovement;
		raycastingForMovementPauseTrigger.OnRestartMovement -= UnpauseMovement;
		levelCompleteTriggerScript.OnLevelEnd -= StopMovement;
		countdownScript.OnLevelStart -= UnpauseMovement;
	}

	public void SubscribeToEvents() {

		raycastingForMovementPauseTrigger = GetComponentInChildren<RaycastingForMovementPauseTriggerNetwork> ();
		if (raycastingForMovementPauseTrigger == null) {
			Debug.LogError ("Script 'RaycastingForMovementPauseTrigger' auf aktuellem GameObject nicht gefunden");
		}

		GameObject levelCompleteTrigger = GameObject.FindGameObjectWithTag ("LevelCompleteTrigger");
		if (levelCompleteTrigger == null) {
			Debug.LogError ("GameObject mit Tag 'LevelCompleteTrigger' in der Szene nicht gefunden");
		} else {
			levelCompleteTriggerScript = levelCompleteTrigger.GetComponentInChildren<LevelCompleteTrigger> ();
			if (levelCompleteTriggerScript == null) {
				Debug.LogError ("Script 'LevelCompleteTrigger' bei GameObject mit Tag 'LevelCompleteTrigger' nicht gefunden");
			}
		}

		GameObject countdown = GameObject.FindGameObjectWithTag ("Countdown");
		if (countdown == null) {
			Debug.LogError ("GameObject mit Tag 'Countdown' in der Szene nicht gefunden");
		} else {
			countdownScript = countdown.GetComponentInChildren<Countdown> ();
			if (countdownScript == null) {
				Debug.LogError ("Script 'Countdown' bei GameObject mit Tag 'Countdown' nicht gefunden");
			}
		}

		raycastingForMovementPauseTrigger.OnPauseMovement += PauseMovement;
		raycastingForMovementPauseTrigger.OnRestartMovement += UnpauseMovement;
		levelCompleteTriggerScript.OnLevelEnd += StopMovement;
		countdownScript.OnLevelStart += UnpauseMovement;
	}
}
