/*
 * Shows and stores per-level best times in a local SQLite file. Start finds the two scoreboard
 * Text fields and works out the level number and run time from LastLevel. On first run it creates
 * the database file and table. It then opens the connection kept in dbconn and dbcmd, counts and
 * lists the ten fastest entries for the level, and activates highscoreEnter when the time
 * qualifies. Later, setName and writeDBEntry insert a row through the same shared command and
 * redraw the board, and OnApplicationQuit releases the command and the connection.
 */
using UnityEngine;
using Mono.Data.SqliteClient;
using System.Data;
using System;
using UnityEngine.UI;
using System.IO;
using UnityEngine.Networking;

public class HighscoreNetwork : NetworkBehaviour
{
    /// <summary>
    /// Sets the size of the board. The list query returns at most this many rows, and any time
    /// qualifies while fewer entries than this are stored.
    /// </summary>
    private const int MAX_ENTRIES = 10;

    UnityEngine.UI.Text nameText;
    UnityEngine.UI.Text timeText;
    public GameObject highscoreEnter;

    string dbPath;
    IDbConnection dbconn;
    IDataReader reader;
    IDbCommand dbcmd;

    string name;
    LastLevel lastlevel;
    int currentLevel;
    int dbEntries;
    /// <summary>
    /// The last_* fields hold the time of the last row read by printAllEntries, and current* hold
    /// this run's time. As SyncVars they are sent from the server to clients.
    /// </summary>
    [SyncVar] int last_hours;
    [SyncVar] int last_minutes;
    [SyncVar] int last_seconds;
    [SyncVar] int currentHours;
    [SyncVar] int currentMins;
    [SyncVar] int currentSecs;

    public void setName(string name)
    {
        this.name = name;
    }

    /// <summary>
    /// Pads each part to at least two digits: (5, 7, 30) gives "05:07:30", and (12, 0, 9) gives
    /// "12:00:09".
    /// </summary>
    string buildTime(int hours, int minutes, int seconds)
    {
        string timeString = string.Empty;

        if (hours < 10)
        {
            timeString = timeString + "0";
        }
        timeString = timeString + hours + ":";

        if (minutes < 10)
        {
            timeString = timeString + "0";
        }

        timeString = timeString + minutes + ":";

        if (seconds < 10)
        {
            timeString = timeString + "0";
        }

        timeString = timeString + seconds;
        return timeString;
    }

    // bool a < b
    bool AearlierThanB(int hour_a, int min_a, int sec_a, int hour_b, int min_b, int sec_b)
    {
        // Converts each time to fractional hours. For example, 1 h 30 min 0 s becomes 1.5, and 1 h
        // 29 min 60 s is also 1.5, so the two compare as equal rather than earlier.
        double a = (float)hour_a + ((float)min_a / 60) + ((float)sec_a / 3600);
        double b = (float)hour_b + ((float)min_b / 60) + ((float)sec_b / 3600);

        return a < b;
    }

    // Returns true if database was found and connection successful
    bool ConnectDB()
    {
        try
        {
            dbconn = new SqliteConnection("URI=file:" + dbPath);
            dbconn.Open();
            dbcmd = dbconn.CreateCommand();
        }
        catch (Exception e)
        {
            Debug.Log(e);
            return false;
        }

        return true;
    }

    // Returns true if table was successfully created
    bool CreateTable()
    {
        string createHighscoreTable;
        // The table has an autoincrement ID, Name, Hour, Min and Sec (each defaulting to 0) and a
        // required Level, so one table holds the boards of all levels.
        createHighscoreTable = "CREATE TABLE \"highscore\" (`ID`\tINTEGER PRIMARY KEY AUTOINCREMENT, `Name`\tTEXT,`Hour`\tINTEGER NOT NULL DEFAULT 00,`Min`\tINTEGER NOT NULL DEFAULT 00,`Sec`\tINTEGER NOT NULL DEFAULT 00,`Level`\tINTEGER NOT NULL)";

        // This connection serves only the table creation and is closed below.
        dbconn = new SqliteConnection("URI=file:" + dbPath);
        dbconn.Open();

        try
        {
            dbcmd = dbconn.CreateCommand();
            dbcmd.CommandText = createHighscoreTable;
            reader = dbcmd.ExecuteReader();
            // ConnectDB opens the connection that is used from here on.
            reader.Close();
            dbconn.Close();
        }
        catch (Exception e)
        {
            Debug.Log(e);
            return false;
        }
        return true;
    }

    public void writeDBEntry()
    {
        // The name is bound as the parameter :name, while the numbers are concatenated into the
        // text. Parameters.Clear afterwards keeps the parameter from staying on the shared dbcmd
        // for later queries, and dbcmd must already exist from Start.
        string query = "INSERT INTO highscore (Name,Hour,Min,Sec,Level) VALUES (:name," + currentHours + "," + currentMins + "," + currentSecs + "," + currentLevel + ")";

        dbcmd.CommandText = query;
        IDbDataParameter nameParameter = dbcmd.CreateParameter();
        nameParameter.ParameterName = ":name";
        nameParameter.Value = name;
        dbcmd.Parameters.Add(nameParameter);
        Debug.Log(dbcmd.CommandText);
        int returnStatus = dbcmd.ExecuteNonQuery();
        dbcmd.Parameters.Clear();
        Debug.Log("Insert returned: " + returnStatus);

        printAllEntries();
    }

