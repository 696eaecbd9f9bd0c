using UnityEngine;

public class Laserpointer : MonoBehaviour {

	void Update () {
		LineRenderer lineRenderer = GetComponent<LineRenderer> ();
		// Positions are local, so the beam runs along this object's forward z axis.
		lineRenderer.useWorldSpace = false;

		// Unity gives two Vertices a line needs, so we set it to two here. If we want to add a new line we need to add a new line renderer first:
		lineRenderer.SetVertexCount (2);
		lineRenderer.SetWidth (0.2f, 0.0f);

		RaycastHit hit;
		// Raycast with no maximum distance. When nothing is hit, hit.collider is null.
		Physics.Raycast(transform.position, transform.forward, out hit);

		if (hit.collider) {
			// 5000 is just the maximum possible length of the beam here
			lineRenderer.SetPosition(1, new Vector3(0,0, hit.distance));
		} else {
			lineRenderer.SetPosition(1, new Vector3 (0, 0, 5000));
		}
	}
}
