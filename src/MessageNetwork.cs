/*
 * Shows text messages raised by the scene's info panel in this object's UI Text. On Awake it finds
 * the object tagged InfoPanel, subscribes UpdateMessageText to its OnShowMessage event, and clears
 * the text. Each event then replaces the text. Its network serialization hooks write and read no
 * state.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

//-- Provides a mechanism for displaying some simple information text messages inside the game.
public class MessageNetwork : NetworkBehaviour 
{
	
	private Text infoText;
	
	
	//------------------------------------------------------------------------------------------------------------
	//- Awake

	private void Awake()
	{
		// -- subscribe to the events sent from the info panel script
		this.SubscribeToEvents();
		
		this.infoText = this.GetComponent<Text>();
		
		if (this.infoText == null)
			Debug.LogError("Text Komponente auf aktuellem GameObject nicht gefunden");
		
		// Stays empty until the first message arrives.
		this.infoText.text = string.Empty;
	}
	
	//------------------------------------------------------------------------------------------------------------
	//- SubscribeToEvents
	
	private void SubscribeToEvents()
	{
		// If either lookup fails, an error is logged and the component stays unsubscribed, so it
		// never shows messages.
		GameObject infoPanel = GameObject.FindGameObjectWithTag("InfoPanel");
		if (infoPanel == null)
		{
			Debug.LogError("GameObject mit Tag 'InfoPanel' in der Szene nicht gefunden");
			return;			
		}		
		
		InfoPanelNetwork infoPanelScript = infoPanel.GetComponent<InfoPanelNetwork>();
		if (infoPanelScript == null)
		{
			Debug.LogError("Script 'InfoPanel' bei GameObject mit Tag 'InfoPanel' nicht gefunden");
			return;			
		}
		
		// --  subscribe to the event
		infoPanelScript.OnShowMessage += new InfoPanelNetwork.OnShowMessageEvent(UpdateMessageText);
	}
	
	//------------------------------------------------------------------------------------------------------------
	//- UpdateMessageText
	
	private void UpdateMessageText(string message)
	{
		// Each message replaces the previous text.
		infoText.text = message;
	}
	
	private void UNetVersion()
	{		
	}

    /// <summary>
    /// Returning false reports that nothing was written; OnDeserialize likewise reads nothing, so
    /// this component syncs no state.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        return false;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
    }
}
