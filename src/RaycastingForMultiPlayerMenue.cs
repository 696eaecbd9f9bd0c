using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Networking;

/// <summary>
/// Derives from NetworkManager so the same object can host or join over UNET, and also handles gaze
/// clicks on the menu buttons.
/// </summary>
public class RaycastingForMultiPlayerMenue : NetworkManager
{

    public float highlightTime;

    private RaycastHit hit;
    private float timeLeftToLookAt;
    private PointerEventData pointer;
    private bool hitButton;
    private RaycastHit lastHit;
    private NetworkClient myClient;

    // Use this for initialization
    void Start()
    {
        highlightTime = 2.0f;
        //necessary for executing events on uGUI elements
        pointer = new PointerEventData(EventSystem.current);
        ResetTimeToLookAt();
        // Button setup is also done again from OnLevelWasLoaded, because this manager can outlive
        // a scene load.
        StartCoroutine(SetupMenuSceneButtons());
    }
    // Update is called once per frame
    void Update()
    {
        // Same dwell-to-click logic as the single-player menu: the countdown restarts when the
        // gaze leaves, moves to another collider or has clicked.
        if (IsRaycastHitting())
        {
            if (hitButton && lastHit.transform != hit.transform)
            {
                DehighlightButton();
                ResetTimeToLookAt();
            }
            lastHit = hit;
            hitButton = true;
            timeLeftToLookAt -= Time.deltaTime;
            HighlightButton();
            if (IsHighlightingTimeOver())
            {
                ClickOnButton();
                ResetTimeToLookAt();
            }
        }
        else
        {
            if (hitButton)
            {
                DehighlightButton();
                hitButton = false;
            }
            ResetTimeToLookAt();
        }

    }

    // Creates a host for others to join
    public void StartupHost()
    {
        SetPort();
        // Calls on the singleton rather than on this instance, so whatever manager is currently
        // registered is the one that starts.
        NetworkManager.singleton.StartHost();
    }

    //join matchmaking host
    public void JoinGame()
    {
        SetIPAddress();
        SetPort();
        NetworkManager.singleton.StartClient();
    }

    //sets the address of the server to join
    void SetIPAddress()
    {
        // Joining always connects to the local machine, so only a host on the same computer can be
        // reached.
        NetworkManager.singleton.networkAddress = "localhost";
    }

    //sets the port number
    void SetPort()
    {
        // Host and client have to use the same port, which is 7777 here.
        NetworkManager.singleton.networkPort = 7777;
    }

    //sets up the host and client buttons when the menu level is loaded
    private void OnLevelWasLoaded(int level)
    {
        // Only scene index 2 is treated as the menu scene; if the build order changes, the buttons
        // in it are no longer wired.
        if (level == 2) {
            //coroutine is used because the script does not take waiting times seriously, scene transition need to be waited for
            StartCoroutine(SetupMenuSceneButtons());
        }
    }

    //defines the different buttons Host and Client for menu level
    IEnumerator SetupMenuSceneButtons()
    {
        // Waits 0.3 s so the tagged buttons of the newly loaded scene exist before searching for
        // them.
        yield return new WaitForSeconds(0.3f);
        GameObject playAndHostButton = GameObject.FindGameObjectWithTag("HostButton"); //on the main menu button 'start' you will find this object with the tag host button
        if (playAndHostButton == null)
        {
            Debug.LogError("GameObject mit Tag 'HostButton' in der Szene nicht gefunden");
        }
        else
        {
            Button playAndHostButtonComponent = playAndHostButton.GetComponent<Button>();
            if (playAndHostButtonComponent == null)
            {
                Debug.LogError("Komponente 'Button' bei GameObject mit Tag 'HostButton' nicht gefunden");
            }
            else
            {
                // Clearing old listeners first keeps reloading the scene from adding a second host
                // or join call per click.
                playAndHostButtonComponent.onClick.RemoveAllListeners();
                playAndHostButtonComponent.onClick.AddListener(StartupHost);
            }
        }

        GameObject joinButton = GameObject.FindGameObjectWithTag("ClientButton");
        if (joinButton == null)
        {
            Debug.LogError("GameObject mit Tag 'ClientButton' in der Szene nicht gefunden");
        }
        else
        {
            Button joinButtonComponent = joinButton.GetComponent<Button>();
            if (joinButtonComponent == null)
            {
                Debug.LogError("Komponente 'Button' bei GameObject mit Tag 'ClientButton' nicht gefunden");
            }
            else
            {
                joinButtonComponent.onClick.RemoveAllListeners();
                joinButtonComponent.onClick.AddListener(JoinGame);
            }
        }
    }

    //executes raycast
    private bool IsRaycastHitting()
    {
        return Physics.Raycast(this.transform.position, this.transform.forward, out hit, 2000.0f);
    }

    //does the player already look at the button long enough?
    private bool IsHighlightingTimeOver()
    {
        return timeLeftToLookAt <= 0.0f;
    }

    //makes button interaction possible
    private void ClickOnButton()
    {
        ExecuteEvents.Execute(hit.transform.gameObject, pointer, ExecuteEvents.pointerClickHandler);
    }

    //highlights button that was hit by raycast
    private void HighlightButton()
    {
        ExecuteEvents.Execute(hit.transform.gameObject, pointer, ExecuteEvents.pointerEnterHandler);
    }

    //dehighlights button again
    private void DehighlightButton()
    {
        ExecuteEvents.Execute(lastHit.transform.gameObject, pointer, ExecuteEvents.pointerExitHandler);
    }

    //resets time to look at button before clicking on it
    private void ResetTimeToLookAt()
    {
        timeLeftToLookAt = highlightTime;
    }
}
