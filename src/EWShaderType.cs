/*
 * Material looks an actor can be switched to: its normal one, burning, and dead (fading out).
 */
public enum EWShaderType
{
    EWShaderType_Default = 0,
    EWShaderType_OnFire,
    EWShaderType_Dead,
}
