using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Discovery for the multiplayer menu: it readies itself on Awake, so that the menu's
/// StartAsServer and StartAsClient calls work.
/// </summary>
public class NetDiscovery : NetworkDiscovery {

	void Awake () {
		Initialize ();
	}
}
