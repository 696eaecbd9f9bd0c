/*
 * When this object becomes the local player, enables its character controller, its
 * PlayerControllerScript and both cameras, and does this only on the owning client.
 */
using UnityEngine;
using UnityEngine.Networking;

[RequireComponent(typeof(NetworkTransform))]
public class Player_NetworkSetup : NetworkBehaviour {

	[SerializeField]
	private Camera myCameraLeft;

	[SerializeField]
	private Camera myCameraRight;

	public CharacterController cc;

	public override void OnStartLocalPlayer()
	{
		base.OnStartLocalPlayer();
		// enable camera
		cc.GetComponent<CharacterController>().enabled = true;
		GetComponent<PlayerControllerScript>().enabled = true;
		myCameraLeft.enabled = true;
		myCameraRight.enabled = true;
	}
}
