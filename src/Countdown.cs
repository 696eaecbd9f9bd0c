/*
 * Shows a per-second countdown in the attached Text when the object tagged InfoPanel raises its
 * end or start countdown events. It then raises OnLevelEnd or OnLevelStart for listeners such as
 * LevelCompleteTrigger, which loads the next scene on OnLevelEnd. Subscription happens in Awake,
 * so it is in place before any Start in the scene runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Countdown : MonoBehaviour {

	public event OnCountdownEndEvent OnLevelEnd;
	public event OnCountdownEndEvent OnLevelStart;

	public delegate void OnCountdownEndEvent();

	public int countdownTimeLevelEnd;
	public int countdownTimeLevelStart;

	private Text countdownText;

	private void Awake () 
	{
		SubscribeToEvents ();

		countdownText = GetComponent<Text> ();
		if (countdownText == null) {
			Debug.LogError ("Text Komponente auf aktuellem GameObject nicht gefunden");
		}
		
		countdownText.text = string.Empty;
	}

	// [*PATTERN: Singleton-Listener] Subscribe to the desired events from GameObjects
	private void SubscribeToEvents()
	{
		var infoPanel = GameObject.FindGameObjectWithTag ("InfoPanel");
		if(infoPanel == null)
		{
			Debug.LogError("GameObject mit Tag 'InfoPanel' in der Szene nicht gefunden");
			return;
		}

		var infoPanelScript = infoPanel.GetComponent<InfoPanel>();
		if(infoPanelScript == null)
		{
			Debug.LogError("Script 'InfoPanel' bei GameObject mit Tag 'InfoPanel' nicht gefunden");
			return;
		}

		infoPanelScript.OnShowCountdownForLevelEnd += LevelEndCountdown;
		infoPanelScript.OnShowCountdownForLevelStart += LevelStartCountdown;
	}

	/*
	 * Called when the event OnShowCountdownForLevelEnd from the GameObject 'InfoPanel' is invoked.
	 */
	private void LevelEndCountdown()
	{
		StartCoroutine (StartCountdown (true));
	}

	/*
	 * Display countdown in gui
	 */
	private IEnumerator StartCountdown(bool isLevelEnd)
	{
		// For example, a value of 3 shows 3, 2 and 1 for one second each and raises the event
		// after about three seconds, while zero or less skips the loop and raises it at once.
		int countdownUsed = isLevelEnd ? countdownTimeLevelEnd : countdownTimeLevelStart;

		while (countdownUsed > 0) {
			countdownText.text = countdownUsed.ToString ();
			countdownUsed--;

			yield return new WaitForSeconds(1);
		}

		if (isLevelEnd) {
			InvokeOnCountdownEndEvent ();
		} else {
			InvokeOnLevelStartEvent ();
		}

		// The text is cleared only after the event is raised, so the last digit shown stays until
		// then.
		countdownText.text = string.Empty;
	}

	private void InvokeOnLevelStartEvent()
	{
		if (OnLevelStart != null) {
			OnLevelStart ();
		}
	}

	private void InvokeOnCountdownEndEvent()
	{
		if (OnLevelEnd != null) {
			OnLevelEnd ();
		}
	}

	/*
	 * Called when the event OnShowCountdownForLevelStart from the GameObject 'InfoPanel' is invoked.
	 */
	private void LevelStartCountdown()
	{
		StartCoroutine (StartCountdown (false));
	}
}
