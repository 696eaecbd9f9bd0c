/*
 * Serializable map entry holding a display name, a load name and a preview texture.
 */
using UnityEngine;

[System.Serializable]
public class MapSetting 
{
    public string mapName;
    public string mapLoadName;
    public Texture mapLoadTexture;
}
