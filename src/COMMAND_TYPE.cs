/*
 * Commands an AI gives its unit, as a player would with the stick and the buttons.
 */
public enum COMMAND_TYPE
{
    STICK_PRESS = 0,
    STICK_RELEASE,
    KEY_PRESS,
}
