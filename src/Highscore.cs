using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Data;
using Mono.Data.SqliteClient;


public class Highscore : MonoBehaviour
{
	private const int MAX_ENTRIES = 10;

	private Text nameText; // Reference to the Text component that should hold the player's name
	private Text timeText; // Reference to the Text component that holds the player's time

	public GameObject highscoreEnter;

	private string dbPath;
	private IDbConnection dbConn; // Holding the SQLite Database Connection
	private IDataReader reader;
	private IDbCommand dbcmd;
	private string name;
	private LastLevel lastlevel;

	// We need these variables for placing the score in the correct order in the database
	private int currentLevel;
	/// <summary>
	/// Counts rows for the current level only.
	/// </summary>
	private int dbEntries; // Holding the Entries total in the database
	/// <summary>
	/// After printAllEntries, these hold the last row printed, which is the slowest of the listed
	/// times.
	/// </summary>
	private int last_hours;
	private int last_minutes;
	private int last_seconds;
	private int currentHours;
	private int currentMins;
	private int currentSecs;


	public void setName(string name)
	{
		this.name = name;
	}

	// Build a string containing the elapsed time, so we can directly display it on the UI
	private string buildTime(int hours, int minutes, int seconds)
	{
		string time = string.Empty;
		if (hours < 10) {
			time += "0";
		}
		time += hours + ":";

		if (minutes < 10) {
			time += "0";
		}
		time += minutes + ":";

		if (seconds < 10) {
			time += "0";
		}
		time += seconds;

		return time;
	}

	/*
	 * Compare player a with player b.
	 * Returns true if time a is faster than b
	*/
	private bool AearlierThanB(int hour_a, int min_a, int sec_a, int hour_b, int min_b, int sec_b)
	{
		// The sum is in hours: 1:30:00 gives 1.5. Only the order of the two values matters.
		double hours_a = hour_a + min_a/60.0 + sec_a/3600.0;
		double hours_b = hour_b + min_b/60.0 + sec_b/3600.0;

		if (hours_a < hours_b){
		return true;
		} else {
		return false;
		}
	}

	// Build Connection to the DB
	private bool ConnectDB()
	{
		try{
			dbConn = new SqliteConnection("URI=file:"+dbPath);
			dbConn.Open();
			dbcmd = dbConn.CreateCommand();
		} catch (Exception e){
			UnityEngine.Debug.Log(e);
			return false;
		}
		return true;
	}

	// Create the 'Highscore' Table
	private bool CreateTable()
	{
      	string sqlQuery = "CREATE TABLE \"highscore\" (`ID`	INTEGER PRIMARY KEY AUTOINCREMENT, `Name`	TEXT,`Hour`	INTEGER NOT NULL DEFAULT 00,`Min`	INTEGER NOT NULL DEFAULT 00,`Sec`	INTEGER NOT NULL DEFAULT 00,`Level`	INTEGER NOT NULL)" ;
		dbConn = new SqliteConnection("URI=file:"+dbPath);
		dbConn.Open();
      	try{
			dbcmd = dbConn.CreateCommand();
			dbcmd.CommandText = sqlQuery;
			reader = dbcmd.ExecuteReader();
			// ConnectDB opens the connection that is used from here on.
			reader.Close();
			dbConn.Close();
		} catch (Exception e) {
			UnityEngine.Debug.Log(e);
			return false;
		}
		return true;
	}

	// Function enters the player into the Database
	public void writeDBEntry()
	{
		// Insert the name and time of the current player for the current level
   		string sqlQuery = "INSERT INTO highscore (Name,Hour,Min,Sec,Level) VALUES (:name," + currentHours.ToString() + "," + currentMins.ToString() + "," + currentSecs.ToString() + "," + currentLevel.ToString() + ")";
		dbcmd.CommandText = sqlQuery;
		dbcmd.Parameters.Clear();
		IDbDataParameter nameParam = dbcmd.CreateParameter();
		nameParam.ParameterName = ":name";
		nameParam.Value = name;
		dbcmd.Parameters.Add(nameParam);
		UnityEngine.Debug.Log(dbcmd.CommandText);
		int res = dbcmd.ExecuteNonQuery();
		// dbcmd is shared by every query, so the parameter is removed before the next one.
		dbcmd.Parameters.Clear();
      	UnityEngine.Debug.Log("Insert returned: " + res.ToString());

		   // Clean up the Highscore overlay modal here
		if (res == 1) {
			highscoreEnter.SetActive (false);
			}
			
      	// Read the highscore list again and display it
		printAllEntries();
	 }


