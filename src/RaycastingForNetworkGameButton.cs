/*
 * Gives gaze-driven dwell clicking like the multiplayer menu script, but wires only the object
 * tagged "StartGameButton", which switches from the game list panel to the player panel. A ray
 * from this object sends pointer enter events to what it hits, exit events when the gaze leaves or
 * moves, and a click after 2 seconds of unbroken looking.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RaycastingForNetworkGameButton : MonoBehaviour
{

	public RaycastingForMultiPlayerMenueNetwork raycastScript;

	private float highlightTime;
	private float timeLeftToLookAt;
	
	private bool hitButton;
	
	private RaycastHit hit;
	private RaycastHit lastHit;
	
	private PointerEventData pointer;

	public RectTransform gameMenuPanel;
	public RectTransform playerMenuPanel;

	private RectTransform currentPanel;
	
	private void Start ()
	{
		highlightTime = 2.0f;
		pointer = new PointerEventData (EventSystem.current);
		ResetTimeToLookAt ();
		StartCoroutine (SetupMenuSceneButtons ());
		// Starting on gameMenuPanel means the first ChangeTo hides the game list.
		currentPanel = gameMenuPanel;

	}
	
	void Update () {
		// The dwell restarts when the hit object changes, which gets its exit, and after each click.
		if (IsRaycastHitting ()) {
			if (hitButton && lastHit.transform != hit.transform) {
				DehighlightButton ();
				ResetTimeToLookAt ();
			}
			lastHit = hit;
			hitButton = true;
			// Example: at 60 frames per second, about 120 frames on one object use up the 2
			// seconds and send one click; the timer then restarts.
			timeLeftToLookAt -= Time.deltaTime;
			HighlightButton ();
			
			if (IsHighlightingTimeOver ()) {
				ClickOnButton ();	
				ResetTimeToLookAt ();
			}
			
		} else {
			
			if (hitButton) {
				DehighlightButton ();
				hitButton = false;
			}
			
			// Any frame off target restores the full 2 seconds.
			ResetTimeToLookAt ();
		}
	}

	public void ChangeTo(RectTransform newPanel)
	{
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
	
	public void StartGameButton()
	{
		ChangeTo (playerMenuPanel);
	}

	private IEnumerator SetupMenuSceneButtons ()
	{
		yield return new WaitForSeconds(0.3f);

		// The multiplayer menu script looks up the same tag; if both find one object,
		// RemoveAllListeners lets whichever coroutine runs second replace the other's listener.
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
		
	}
	
	private bool IsRaycastHitting ()
	{
		// The ray starts here and follows the forward axis for up to 2000 units.
		return Physics.Raycast (transform.position, transform.forward, out hit, 2000.0f);
	}
	
	private bool IsHighlightingTimeOver ()
	{
		return timeLeftToLookAt <= 0.0f;
	}
	
	private void ClickOnButton()
	{
		
		ExecuteEvents.Execute(hit.transform.gameObject, pointer, ExecuteEvents.pointerClickHandler);
		
	}
	
	private void HighlightButton () 
	{
		ExecuteEvents.Execute(hit.transform.gameObject, pointer, ExecuteEvents.pointerEnterHandler);
	}
	
	private void DehighlightButton () 
	{
		ExecuteEvents.Execute(lastHit.transform.gameObject, pointer, ExecuteEvents.pointerExitHandler);
	}
	
	private void ResetTimeToLookAt () 
	{
		timeLeftToLookAt = highlightTime;
	}

}
