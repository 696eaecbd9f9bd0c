using UnityEngine;
using System.Collections;

// Script is used to enable the GUI after 5 seconds

public class EnableGUI : MonoBehaviour {

	private IEnumerator enableGUIAfter5Seconds()
	{
		yield return new WaitForSeconds (5.1f);
		this.gameObject.GetComponent<Canvas> ().enabled = true;
	}

	void Start () {

		// Save the current position also to a variable
		float xPos = this.gameObject.transform.position.x;
		float zPos = this.gameObject.transform.position.z;

		// Takes the number after the first "_" in the scene name, so "level_3" gives 3. A name
		// with non-digits there throws FormatException.
		int levelNum = int.Parse(Application.loadedLevelName.Substring(Application.loadedLevelName.IndexOf("_") + 1));

		if (levelNum == 1) {
			this.gameObject.transform.position = new Vector3(xPos, 1.37f, zPos);
		} else {
			// Set the position slightly up, so it does not get in the middle of the wall
			this.gameObject.transform.position = new Vector3(xPos, 1.61f, zPos);
		}

		// The Canvas starts hidden and is shown again after 5.1 seconds.
		GetComponent<Canvas> ().enabled = false;
		StartCoroutine (enableGUIAfter5Seconds ());
	}
}
