/// <summary>
/// Pairs a level's data with the map data used for one combat.
/// </summary>
public class CombatConfig
{
    public LevelData _level;
    public MapData[] _map;
}
