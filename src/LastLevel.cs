/*
 * Keeps the name of the last loaded scene and a time in hours, minutes and seconds in static
 * fields, so they outlive scene loads. Start records the current scene's name whenever an object
 * with this script starts.
 */
using UnityEngine;

public class LastLevel : MonoBehaviour {
	private static string lastLevel;
	private static int lastHours;
	private static int lastMins;
	private static int lastSecs;


	public static void setLastLevel(string level) {
		lastLevel = level;
	}

	public static string getLastLevel() {
		return lastLevel;
	}

	public static void setLastHours(int hours)
	{
		lastHours = hours;
	}

	public static int getLastHours() 
	{
		return lastHours;
	}

	public static void setLastMins(int mins)
	{
		lastMins = mins;
	}

	public static int getLastMins() 
	{
		return lastMins;
	}


	public static void setLastSecs(int secs)
	{
		lastSecs = secs;
	}

	public static int getLastSecs() 
	{
		return lastSecs;
	}


	void Start () {
		setLastLevel(Application.loadedLevelName);
	}

}
