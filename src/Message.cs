/*
 * Shows the latest message from the scene's InfoPanel in this object's Text. Awake subscribes
 * UpdateMessageText to InfoPanel's OnShowMessage and clears the text; each raised message then
 * replaces the displayed string.
 */
using UnityEngine;
using UnityEngine.UI;

public class Message : MonoBehaviour {

    private Text infoText;

    void Awake()
    {
        // Subscribing happens before the Text is cached, so infoText is set before any message can
        // arrive after Awake.
        SubscribeToEvents();
        infoText = GetComponent<Text>();
        if (infoText == null)
        {
            Debug.LogError("Text Komponente auf aktuellem GameObject nicht gefunden");
        }

        infoText.text = string.Empty;
    }

    private void SubscribeToEvents()
    {
        GameObject infoPanelGameObject = GameObject.FindGameObjectWithTag("InfoPanel");
        if (infoPanelGameObject == null)
        {
            Debug.LogError("GameObject mit Tag 'InfoPanel' in der Szene nicht gefunden");
            return;
        }

        InfoPanel infoPanelScript = infoPanelGameObject.GetComponent<InfoPanel>();
        if (infoPanelScript == null)
        {
            Debug.LogError("Script 'InfoPanel' bei GameObject mit Tag 'InfoPanel' nicht gefunden");
            return;
        }
        
        infoPanelScript.OnShowMessage += UpdateMessageText;
    }

    private void UpdateMessageText(string message)
    {
        infoText.text = message;
    }
}
