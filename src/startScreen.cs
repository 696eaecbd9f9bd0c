/*
 * Shows this object's GUITexture image for two seconds, swaps in secondTexture, then after three
 * more seconds loads the next scene.
 */
using UnityEngine;
using System.Collections;

public class startScreen : MonoBehaviour {

	private GUITexture currentStartScreen;
	public Texture2D secondTexture; 
	// Use this for initialization
	IEnumerator Start () {
		currentStartScreen = this.GetComponent<GUITexture>();


		yield return new WaitForSeconds(2);
		currentStartScreen.texture = secondTexture;


		yield return new WaitForSeconds(3);
		// Loads by build index, so this opens whichever scene is second in the build settings.
		Application.LoadLevel(1);
	}
}
