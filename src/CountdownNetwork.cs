/*
 * Runs the on-screen seconds countdowns that InfoPanelNetwork asks for at level start and level
 * end, then announces their end through its own OnLevelStart and OnLevelEnd events. Awake hooks
 * LevelStartCountdown and LevelEndCountdown to the info panel's events. Both start the same
 * coroutine, which writes each remaining second into the attached Text, raises the event that
 * matches its flag and clears the text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class CountdownNetwork : NetworkBehaviour
{
    public delegate void OnCountdownEndEvent();
    public event OnCountdownEndEvent OnLevelEnd;
    public event OnCountdownEndEvent OnLevelStart;

    public int countdownTimeLevelEnd;
    public int countdownTimeLevelStart;

    private Text countdownText;

    void Awake()
    {
        // Subscribing in Awake puts the handlers in place before InfoPanelNetwork.Start raises its
        // level-start event, because Awake of scene objects runs before any Start.
        SubscribeToEvents();

        countdownText = GetComponent<Text>();

        // falls der Text nicht gefunden wird
        if (countdownText == null)
        {
            Debug.LogError("Text Komponente auf aktuellem GameObject nicht gefunden");
        }

        countdownText.text = string.Empty;
    }

    void SubscribeToEvents()
    {
        GameObject infoPanel = GameObject.FindGameObjectWithTag("InfoPanel");
        if (infoPanel == null)
        {
            Debug.LogError("GameObject mit Tag 'InfoPanel' in der Szene nicht gefunden");
            return;
        }
        InfoPanelNetwork infoPanelComponent = infoPanel.GetComponent<InfoPanelNetwork>();
        if (infoPanelComponent == null)
        {
            Debug.LogError("Script 'InfoPanel' bei GameObject mit Tag 'InfoPanel' nicht gefunden");
            return;
        }
        infoPanelComponent.OnShowCountdownForLevelEnd += LevelEndCountdown;
        infoPanelComponent.OnShowCountdownForLevelStart += LevelStartCountdown;
    }

    void LevelEndCountdown()
    {
        StartCoroutine(StartCountdown(true));
    }

    IEnumerator StartCountdown(bool isLevelEnd)
    {
        var timeInSeconds = isLevelEnd ? countdownTimeLevelEnd : countdownTimeLevelStart;

        // With a time of 3, the text reads 3, 2, 1 for one second each, and the event fires after
        // the third wait. A time of 0 or less fires the event at once and shows no number.
        while (timeInSeconds > 0)
        {
            countdownText.text = timeInSeconds.ToString();
            timeInSeconds--;
            yield return new WaitForSeconds(1.0f);
        }

        if (isLevelEnd)
        {
            InvokeOnCountdownEndEvent();
        }
        else
        {
            InvokeOnLevelStartEvent();
        }

        countdownText.text = string.Empty;
    }

    void InvokeOnLevelStartEvent()
    {
        // The null checks make raising the event harmless when nothing has subscribed.
        if (OnLevelStart != null)
        {
            OnLevelStart();
        }
    }

    void InvokeOnCountdownEndEvent()
    {
        if (OnLevelEnd != null)
        {
            OnLevelEnd();
        }
    }

    void LevelStartCountdown()
    {
        StartCoroutine(StartCountdown(false));
    }
}
