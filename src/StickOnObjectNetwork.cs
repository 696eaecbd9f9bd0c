/*
 * Makes this object follow a target each frame: world position is copied per axis from a target
 * transform, or kept per axis when a keepOwnPosition flag is set. Each local Euler angle is taken
 * from the target when its WithObject flag is set, or kept otherwise. Both objectToStickOnLeft and
 * objectToStickOnRight are dereferenced every frame, so both must be assigned. Move and Rotate
 * write only after both vectors are fully built.
 */
using UnityEngine;
using UnityEngine.Networking;

public class StickOnObjectNetwork : NetworkBehaviour
{
	public Transform objectToStickOnLeft;
	public Transform objectToStickOnRight;
	public bool yawWithObject;
	public bool rollWithObject;
	public bool pitchWithObject;
	public bool keepOwnPositionX;
	public bool keepOwnPositionY;
	public bool keepOwnPositionZ;
	private Vector3 movementVector;
	private Vector3 rotationVector;

	private void Start ()
	{
		// Update overwrites every component of both vectors before using them.
		movementVector = Vector3.zero;
		rotationVector = Vector3.zero;
	}

	private void Update ()
	{
		GenerateMovementVector ();
		GenerateRotationVector ();
		Move ();
		Rotate ();
	}

	private void GenerateMovementVector ()
	{
		movementVector.y = keepOwnPositionY ? transform.position.y : objectToStickOnLeft.position.y;
		movementVector.x = keepOwnPositionX ? transform.position.x : objectToStickOnLeft.position.x;
		movementVector.z = keepOwnPositionZ ? transform.position.z : objectToStickOnLeft.position.z;

		movementVector.y = 0;
		movementVector.x = objectToStickOnLeft.position.x;
		movementVector.z = objectToStickOnLeft.position.z;

        // The final position takes each axis from the right target unless its keepOwnPosition
        // flag is set.
        movementVector.y = keepOwnPositionY ? transform.position.y : objectToStickOnRight.position.y;
        movementVector.x = keepOwnPositionX ? transform.position.x : objectToStickOnRight.position.x;
        movementVector.z = keepOwnPositionZ ? transform.position.z : objectToStickOnRight.position.z;

    }

	private void GenerateRotationVector ()
	{
		rotationVector.y = yawWithObject ? objectToStickOnLeft.localEulerAngles.y : transform.localEulerAngles.y;
		rotationVector.x = pitchWithObject ? objectToStickOnLeft.localEulerAngles.x : transform.localEulerAngles.x;
		rotationVector.z = rollWithObject ? objectToStickOnLeft.localEulerAngles.z : transform.localEulerAngles.z;


        // The values written are the right target's local Euler angles; for example, with
        // yawWithObject set and a target local yaw of 30, this object's local yaw becomes 30,
        // whatever its parents are.
        rotationVector.y = yawWithObject ? objectToStickOnRight.localEulerAngles.y : transform.localEulerAngles.y;
        rotationVector.x = pitchWithObject ? objectToStickOnRight.localEulerAngles.x : transform.localEulerAngles.x;
        rotationVector.z = rollWithObject ? objectToStickOnRight.localEulerAngles.z : transform.localEulerAngles.z;
    }

	private void Move ()
	{
		// Written in world space, so this object's parent does not change where it lands.
		transform.position = movementVector;
	}

	private void Rotate ()
	{
		// Written as local angles, so the same numbers give a different world rotation if this
		// object and the target have differently rotated parents.
		transform.localEulerAngles = rotationVector;
	}
}
