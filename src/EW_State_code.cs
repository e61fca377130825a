/*
 * One row of a unit's animation-code table: the viewer codes of the clips a state can play,
 * indexed by the state's current animation column.
 */
[System.Serializable]
public struct EW_State_code
{
    public int[] code;
}
