/*
 * The level being played: its row, its endless growth row (null outside endless levels) and
 * how many loops the endless floor adds.
 */
public class CurrentLvlData
{
    private LevelData _currentLevelData;
    private EndlessData _currentEndlessData;
    private int _currentLoopCount;

    public LevelData CurrentLevelData
    {
        get { return _currentLevelData; }
        set { _currentLevelData = value; }
    }

    public EndlessData CurrentEndlessData
    {
        get { return _currentEndlessData; }
        set { _currentEndlessData = value; }
    }

    public int CurrentLoopCount
    {
        get { return _currentLoopCount; }
        set { _currentLoopCount = value; }
    }
}
