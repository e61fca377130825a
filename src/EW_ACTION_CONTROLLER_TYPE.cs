/*
 * Kinds of controller compared with an ActionController's ObjectType; a warrior is a player.
 */
public static class EW_ACTION_CONTROLLER_TYPE
{
    public const EW_OBJECT_TYPE TYPE_WARRIOR = EW_OBJECT_TYPE.OBJ_PLAYER;
}
