/*
 * Serializable record of a network player, whether that player is alive, and a display name.
 */
using UnityEngine;

[System.Serializable]
public class MPPlayer 
{
    public NetworkPlayer PlayerNetwork;
    public bool PlayerIsAlive;

    public string playerName = string.Empty;
}
