/*
 * Stops network message processing and loads a multiplayer scene on connecting, and destroys a
 * disconnecting connection's players on the server.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class NetManager : NetworkManager
{
	void OnConnectedToServer()
	{
		Network.isMessageQueueRunning = false;
		Application.LoadLevel("multiplayer_1");
	}

	public override void OnServerDisconnect(NetworkConnection conn)
	{
		NetworkServer.DestroyPlayersForConnection(conn);
	}
}
