using UnityEngine;
using UnityEngine.UI;

public class GenerateGameName : MonoBehaviour {
	
	private InputField input;

	// Use this for initialization
	void Start () {
		input = GameObject.FindGameObjectWithTag ("InputField").GetComponent<InputField> ();

		// The integer overload of Random.Range excludes its max, so a is A to Z and number is 0
		// to 99.
		char a = (char)Random.Range (0x41, 0x5B);
		int number = Random.Range (0, 100);
		input.text = "Game" + a + number;
	}
}
