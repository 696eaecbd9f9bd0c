/*
 * Holds the last level name and a time in hours, minutes and seconds as static fields, with a
 * static setter and getter for each. Because the fields are static, the values outlive this object
 * and any scene change.
 */
using UnityEngine;
using UnityEngine.Networking;

public class LastLevelNetwork : NetworkBehaviour
{
    private static string lastLevel;
    private static int lastHours;
    private static int lastMins;
    private static int lastSecs;

    public static void setLastLevel(string level)
    {
        lastLevel = level;
    }

    public static string getLastLevel()
    {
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

    void Start()
    {
        // Records the name of the currently loaded scene through LastLevel's setter rather than
        // through this class's own static field.
        LastLevel.setLastLevel(Application.loadedLevelName);
    }
}