    void countDBEntries()
    {
        // Counts every stored entry for the level, not just the ten shown.
        string query = "SELECT COUNT(*) FROM highscore WHERE Level = " + currentLevel;

        dbcmd.CommandText = query;
        reader = dbcmd.ExecuteReader();
        reader.Read();
        dbEntries = reader.GetInt16(0);
        Debug.Log(dbEntries + " Entries found in the DB!");
        reader.Close();
        reader = null;
    }

    void printAllEntries()
    {
        // Build the Query for the current level
        string query = "SELECT Name, Hour, Min, Sec FROM highscore " +
            " WHERE Level = " + currentLevel +
            " ORDER BY Hour, Min, Sec LIMIT " + MAX_ENTRIES;

        dbcmd.CommandText = query;
        reader = dbcmd.ExecuteReader();

        // Set the text back to the Default
        nameText.text = "Name";
        timeText.text = "Time";

        // Rows arrive fastest first and are appended on new lines below the headers. Because
        // last_* are overwritten for each row, they afterwards hold the slowest listed time, which
        // is tenth place when the board is full. With no rows they keep their earlier values.
        while (reader.Read())
        {
            string entryName = reader.GetString(0);
            last_hours = reader.GetInt16(1);
            last_minutes = reader.GetInt16(2);
            last_seconds = reader.GetInt16(3);
            string entryTime = buildTime(last_hours, last_minutes, last_seconds);

            nameText.text += ("\n" + entryName);
            timeText.text += ("\n" + entryTime);
        }
        reader.Close();
        reader = null;
    }

    void Start()
    {
        nameText = GameObject.FindGameObjectWithTag("ScoreBoardName").GetComponent<UnityEngine.UI.Text>();
        timeText = GameObject.FindGameObjectWithTag("ScoreBoardTime").GetComponent<UnityEngine.UI.Text>();

        // path to the db
        dbPath = Application.persistentDataPath + "/highscore.s3db";
        // The name stays empty until setName is called. The level number below is the text after
        // the first underscore of the last level name, so "level_3" yields 3. A name without an
        // underscore gives IndexOf -1, so the whole name is parsed.
        name = string.Empty;

        // check for current level. like level_1
        if (LastLevel.getLastLevel() == null)
        {
            // levels have no numberings yet. default is set to 1
            currentLevel = 1;
        }
        else
        {
            // splits string "level_1" at the "_" and gets next index integer
            currentLevel = int.Parse(LastLevel.getLastLevel().Substring(LastLevel.getLastLevel().IndexOf("_") + 1));
        }

        // get time from the previous level, after the was won or generate a random time
        if (LastLevel.getLastHours() == 0 && LastLevel.getLastMins() == 0 && LastLevel.getLastSecs() == 0)
        {
            // Random.Range on ints excludes its upper bound, so hours fall in 1–22, minutes in
            // 1–19 and seconds in 0–58.
            currentHours = UnityEngine.Random.Range(1, 23);
            currentMins = UnityEngine.Random.Range(1, 20);
            currentSecs = UnityEngine.Random.Range(0, 59);
        }
        else
        {
            currentHours = LastLevel.getLastHours();
            currentMins = LastLevel.getLastMins();
            currentSecs = LastLevel.getLastSecs();
        }

        Debug.Log("Hours: " + currentHours + " Mins: " + currentMins + " Secs: " + currentSecs);

        // just for debug
        Debug.Log("Path: " + dbPath);
        Debug.Log("Operating System: " + Environment.OSVersion.ToString());

        // handles .s3db file and table creation if neccessary
        if (File.Exists(dbPath))
        {
            // The result is only logged; counting and listing run next either way.
            if (ConnectDB())
            {
                Debug.Log("Succesfully connected to the DB!");
            }

            // printAllEntries must run before the check below, because it fills last_* with the
            // slowest listed time. The check passes when fewer than MAX_ENTRIES are stored or when
            // the current time is earlier than that slowest time.
            countDBEntries();
            printAllEntries();

            // check if highscore table has less than 10 entries OR achieved time is better than the 10th place
            if (dbEntries < MAX_ENTRIES || AearlierThanB(currentHours, currentMins, currentSecs, last_hours, last_minutes, last_seconds))
            {
                highscoreEnter.SetActive(true);
            }
        }
        // File does not exist
        else
        {
            // create it
            Debug.Log("File does not exist! Creating it now!");
            // File.Create returns an open stream. Disposing it at once releases the empty file so
            // SQLite can open it.
            using (File.Create(dbPath))
            {

            }

            // Now create the Table
            if (CreateTable())
            {
                Debug.Log("Table 'highscore' successfuly created!");
            }

            if (ConnectDB())
            {
                Debug.Log("Succesfully connected to the DB!");
            }

            countDBEntries();
            printAllEntries();

            // A new database has no entries, so any time qualifies.
            highscoreEnter.SetActive(true);
        }
    }

    // Kill connection to the database when quitting (editor or standalone build)
    void OnApplicationQuit()
    {
        // Releases the shared command before closing the connection it belongs to.
        dbcmd.Dispose();
        dbcmd = null;
        dbconn.Close();
        dbconn = null;
    }
}
