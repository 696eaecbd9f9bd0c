/*
 * Gaze typing for an on-screen keyboard. The ray from this object picks a key, pointer-enter
 * highlights it, and after highlightTime seconds its Button onClick is invoked directly. Buttons
 * are toggled off and on to refresh their look. The key named "Enter" never receives pointer-exit.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RaycastingForKeyboard : MonoBehaviour
{
    public float highlightTime;

    private RaycastHit hit;
    private float timeLeftToLookAt;
    private PointerEventData pointer;
    private bool hitButton;
    private RaycastHit lastHit;
    private string currentButton;

    void Start()
    {
        // This overrides any Inspector value, so every key needs 2 seconds of gaze.
        highlightTime = 2.0f;
        pointer = new PointerEventData(EventSystem.current);

        ResetTimeToLookAt();
    }

    void Update()
    {
        if (IsRaycastHitting())
        {
            // Moving the gaze straight to another key leaves the previous one, as looking away
            // does, and restarts the countdown.
            if (hitButton && lastHit.transform != hit.transform)
            {
                // currentButton still holds the previous key's name here, because it is updated
                // only a few lines below.
                if (currentButton != "Enter")
                {
                    DehighlightButton();
                }
                ResetTimeToLookAt();
            }
            lastHit = hit;
            hitButton = true;
            currentButton = hit.transform.name;
            
            timeLeftToLookAt -= Time.deltaTime;

            HighlightButton();

            if (IsHighlightingTimeOver())
            {
                // ClickOnButton resets the timer, so keeping the gaze on one key presses it again
                // every highlightTime.
                ClickOnButton();
            }
        }
        else
        {
            //refreshes the buttons after a change
            foreach (GameObject buttonGameObject in GameObject.FindGameObjectsWithTag("Button"))
            {
                Button button = buttonGameObject.GetComponent<Button>();
                // Turning the component off and on again is the refresh step applied to every
                // object tagged Button.
                button.enabled = false;
                button.enabled = true;
            }
            
            if (hitButton)
            {
                hitButton = false;
                if( currentButton != "Enter")
                {
                    DehighlightButton();
                }
            }

            ResetTimeToLookAt();
        }
    }

    private bool IsRaycastHitting()
    {
        return Physics.Raycast(transform.position, transform.forward, out hit, 1000.0f);
    }

    private bool IsHighlightingTimeOver()
    {
        return timeLeftToLookAt <= 0.0f;
    }

    private void ClickOnButton()
    {
        // The hit object must carry a Button component; onClick is invoked directly instead of
        // sending a pointer-click event.
        Button button = hit.transform.gameObject.GetComponent<Button>();

        button.onClick.Invoke();

        //another method for updating the buttons
        button.enabled = false;
        button.enabled = true;
        
        ResetTimeToLookAt();
    }

    private void HighlightButton()
    {
        ExecuteEvents.Execute( hit.transform.gameObject, pointer, ExecuteEvents.pointerEnterHandler );
    }

    private void DehighlightButton()
    {
        ExecuteEvents.Execute( lastHit.transform.gameObject, pointer, ExecuteEvents.pointerExitHandler );
    }

    private void ResetTimeToLookAt()
    {
        timeLeftToLookAt = highlightTime;
    }
}
