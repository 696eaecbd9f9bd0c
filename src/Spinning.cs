using UnityEngine;

// Makes an object spin around its axi.
public class Spinning : MonoBehaviour {
    public float spinningSpeed;
    public float yawDegree;
    public float pitchDegree;
    public float rollDegree;

    private Vector3 rotationDirection;

    // Update is called once per frame
    void Update () {
        // Angles are scaled by deltaTime, so each value is degrees per second times spinningSpeed;
        // for example pitch 90 with speed 2 gives 180 degrees per second.
        rotationDirection = new Vector3(pitchDegree, yawDegree, rollDegree) * Time.deltaTime * spinningSpeed;
        this.transform.Rotate(rotationDirection);
    }
}
