/*
 * Gaze-driven menu: a ray cast from this object's forward direction highlights whatever it hits,
 * and holding the gaze for highlightTime seconds clicks it. Start wires the NextLevel button to
 * Continue and the EndButton to EndGame. Continue loads the level numbered one past the last
 * played one, and EndGame quits the application.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RaycastInterLevelMenu : MonoBehaviour
{
    public float highlightTime;

    private RaycastHit hit;
    private float timeLeftToLookAt;
    private PointerEventData pointer;
    private bool hitButton;
    private RaycastHit lastHit;
    private static String prevLevel;

    void Start()
    {
        // This overrides any Inspector value, so the dwell time is always 2 seconds.
        highlightTime = 2.0f;
        pointer = new PointerEventData(EventSystem.current);

        ResetTimeToLookAt();
        AddListenerToButtons();
    }

    void Update()
    {
        if (IsRaycastHitting())
        {
            // Moving the gaze straight to another hit object leaves the first one and restarts
            // the timer.
            if (hitButton && lastHit.transform != hit.transform)
            {
                DehighlightButton();
                ResetTimeToLookAt();
            }
            lastHit = hit;
            hitButton = true;
            // The countdown continues only while the ray stays on the same object.
            timeLeftToLookAt -= Time.deltaTime;

            HighlightButton();

            if (IsHighlightingTimeOver())
            {
                // The timer restarts after a click, so a held gaze clicks once per highlightTime.
                ClickOnButton();
                ResetTimeToLookAt();
            }
        }
        else
        {
            // When the gaze leaves every object, a pointer-exit goes to the last object hit, and
            // the timer stays full.
            if (hitButton)
            {
                DehighlightButton();
                hitButton = false;
            }

            ResetTimeToLookAt();
        }
    }

    private void Continue()
    {
        prevLevel = LastLevel.getLastLevel();
        // prevLevel is a scene name such as "level_3", which leads to loading "level_4"; int.Parse
        // throws if the text after the first underscore is not a number.
        int nextLevel = int.Parse(prevLevel.Substring(prevLevel.IndexOf("_")+1));
        nextLevel = nextLevel + 1;

        Application.LoadLevel("level_" + nextLevel);
    }

    private void EndGame()
    {
        Application.Quit();
    }

    private void AddListenerToButtons()
    {
        GameObject levelMenuButtonNextLevelGameObject = GameObject.FindGameObjectWithTag("NextLevel");
        if (levelMenuButtonNextLevelGameObject == null)
        {
            Debug.LogError("GameObject mit Tag 'nextLevelButton' in der Szene nicht gefunden");
        }
        else
        {
            Button levelMenuButtonNextLevelButton = levelMenuButtonNextLevelGameObject.GetComponent<Button>();
            if (levelMenuButtonNextLevelButton == null)
            {
                Debug.LogError("Komponente 'Button' bei GameObject mit Tag 'nextLevelButton' nicht gefunden");
            }
            else
            {
                levelMenuButtonNextLevelButton.onClick.AddListener(Continue);
            }
        }

        GameObject levelMenuButtonEndLevelGameObject = GameObject.FindGameObjectWithTag("EndButton");
        if (levelMenuButtonEndLevelGameObject == null)
        {
            Debug.LogError("GameObject mit Tag 'EndButton' in der Szene nicht gefunden");
        }
        else
        {
            Button levelMenuButtonEndtLevelButton = levelMenuButtonEndLevelGameObject.GetComponent<Button>();
            if (levelMenuButtonEndtLevelButton == null)
            {
                Debug.LogError("Komponente 'Button' bei GameObject mit Tag 'EndButton' nicht gefunden");
            }
            else
            {
                levelMenuButtonEndtLevelButton.onClick.AddListener(EndGame);
            }
        }
    }
    private bool IsRaycastHitting()
    {
        // Any collider within 2000 units counts as a hit, not only buttons.
        return Physics.Raycast(transform.position, transform.forward, out hit, 2000);
    }

    private bool IsHighlightingTimeOver()
    {
        return timeLeftToLookAt <= 0.0f;
    }

    private void ClickOnButton()
    {
        // The click reaches the hit object only if it has a pointer-click handler; otherwise
        // nothing happens.
        ExecuteEvents.Execute(hit.transform.gameObject, pointer, ExecuteEvents.pointerClickHandler);
    }

    private void HighlightButton()
    {
        ExecuteEvents.Execute(hit.transform.gameObject, pointer, ExecuteEvents.pointerEnterHandler);
    }

    private void DehighlightButton()
    {
        ExecuteEvents.Execute(lastHit.transform.gameObject, pointer, ExecuteEvents.pointerExitHandler);
    }

    private void ResetTimeToLookAt()
    {
        timeLeftToLookAt = highlightTime;
    }
}
