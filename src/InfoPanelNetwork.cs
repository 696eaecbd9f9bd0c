/*
 * Drives the info panel's messages through the start and end of a level. Start subscribes to
 * LevelCompleteTrigger's OnLevelEnd and OnPickupsLeft and to CountdownNetwork's OnLevelStart. It
 * then shows the start message and asks for the start countdown, and the panel hides when that
 * countdown finishes. At level end it shows the next-level message and raises
 * OnShowCountdownForLevelEnd. The pickups-left message hides itself after timeToShowMessages
 * seconds, and message text reaches listeners through OnShowMessage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class InfoPanelNetwork : NetworkBehaviour
{
    public delegate void OnShowCountdownEvent();
    public event OnShowCountdownEvent OnShowCountdownForLevelEnd;
    public event OnShowCountdownEvent OnShowCountdownForLevelStart;

    public float timeToShowMessages;

    public string pickupsLeftMessage;
    public string nextLevelMessage;
    public string startLevelMessage;

    public delegate void OnShowMessageEvent(string message);
    public event OnShowMessageEvent OnShowMessage;

    void Start()
    {
        SubscribeToEvents();
        ShowCountdownAtLevelStart();
    }

    void SubscribeToEvents()
    {
        // Each missing object or script only logs an error. The level-end hookup and the countdown
        // hookup are looked up separately, so one can succeed without the other.
        GameObject levelComplete = GameObject.FindGameObjectWithTag("LevelCompleteTrigger");
        if (levelComplete == null)
        {
            Debug.LogError("GameObject mit Tag 'LevelCompleteTrigger' in der Szene nicht gefunden");
        }
        else
        {
            LevelCompleteTrigger levelCompleteTrigger = levelComplete.GetComponent<LevelCompleteTrigger>();
            if (levelCompleteTrigger == null)
            {
                Debug.LogError("'Script 'LevelCompleteTrigger' bei GameObject mit Tag 'LevelCompleteTrigger' nicht gefunden");
            }
            else
            {
                levelCompleteTrigger.OnLevelEnd += ShowCountdownAtLevelEnd;
                levelCompleteTrigger.OnPickupsLeft += ShowPickupsLeft;
            }
        }

        GameObject countdown = GameObject.FindGameObjectWithTag("Countdown");
        if (countdown == null)
        {
            Debug.LogError("GameObject mit Tag 'Countdown' in der Szene nicht gefunden");
            return;
        }
        CountdownNetwork countdownComponent = countdown.GetComponent<CountdownNetwork>();
        if (countdownComponent == null)
        {
            Debug.LogError("Script 'Countdown' bei GameObject mit Tag 'Countdown' nicht gefunden");
            return;
        }
        countdownComponent.OnLevelStart += Hide;
    }

    void ShowCountdownAtLevelStart()
    {
        ShowMessage(startLevelMessage, false);
        // This event is raised without a null check, so CountdownNetwork must already be
        // subscribed. Its Awake subscribes before this Start runs.
        OnShowCountdownForLevelStart();
    }

    void ShowCountdownAtLevelEnd()
    {
        ShowMessage(nextLevelMessage, false);
        InvokeOnShowCountdownEvent();
    }

    /// <summary>
    /// Deactivating the object also ends any coroutines running on it.
    /// </summary>
    void Hide()
    {
        gameObject.SetActive(false);
    }

    void ShowPickupsLeft()
    {
        ShowMessage(pickupsLeftMessage, true);
    }

    public void ShowMessage(string message, bool isHidingAfterwards)
    {
        // Activating first matters because Unity cannot start a coroutine on an inactive
        // GameObject, so HideAfterTime would fail on a hidden panel.
        Show();
        InvokeOnShowMessageEvent(message);
        // A new message ends an earlier timed hide, so that one cannot close it.
        StopAllCoroutines();
        if (isHidingAfterwards)
        {
            StartCoroutine(HideAfterTime());
        }
    }

    void Show()
    {
        gameObject.SetActive(true);
    }

    IEnumerator HideAfterTime()
    {
        // Waits the configured number of seconds, for example 3 when timeToShowMessages is 3. It
        // then hides the panel unless a later ShowMessage has stopped this coroutine.
        yield return new WaitForSeconds(timeToShowMessages);
        Hide();
    }

    void InvokeOnShowCountdownEvent()
    {
        if (OnShowCountdownForLevelEnd != null)
        {
            OnShowCountdownForLevelEnd();
        }
    }

    void InvokeOnShowMessageEvent(string message)
    {
        if (OnShowMessage != null)
        {
            OnShowMessage(message);
        }
    }
}
