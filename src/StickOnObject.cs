using UnityEngine;

// Script for objects to stick on/follow other objects
public class StickOnObject : MonoBehaviour {

    public Transform objectToStickOn;

    public bool yawWithObject;
    public bool rollWithObject;
    public bool pitchWithObject;

    public bool keepOwnPositionX;
    public bool keepOwnPositionY;
    public bool keepOwnPositionZ;

    private Vector3 movementVector;
    private Vector3 rotationVector;

	// Use this for initialization
	void Start () {
        movementVector = Vector3.zero;
        rotationVector = Vector3.zero;
    }
	
	// Update is called once per frame
	void Update () {
        GenerateMovementVector();
        GenerateRotationVector();

        Move();
        Rotate();
    }

    // Determines which axis will be left unchanged
    // (own position will be used on idle) or
    // will be changed to get the new position
    private void GenerateMovementVector() {
        movementVector.y = keepOwnPositionY ? this.transform.position.y : objectToStickOn.position.y;
        movementVector.x = keepOwnPositionX ? this.transform.position.x : objectToStickOn.position.x;
        movementVector.z = keepOwnPositionZ ? this.transform.position.z : objectToStickOn.position.z;
    }

    // Determines which axis will be left unchanged
    // (own rotation will be used on idle) or
    // will be changed to get the new rotation
    private void GenerateRotationVector() {
        // Works with local Euler angles, so when either object has a rotated parent the copied
        // axes are relative to that parent.
        rotationVector.y = yawWithObject ? objectToStickOn.localEulerAngles.y : this.transform.localEulerAngles.y;
        rotationVector.x = pitchWithObject ? objectToStickOn.localEulerAngles.x : this.transform.localEulerAngles.x;
        rotationVector.z = rollWithObject ? objectToStickOn.localEulerAngles.z : this.transform.localEulerAngles.z;
    }

    private void Move() {
        // Throws every frame if objectToStickOn is not assigned.
        this.transform.position = movementVector;
    }

    private void Rotate() {
        this.transform.localEulerAngles = rotationVector;
    }
}
