/*
 * One map a level plays on: its id and the scene that is loaded for it.
 */
using System;

[Serializable]
public class MapData
{
    public string _mapId;
    public string _sceneId;
}
