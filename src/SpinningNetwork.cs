/*
 * Rotates this object each frame by (pitch, yaw, roll) times spinningSpeed times deltaTime, so yaw
 * 90 with speed 2 turns 180 degrees per second.
 */
using UnityEngine;
using UnityEngine.Networking;

public class SpinningNetwork : NetworkBehaviour {
	public float spinningSpeed;
	public float yawDegree;
	public float pitchDegree;
	public float rollDegree;
	private Vector3 rotationDirection;
	// Update is called once per frame
	void Update () {
		rotationDirection = new Vector3 (pitchDegree, yawDegree, rollDegree) * Time.deltaTime * spinningSpeed;
		transform.Rotate (rotationDirection);
	}
}
