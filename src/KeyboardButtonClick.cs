/*
 * Handles on-screen keyboard presses by button name or tag. Backspace and letter keys edit the
 * name field, and Enter hands the name to the Highscore script on the scoreboard. Tagged buttons
 * load the next level or quit.
 */
using UnityEngine;
using UnityEngine.UI;


public class KeyboardButtonClick : MonoBehaviour {

	// Update Text Field
	public InputField nameInput;
	public GameObject scoreboard;
	private GameObject highscoreEnter;

	public void updateTextField(GameObject kb_button)
	{
		UnityEngine.Debug.Log(kb_button.name + 	" was pressed!");
		if (kb_button.name == "Backspace") {
			if (nameInput.text.Length >= 1){
				nameInput.text = nameInput.text.Substring(0, nameInput.text.Length -1);
			}	
		}

		// Call Highscore Script and send the name and time of the current player
		else if (kb_button.name == "Enter") {
			if (nameInput.text.Length == 0) {
				return;
			} else {
			Highscore hs = scoreboard.GetComponent<Highscore>();
			hs.setName(nameInput.text);
			hs.writeDBEntry();

			// Removes the object tagged HighscoreEnter that Start looked up.
			Destroy(highscoreEnter);
			}
		}

		else if (kb_button.tag == "NextLevel") {
			UnityEngine.Debug.Log("Next Level");
			
			int nextLevel;
			if (LastLevel.getLastLevel() == null) {
				nextLevel = 1;
			}

			else {
			// Get the Level Number from the level string (and add 1)
			int currentLevel = int.Parse(LastLevel.getLastLevel().Substring(LastLevel.getLastLevel().IndexOf("_") + 1)); 
			nextLevel = currentLevel + 1;
			}

			// For example, a last level of "level_10" gives 11, so the main menu loads, and with
			// no recorded level, level_1 starts.
			if (nextLevel == 11) {
				Application.LoadLevel("MainMenu");
			}
			else {
				Application.LoadLevel("level_" + nextLevel.ToString());
			}
		}

		else if (kb_button.tag == "EndButton") {
			UnityEngine.Debug.Log("END!");
			Application.Quit();
		}

		else {
			// Letter keys append their button name, and with single-character names this caps the
			// entry at 11 characters.
			if (nameInput.text.Length < 11) {
				nameInput.text += kb_button.name;
			}
		}


	}

	// Use this for initialization
	void Start () {
		highscoreEnter = GameObject.FindGameObjectWithTag("HighscoreEnter");	
	}
}
