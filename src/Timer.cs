/*
 * Shows elapsed level time as hh:mm:ss in the Text component on this object. The clock is started
 * by the countdown's OnLevelStart event and stopped by the level-complete OnLevelEnd event, and
 * both events flip the same flag. While the clock is stopped, Update moves the zero point to the
 * current whole second. That way the counting starts from zero once activated. At level end the
 * last computed hours, minutes and seconds are handed to LastLevel.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Timer : MonoBehaviour {
    /// <summary>
    /// Scratch value: seconds since activation, then reused as total minutes.
    /// </summary>
    private int timePassed;
    private int secondsPassed;
    private int minutesPassed;
    private int hoursPassed;
    private string timerString;
    private bool isActive;
    /// <summary>
    /// Whole seconds since load on the last inactive frame.
    /// </summary>
    private int timerDelay;

    private Text timerText;

	// Use this for initialization
	void Start () {
        // In scenes whose name contains InterLevelMenu nothing is set up, so Update only keeps
        // moving the zero point.
        if (!Application.loadedLevelName.Contains("InterLevelMenu"))
        {
            isActive = false;
            timerText = this.GetComponent<Text>();

            SubscribeToEvents();
            // Renders once at load; timerDelay is still 0 here.
            GenerateTimePassedString();
            UpdateText();
        }
    }
	
	// Update is called once per frame
	void Update () {
        if (isActive) {
            GenerateTimePassedString();
            UpdateText();
        }
        else {
            // After OnLevelEnd this branch runs again, so the text stays frozen at the final time.
            timerDelay = (int)Time.timeSinceLevelLoad;
        }
    }

    private void SwitchActivation() {
        isActive = !isActive;
    }

    private void SubscribeToEvents() {
        GameObject levelCompleteTriggerObj = GameObject.FindGameObjectWithTag("LevelCompleteTrigger");
        if(levelCompleteTriggerObj == null && !Application.loadedLevelName.Contains("InterLevelMenu")) {
            Debug.LogError("GameObject mit Tag 'LevelCompleteTrigger' in der Szene nicht gefunden");
        }
        else {
            LevelCompleteTrigger levelCompleteTrigger = levelCompleteTriggerObj.GetComponent<LevelCompleteTrigger>();
            if(levelCompleteTrigger == null && !Application.loadedLevelName.Contains("InterLevelMenu")) {
                Debug.LogError("Script 'LevelCompleteTrigger' bei GameObject mit Tag 'LevelCompleteTrigger' nicht gefunden");
            }
            else {
                // SwitchActivation is added before the transfer, and the transfer reads fields
                // left by the last active frame.
                levelCompleteTrigger.OnLevelEnd += SwitchActivation;
                levelCompleteTrigger.OnLevelEnd += transferTimesToHighscore;
            }
        }
        
        GameObject countdownObj = GameObject.FindGameObjectWithTag("Countdown");
        if(countdownObj == null) {
            Debug.LogError("GameObject mit Tag 'Countdown' in der Szene nicht gefunden");
        }
        else { 
            Countdown countdown = countdownObj.GetComponent<Countdown>();
            if(countdown == null) {
                Debug.LogError("Script 'Countdown' bei GameObject mit Tag 'Countdown' nicht gefunden");
            }
            else {
                // Each event fires a toggle, so a second OnLevelStart would stop the clock.
                countdown.OnLevelStart += SwitchActivation;
            }
        }
    }

    private void transferTimesToHighscore() {
        LastLevel.setLastHours(hoursPassed);
        LastLevel.setLastMins(minutesPassed);
        LastLevel.setLastSecs(secondsPassed);
    }

    private void GenerateTimePassedString() {
        // Example: 3725 seconds since activation gives 5 seconds, then 62 minutes, which splits
        // into 2 minutes and 1 hour, shown as 01:02:05.
        timePassed = (int)Time.timeSinceLevelLoad - timerDelay;
        secondsPassed = timePassed % 60;
        timePassed /= 60;
        minutesPassed = timePassed % 60;
        hoursPassed = timePassed / 60;
        timerString = string.Format("{0:00}", hoursPassed) + ":" + string.Format("{0:00}", minutesPassed) + ":" + string.Format("{0:00}", secondsPassed);
    }
    private void UpdateText() {
        if (!Application.loadedLevelName.Contains("InterLevelMenu"))
        {
            timerText.text = timerString;
        }
    }
}
