/*
 * Turns the hosts reported by the master server into buttons under myPanel and wires the scene's
 * connect button to join one of them. Each Update drains the cached host list, creates one button
 * per host and keeps the last host seen in the data field. It then starts a coroutine that rebinds
 * the connect button after 0.3 seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GenerateGameNameNetwork : MonoBehaviour
{
    public GameObject myPanel;
    public GameObject myButton;

    HostData data;

    private void Update()
    {
        foreach (HostData data in MasterServer.PollHostList())
        {

            // Each host in the cached list gets one button; the list is cleared below, so a host
            // is added only once.
            var newButton = Instantiate(myButton) as GameObject;
			newButton.transform.SetParent(myPanel.transform, false);
            // This assigns the field, not the loop variable of the same name. After the loop, the
            // field holds the last host listed this frame.
            this.data = data;
        }
        MasterServer.ClearHostList();
        // A new coroutine starts every frame, and RemoveAllListeners inside it keeps the button
        // bound to one listener at a time.
        StartCoroutine(SetupMenuSceneButtons());
    }

    public void GameNameButton(HostData data)
    {
        Network.Connect(data);
    }

    private IEnumerator SetupMenuSceneButtons()
    {
        yield return new WaitForSeconds(0.3f);

        GameObject connectButton = GameObject.FindGameObjectWithTag("ConnectButton");
        if (connectButton == null)
        {
            Debug.LogError("GameObject mit Tag 'ConnectButton' in der Szene nicht gefunden");
            yield break;
        }

        Button connectButtonComponent = connectButton.GetComponent<Button>();
        if (connectButtonComponent == null)
        {
            Debug.LogError("Komponente 'Button' bei GameObject mit Tag 'ConnectButton' nicht gefunden");
            yield break;
        }
        // Clearing first stops listeners from stacking. The lambda added next reads the data field
        // when the button is clicked, so it connects to whichever host was stored last.
        connectButtonComponent.onClick.RemoveAllListeners();
        // Connects to the listed host through GameNameButton(HostData).
        connectButtonComponent.onClick.AddListener(() => GameNameButton(data));
    }

    private void GameNameButton()
    {
    }
}