	// We will count all the DB entries on the database
	private void countDBEntries()
	{
		string sqlQuery = "SELECT COUNT(*) FROM highscore WHERE Level = " + currentLevel.ToString();
		dbcmd.CommandText = sqlQuery;
		reader = dbcmd.ExecuteReader ();

		reader.Read ();

		dbEntries = reader.GetInt16(0);
		UnityEngine.Debug.Log(dbEntries.ToString() + " Entries found in the DB!");
		reader.Close ();
		reader = null;           
	}

	// Read all DB Entries...
	private void printAllEntries()
	{
		// Sorted ascending by time, so the fastest entry comes first and at most MAX_ENTRIES rows
		// are shown.
		string sqlQuery = "SELECT Name, Hour, Min, Sec FROM highscore  WHERE Level = " + currentLevel.ToString() + " ORDER BY Hour, Min, Sec LIMIT " + MAX_ENTRIES.ToString();
		dbcmd.CommandText = sqlQuery;
        reader = dbcmd.ExecuteReader();

		nameText.text = "Name";
		timeText.text = "Time";

		while (reader.Read()) {
			string new_name = reader.GetString(0);
			last_hours = reader.GetInt16(1);
			last_minutes = reader.GetInt16(2);
			last_seconds = reader.GetInt16(3);

			string last_time = buildTime(last_hours,last_minutes,last_seconds);
			nameText.text += "\n" + new_name;
			timeText.text += "\n" + last_time;

		}
		reader.Close ();
		reader = null;
	}
	
	// Called when the game ends and we want to enter a new score. This function shows the score list and checks if the current playing time may be entered into the DB (fewer rows than 'MAX_ENTRIES' or faster than the last listed time)
	private void Start () {

		nameText = GameObject.FindGameObjectWithTag("ScoreBoardName").GetComponent<Text> ();
		timeText = GameObject.FindGameObjectWithTag("ScoreBoardTime").GetComponent<Text> ();

		dbPath = Application.persistentDataPath + "/highscore.s3db";
		name = string.Empty;

		if (LastLevel.getLastLevel() == null) {
			currentLevel = 1;
		}

		else {
			// Get the Level Number from the level string:
			currentLevel = int.Parse(LastLevel.getLastLevel().Substring(LastLevel.getLastLevel().IndexOf("_") + 1)); 
		}

		
		// All three values are zero only when no time was recorded, for example when the app was
		// started directly from a level.
		if (LastLevel.getLastHours() == 0 && LastLevel.getLastMins() == 0 && LastLevel.getLastSecs() == 0) {
			// If we launch the App directly from the Level, there are no recorded times, therefore insert random ones here
			currentHours = UnityEngine.Random.Range(1, 23);
			currentMins = UnityEngine.Random.Range(1, 20);
			currentSecs = UnityEngine.Random.Range(0, 59);
		}

		else {
			currentHours = LastLevel.getLastHours();
			currentMins = LastLevel.getLastMins();
			currentSecs = LastLevel.getLastSecs();
		}

		UnityEngine.Debug.Log("Hours: " + currentHours + " Mins: " + currentMins + " Secs: " + currentSecs);

		
		UnityEngine.Debug.Log("Path: " + dbPath);
		UnityEngine.Debug.Log("Operating System: " + Environment.OSVersion.ToString());
		if (File.Exists(dbPath)) {
			if (ConnectDB()) {
				UnityEngine.Debug.Log("Succesfully connected to the DB!");
			}

         	// printAllEntries must run before the check below, because it fills last_hours,
         	// last_minutes and last_seconds.
         	countDBEntries();
			printAllEntries();

			// A time qualifies if the list for this level has room or it beats the slowest listed
			// time.
			if (dbEntries < MAX_ENTRIES || AearlierThanB(currentHours,currentMins,currentSecs,last_hours,last_minutes,last_seconds)) {
				// Create a 'Score' Entry Dialog
				highscoreEnter.SetActive (true);
			}
		}

		else {
			UnityEngine.Debug.Log("File does not exist! Creating it now!");
			// The using block closes the file handle before SQLite opens the file.
			using (File.Create (dbPath)) { };
			if (CreateTable()) {
				UnityEngine.Debug.Log("Table 'highscore' successfuly created!");
			}
		if (ConnectDB()) {
			UnityEngine.Debug.Log("Succesfully connected to the DB!");
		}

		countDBEntries();
		printAllEntries();
			
		// A new database has no entries, so the dialog is always shown.
		highscoreEnter.SetActive (true);
		}
		
	}

	private void OnApplicationQuit(){
		dbcmd.Dispose();
		dbcmd = null;
		dbConn.Close();
		dbConn = null;
		
	}
}
