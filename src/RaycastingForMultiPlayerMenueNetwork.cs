/*
 * Runs a gaze-driven multiplayer menu: each frame a ray from this object hits UI objects, sends
 * them pointer enter events, and sends a click after 2 seconds of unbroken looking. Start waits
 * 0.3 seconds, then wires five tagged scene buttons to host, join, connect, start game and exit.
 * It also fills the name field with a random "Player N". Hosting and joining go through Unity's
 * legacy Network and MasterServer APIs plus a NetDiscovery component. ChangeTo swaps which panel
 * is visible.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Networking;

public class RaycastingForMultiPlayerMenueNetwork : MonoBehaviour
{

	/// <summary>
	/// Dwell length in seconds (2, set in Start); timeLeftToLookAt counts down from it toward a
	/// click.
	/// </summary>
	private float highlightTime;
	private float timeLeftToLookAt;

	/// <summary>
	/// Set while the ray hit something last frame; lastHit keeps that hit so the exit event reaches
	/// the old object after hit is overwritten.
	/// </summary>
	private bool hitButton;

	private RaycastHit hit;
	private RaycastHit lastHit;

	/// <summary>
	/// A single PointerEventData is reused for every synthetic enter, exit and click event.
	/// </summary>
	private PointerEventData pointer;

	public NetDiscovery netDiscovery;

	private NetworkClient client = null;
	private NetworkServer server = null;

	public RectTransform mainMenuPanel;
	public RectTransform gameMenuPanel;
	public RectTransform playerMenuPanel;

	private RectTransform currentPanel;

	private InputField input;

	/// <summary>
	/// Used both to register a host and to request the host list, so joiners see only hosts
	/// registered under the same type.
	/// </summary>
	private const string gameType = "maze";

	private void Start ()
	{
		highlightTime = 2.0f;
		pointer = new PointerEventData (EventSystem.current);
		ResetTimeToLookAt ();
		StartCoroutine (SetupMenuSceneButtons ());
		currentPanel = mainMenuPanel;
		input = GameObject.FindGameObjectWithTag ("NameInputField").GetComponent<InputField>();
		char name = (char) UnityEngine.Random.Range (65, 90);
		// The int overload of Random.Range excludes its maximum, so names run from "Player 0" to
		// "Player 99".
		int zahl = UnityEngine.Random.Range (0, 100);
		input.text= "Player " + zahl;
	}

	void Update () {
		// The dwell timer restarts when the hit object changes, and the previous one gets its exit.
		// Enter events are re-sent every frame.
		if (IsRaycastHitting ()) {
			if (hitButton && lastHit.transform != hit.transform) {
				DehighlightButton ();
				ResetTimeToLookAt ();
			}
			// RaycastHit is a struct, so this copies the hit, and its transform stays the one
			// looked at this frame.
			lastHit = hit;
			hitButton = true;
			// At 60 frames per second, deltaTime is about 0.0167, so roughly 120 consecutive
			// frames on one object bring 2.0 down to 0 and trigger a click.
			timeLeftToLookAt -= Time.deltaTime;
			HighlightButton ();

			// The timer restarts after a click, so a held gaze clicks once per highlightTime.
			if (IsHighlightingTimeOver ()) {
				ClickOnButton ();	
				ResetTimeToLookAt ();
			}
				
		} else {

			if (hitButton) {
				DehighlightButton ();
				hitButton = false;
			}

			// A single frame without a hit resets the full dwell, so the look must be unbroken.
			ResetTimeToLookAt ();
		}
	}

	public void ChangeTo(RectTransform newPanel)
	{
		// A null newPanel hides the current panel, shows nothing, and leaves currentPanel null.
		if(currentPanel != null)
		{
			currentPanel.gameObject.SetActive(false);
		}
		
		if (newPanel != null)
		{
			newPanel.gameObject.SetActive(true);
		}
		
		
		currentPanel = newPanel;

	}
		
	/// <summary>
	/// OnServerInitialized and OnConnectedToServer are legacy networking messages Unity sends to
	/// MonoBehaviours; here they only log.
	/// </summary>
	private void OnServerInitialized()
	{
		Debug.Log("Server Initializied");
		
	}
	
	private void OnConnectedToServer()
	{
		Debug.Log("Server Joined");
	}

	/// <summary>
	/// Hosting starts the server on port 7777, lists the game under the name in the "InputField"
	/// field with the master server, advertises it through discovery and opens the player panel
	/// with the start button shown.
	/// </summary>
	public void StartupHost()
	{
		Network.InitializeServer (4, 7777, false);
		MasterServer.RegisterHost (gameType, GameObject.FindGameObjectWithTag ("InputField").GetComponent<InputField>().text);
		netDiscovery.StartAsServer ();
		ChangeTo (playerMenuPanel);
		NewScript.me.showButtonStartGame.SetActive(true);
	}

	/// <summary>
	/// Joining asks the master server for the listed games, listens for discovery broadcasts and
	/// shows the game list panel.
	/// </summary>
	public void JoinGame()
	{
		MasterServer.RequestHostList (gameType);
		netDiscovery.StartAsClient ();
		ChangeTo (gameMenuPanel);
	}

	public void GameNameButton()
	{
		ChangeTo (playerMenuPanel);
	}

	public void StartGameButton()
	{
        // Loads the scene by name; its suffix after the underscore is what
        // RaycastingForMovementPauseTriggerNetwork parses as level 1.
        Application.LoadLevel("multiplayer_1");
	}

	public void ExitGame()
	{
		Application.Quit();
	}

	/// <summary>
	/// Each tagged lookup is independent: a missing object or Button logs an error and the
	/// remaining buttons are still wired.
	/// </summary>
	private IEnumerator SetupMenuSceneButtons ()
	{
		yield return new WaitForSeconds(0.3f);
		
		GameObject playAndHostButton = GameObject.FindGameObjectWithTag("HostButton");
		
		if (playAndHostButton == null) 
		{
			Debug.LogError ("GameObject mit Tag 'HostButton' in der Szene nicht gefunden");
		} 
		else 
		{
			
			Button playAndHostButtonComponent = playAndHostButton.GetComponent<Button>();
			
			if (playAndHostButtonComponent == null) 
			{
				Debug.LogError ("Komponente 'Button' bei GameObject mit Tag 'HostButton' nicht gefunden");
			} 
			else 
			{
				
				// RemoveAllListeners clears listeners added at runtime, so wiring again does not
				// stack them; listeners set in the Inspector are not removed by it.
				playAndHostButtonComponent.onClick.RemoveAllListeners();
				playAndHostButtonComponent.onClick.AddListener(() => {StartupHost ();});
				
			}
			
		}
		
		GameObject joinButton = GameObject.FindGameObjectWithTag("JoinButton");
		
		if (joinButton == null) 
		{
			Debug.LogError ("GameObject mit Tag 'JoinButton' in der Szene nicht gefunden");
		} 
		else 
		{
			
			Button joinButtonComponent = joinButton.GetComponent<Button>();
			
			if (joinButtonComponent == null) 
			{
				Debug.LogError ("Komponente 'Button' bei GameObject mit Tag 'JoinButton' nicht gefunden");
			} 
			else 
			{
				
				joinButtonComponent.onClick.RemoveAllListeners();
				joinButtonComponent.onClick.AddListener(() => {JoinGame();});
			}
			
		}

		GameObject connectButton = GameObject.FindGameObjectWithTag("ConnectButton");
		
		if (connectButton == null) 
		{
			Debug.LogError ("GameObject mit Tag 'ConnectButton' in der Szene nicht gefunden");
		} 
		else 
		{
			
			Button connectButtonComponent = connectButton.GetComponent<Button>();
			
			if (connectButtonComponent == null) 
			{
				Debug.LogError ("Komponente 'Button' bei GameObject mit Tag 'ConnectButton' nicht gefunden");
			} 
			else 
			{
				
				connectButtonComponent.onClick.RemoveAllListeners();
				connectButtonComponent.onClick.AddListener (() => {GameNameButton ();});
			}
			
		}

		GameObject startGameButton = GameObject.FindGameObjectWithTag("StartGameButton");
		
		if (startGameButton == null) 
		{
			Debug.LogError ("GameObject mit Tag 'ConnectButton' in der Szene nicht gefunden");
		} 
		else 
		{
			
			Button startGameButtonComponent = startGameButton.GetComponent<Button>();
			
			if (startGameButtonComponent == null) 
			{
				Debug.LogError ("Komponente 'Button' bei GameObject mit Tag 'ConnectButton' nicht gefunden");
			} 
			else 
			{
				
				startGameButtonComponent.onClick.RemoveAllListeners();
				startGameButtonComponent.onClick.AddListener (() => {StartGameButton ();});
			}
			
		}

		GameObject endGameButton = GameObject.FindGameObjectWithTag("EndButton");
		
		if (endGameButton == null) 
		{
			Debug.LogError ("GameObject mit Tag 'ConnectButton' in der Szene nicht gefunden");
		} 
		else 
		{
			
			Button endGameButtonComponent = endGameButton.GetComponent<Button>();
			
			if (endGameButtonComponent == null) 
			{
				Debug.LogError ("Komponente 'Button' bei GameObject mit Tag 'ConnectButton' nicht gefunden");
			} 
			else 
			{
				
				endGameButtonComponent.onClick.RemoveAllListeners();
				endGameButtonComponent.onClick.AddListener (() => {ExitGame ();});
			}
			
		}
		
	}

	private bool IsRaycastHitting ()
	{
		return Physics.Raycast (transform.position, transform.forward, out hit, 2000.0f);
	}

	private bool IsHighlightingTimeOver ()
	{
		return timeLeftToLookAt <= 0.0f;
	}

	private void ClickOnButton()
	{

		// ExecuteEvents.Execute sends the event only to handlers on this exact GameObject, not its
		// parents, so the collider must sit on the object holding the handler.
		ExecuteEvents.Execute(hit.transform.gameObject, pointer, ExecuteEvents.pointerClickHandler);

	}
	
	private void HighlightButton () 
	{
		ExecuteEvents.Execute(hit.transform.gameObject, pointer, ExecuteEvents.pointerEnterHandler);
	}

	private void DehighlightButton () 
	{
		// Targets lastHit, not hit, so the exit goes to the object that was looked at before the
		// change.
		ExecuteEvents.Execute(lastHit.transform.gameObject, pointer, ExecuteEvents.pointerExitHandler);
	}

	private void ResetTimeToLookAt () 
	{
		timeLeftToLookAt = highlightTime;
	}
		

}
