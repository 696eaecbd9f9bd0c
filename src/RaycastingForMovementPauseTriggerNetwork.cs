/*
 * Steers a gaze-driven minimap toggle: each frame it casts a ray straight ahead, and when the ray
 * newly lands on an object tagged "MovementPauseTrigger" it alternately raises its own pause and
 * restart events. Pausing shows the two minimap cameras, but only once 10 seconds have passed
 * since Start, and restarting hides them again. Pressing O or setting the magnet trigger moves
 * every opponent to layer 0 for 10 seconds and marks a slowdown. That slowdown halves the parent
 * player's walk speed on the next restart, also for 10 seconds. The minimap zoom is picked from
 * the level number in the scene name.
 */
using UnityEngine;
using System.Collections;

public class RaycastingForMovementPauseTriggerNetwork : MonoBehaviour
{
	/// <summary>
	/// IsRaycastHitting fills hit, and IsRaycastHittingMovementPauseTrigger reads it within the
	/// same call.
	/// </summary>
	private RaycastHit hit;

	public delegate void OnMovementEvent ();
	/// <summary>
	/// Start subscribes this component's own handlers to both events, and Update invokes them
	/// without null checks, so the subscription must happen first.
	/// </summary>
	public event OnMovementEvent OnPauseMovement;
	public event OnMovementEvent OnRestartMovement;

	private MazeNetwork maze;

	private bool isMovementPaused;
	/// <summary>
	/// Works as an edge detector: it is cleared on the first frame the ray is on the trigger and
	/// set again only when the ray leaves, so staring at the trigger toggles once.
	/// </summary>
	private bool isTriggerHittable;
	private bool minimapAllowed;


	private bool slowDown;

	/// <summary>
	/// The parent's walk speed as captured in Start; it is the base for both the halved speed and
	/// the restore.
	/// </summary>
	private float originalSpeed;

	/// <summary>
	/// Filled in Start from the first two objects tagged "MinimapCamera"; with fewer than two in
	/// the scene, indexing [1] throws IndexOutOfRangeException.
	/// </summary>
	private Camera[] minimapCameras = new Camera[2];

	private GameObject[] oponents;

	private Coroutine hideTimer;
	private Coroutine speedTimer;

	IEnumerator activateMinimap()
	{
		yield return new WaitForSeconds (10);
		minimapAllowed = true;
	}

	IEnumerator resetSpeed()
	{
		yield return new WaitForSeconds (10);
		GetComponentInParent<PlayerControllerScriptNetwork> ().walkSpeed = originalSpeed;
		slowDown = false;
	}

	IEnumerator hideOponentsFromMinimap()
	{
		// Update stops any running timer before starting a new one, so only the latest reveal
		// moves the opponents back to layer 9.
		yield return new WaitForSeconds (10);
		foreach(GameObject o in oponents)
			o.layer = 9;
	}

	void setOrtographicSize()
	{
		// The number is the text after the first underscore, so "multiplayer_3" gives 3 and a size
		// of 27; a number outside 1 to 10 leaves the size at 0.
		int levelNumber = int.Parse(Application.loadedLevelName.Substring(Application.loadedLevelName.IndexOf("_")+1));
		int orthographicSize = 0;
		if (levelNumber == 1)
			orthographicSize = 15;
		if (levelNumber == 2)
			orthographicSize = 24;
		if (levelNumber == 3)
			orthographicSize = 27;
		if (levelNumber == 4)
			orthographicSize = 35;
		if (levelNumber == 5)
			orthographicSize = 50;
		if (levelNumber == 6)
			orthographicSize = 55;
		if (levelNumber == 7)
			orthographicSize = 65;
		if (levelNumber == 8)
			orthographicSize = 75;
		if (levelNumber == 9)
			orthographicSize = 80;
		if (levelNumber == 10)
			orthographicSize = 110;
		minimapCameras[0].GetComponent<Camera>().orthographicSize = orthographicSize;
		minimapCameras[1].GetComponent<Camera>().orthographicSize = orthographicSize;
	}

	private void Start ()
	{
		SubscribeToEvents ();
		maze = GameObject.FindGameObjectWithTag ("MazeGenerator").GetComponent<MazeNetwork>();
		oponents = GameObject.FindGameObjectsWithTag ("opponent");

		originalSpeed = GetComponentInParent<PlayerControllerScriptNetwork> ().walkSpeed;
		slowDown = false;

		isMovementPaused = false;
		isTriggerHittable = true;
		minimapAllowed = false;
		// Until this coroutine finishes, PauseMovement leaves the minimap cameras off.
		StartCoroutine (activateMinimap ());
		minimapCameras [0] = GameObject.FindGameObjectsWithTag ("MinimapCamera") [0].GetComponent<Camera> ();
		minimapCameras [1] = GameObject.FindGameObjectsWithTag ("MinimapCamera") [1].GetComponent<Camera> ();
		setOrtographicSize ();
	}

	private void SubscribeToEvents ()
	{
		OnPauseMovement += PauseMovement;
		OnRestartMovement += RestartMovement;
	}

	private void Update ()
	{
		if (IsRaycastHittingMovementPauseTrigger ())
		{
			if (isTriggerHittable) 
			{
				isTriggerHittable = false;
				if (isMovementPaused) 
				{
					OnRestartMovement ();
				} 
				else 
				{
					OnPauseMovement ();
				}
			}
		}
		else
		{
			isTriggerHittable = true;
		}

		// slowDown stays true until resetSpeed finishes, so the next restart after a reveal
		// applies the half speed.
		if (Input.GetKeyDown (KeyCode.O) || DInput.magnet_trigger == 1 ) {
			foreach (GameObject o in oponents)
				o.layer = 0;
			// A new reveal restarts the 10 seconds instead of adding another hide timer.
			if (hideTimer != null)
				StopCoroutine (hideTimer);
			hideTimer = StartCoroutine (hideOponentsFromMinimap ());
			slowDown = true;
		}
	}

	private void PauseMovement ()
	{
		isMovementPaused = true;
		// The gate applies only to showing the cameras; RestartMovement hides them either way.
		if (minimapAllowed) {
			minimapCameras [0].enabled = true;
			minimapCameras [1].enabled = true;
		}

	}

	private void RestartMovement ()
	{
		isMovementPaused = false;
		minimapCameras [0].enabled = false;
		minimapCameras [1].enabled = false;
		// With an originalSpeed of 4, the speed becomes 2 for 10 seconds; each restart in that
		// window halves from originalSpeed again rather than compounding.
		if (slowDown) {
			GetComponentInParent<PlayerControllerScriptNetwork>().walkSpeed = originalSpeed * 0.5f;
			// A restart within the 10 seconds restarts them instead of adding another reset.
			if (speedTimer != null)
				StopCoroutine (speedTimer);
			speedTimer = StartCoroutine (resetSpeed ());
		}
	}

	private bool IsRaycastHitting ()
	{
		// The ray starts at this object and follows its forward axis for at most 1000 units.
		return Physics.Raycast (transform.position, transform.forward, out hit, 1000.0f);
	}

	private bool IsRaycastHittingMovementPauseTrigger ()
	{
		// The && short-circuits, so hit is read only when the ray struck something.
		return IsRaycastHitting () && hit.transform.tag == "MovementPauseTrigger";
	}
}
