/*
 * Camera modes the combat scene switches between: following the player, the first focus on an
 * object, and focus on an object.
 */
public enum EW_CAMERA_TYPE
{
    NORMAL = 0,
    INIT_FOCUS_OBJ,
    FOCUS_OBJ,
}
