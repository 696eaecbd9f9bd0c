/*
 * Shows the time elapsed since the level's countdown ended as HH:MM:SS in the Text on this object,
 * and hands the final time to LastLevel when the level ends. Until the countdown's OnLevelStart
 * fires, Update keeps moving a start offset forward, so the clock starts at zero. The level-end
 * trigger's OnLevelEnd then stops the clock and copies the last computed values. Both events call
 * the same toggle, so they are expected to fire once each, start before end. Scenes whose name
 * contains "InterLevelMenu" skip all setup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

/// <summary>
/// Klasse, um die vergangene Zeit anzuzeigen
/// </summary>
public class TimerNetwork : NetworkBehaviour {

    /// <summary>
    /// Holds total seconds first, then is divided down to whole minutes while the fields below are
    /// filled.
    /// </summary>
    private int timePassed;         // Zeitdifferenz in Sek.
    private int secondsPassed;
    private int minutesPassed;      // Für Zeitanzeige
    private int hoursPassed;
    private string timerString;     // Zeitanzeige-String
    private bool isActive;          // Wird true gesetzt, sobald GO zuende

    private Text timerText;         // Liefert den Rahmen für die Zeitanzeige
    /// <summary>
    /// Whole seconds since level load, last taken while the timer was inactive, and subtracted from
    /// every reading.
    /// </summary>
    private int timerDelay;

    /// <summary>
    /// In scenes named with "InterLevelMenu", timerText stays null and no events are subscribed.
    /// </summary>
    void Start () {
        if  (! Application.loadedLevelName.Contains("InterLevelMenu")) {
            isActive = false;
            timerText = GetComponent<Text>();
            SubscribeToEvents();
            GenerateTimePassedString();
            UpdateText();
        }
    }

    void Update () {
        if (isActive) {                             // nur wenn aktiv, Zeit ermitteln
            GenerateTimePassedString();
            UpdateText();
        } else {
            // While inactive the offset follows the level clock; once active it freezes. Example:
            // activated at 4.7 s gives an offset of 4, so at 65.2 s the timer shows 61 s,
            // "00:01:01".
            timerDelay = (int)Time.timeSinceLevelLoad;
        }
    }

    /// <summary>
    /// Toggles instead of setting a value, so a third call would start the clock again.
    /// </summary>
    private void SwitchActivation() {
        isActive = !isActive;                       // Toggle-Method
    }

    private void SubscribeToEvents() {              // Abonniere die aktivierung beim Levelanfang und das Beenden beim Levelende

        GameObject triggerGameObject = GameObject.FindGameObjectWithTag("LevelCompleteTrigger");
        if (triggerGameObject == null && !Application.loadedLevelName.Contains("InterLevelMenu")) {
            Debug.LogError("GameObject mit Tag 'LevelCompleteTrigger' in der Szene nicht gefunden");
        } else {
            LevelCompleteTrigger levelCompleteTriggerScript = triggerGameObject.GetComponent<LevelCompleteTrigger>();
            if (levelCompleteTriggerScript == null && !Application.loadedLevelName.Contains("InterLevelMenu")) {
                Debug.LogError("Script 'LevelCompleteTrigger' bei GameObject mit Tag 'LevelCompleteTrigger' nicht gefunden");
            } else {
                levelCompleteTriggerScript.OnLevelEnd += new LevelCompleteTrigger.OnPlayerTriggersEvent(SwitchActivation);           // abbonieren disable
                // Runs after the toggle has stopped the clock, so it copies the values from the
                // last frame the timer was active.
                levelCompleteTriggerScript.OnLevelEnd += new LevelCompleteTrigger.OnPlayerTriggersEvent(transferTimesToHighscore);
            }
        }

        GameObject countdownGameObject = GameObject.FindGameObjectWithTag("Countdown");
        if (countdownGameObject == null) {
            Debug.LogError("GameObject mit Tag 'Countdown' in der Szene nicht gefunden");
        } else {
            CountdownNetwork countdownScript = countdownGameObject.GetComponent<CountdownNetwork>();
            if (countdownScript == null) {
                Debug.LogError("Script 'Countdown' bei GameObject mit Tag 'Countdown' nicht gefunden");
            } else {
                countdownScript.OnLevelStart += new CountdownNetwork.OnCountdownEndEvent(SwitchActivation);                     // abbonieren enable
            }
        }
    }

    private void transferTimesToHighscore() {
        LastLevel.setLastHours(hoursPassed);
        LastLevel.setLastMins(minutesPassed);
        LastLevel.setLastSecs(secondsPassed);
    }

    private void GenerateTimePassedString() {       // konstruiert den String
       
        // Delay Timer
        timePassed = (int)Time.timeSinceLevelLoad - timerDelay;

        // Example: 3725 s gives 5 seconds, then 62 minutes, which splits into 2 minutes and 1
        // hour, shown as "01:02:05". Hours do not wrap.
        secondsPassed = timePassed % 60;
        timePassed /= 60;
        minutesPassed = timePassed % 60;
        hoursPassed = timePassed / 60;
        timerString = string.Format("{0:00}", hoursPassed) + ":" + string.Format("{0:00}", minutesPassed) + ":" + string.Format("{0:00}", secondsPassed);
    }

    private void UpdateText() {                     // Anzeige aktualisieren
        if (!Application.loadedLevelName.Contains("InterLevelMenu")) {
            timerText.text = timerString;
        }
    }
}
