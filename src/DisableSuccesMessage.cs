/*
 * Hides the attached Canvas three seconds after the object starts, while leaving the GameObject
 * itself active.
 */
using UnityEngine;
using System.Collections;

public class DisableSuccesMessage : MonoBehaviour {

	private IEnumerator disableMessageAfter3Seconds()
	{
		yield return new WaitForSeconds (3);
		this.gameObject.GetComponent<Canvas> ().enabled = false;
	}

	// Use this for initialization
	void Start () {
		StartCoroutine (disableMessageAfter3Seconds());
	}
}
