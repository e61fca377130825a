/*
 * Routes debug messages by category. Errors always go to Debug.LogError. Other messages appear
 * only if their category's static flag is true and the build is a debug build or
 * AppManager._isStageBuild is set.
 */
using UnityEngine;

public enum LOG_TYPE
{
    CombatController,
    EnemyManager,
    EnemyDataManager,
    LevelManager,
    MapManager,
    AllInput,
    GameManager,
    NetworkDebug,
    Flurry,
    MobileAppTracking,
    StoreData,
    GiftData,
    PushData,
    IAPPurchasedData,
    LevelProgress,
    Normal
}
public class Logger : MonoBehaviour
{
    /// <summary>
    /// Category switches are set in code and never changed at run time here; only PushData,
    /// IAPPurchasedData and Normal are on.
    /// </summary>
    static bool CombatControllerFlag = false;
    static bool EnemyManagerFlag = false;
    static bool EnemyDataManagerFlag = false;
    static bool LevelManagerFlag = false;
    static bool MapManagerFlag = false;
    static bool AllInputFlag = false;
    static bool GameManagerFlag = false;
    static bool NetworkFlag = false;
    static bool FlurryFlag = false;
    static bool MobileAppTrackingFlag = false;
    static bool StoreDataFlg = false;
    static bool GiftDataFlg = false;
    static bool PushDataFlg = true;
    static bool IAPPurchasedDataFlg = true;
    static bool NormalFlag = true;

    public static void logError(LOG_TYPE type, object message)
    {
        log(type, message, true);
    }
    public static void log(LOG_TYPE type, object message)
    {
        log(type, message, false);
    }

    /// <summary>
    /// With isError true, both the category check and the build check are skipped. Messages are
    /// written as "&lt;Type&gt;: message"; for example log(AllInput, "True ATTACK") prints nothing
    /// because AllInputFlag is false.
    /// </summary>
    public static void log(LOG_TYPE type, object message, bool isError)
    {
        if (isError)
        {
            Debug.LogError("<" + type + ">: " + message);
            return;
        }
        if (type == LOG_TYPE.CombatController && !CombatControllerFlag)
        {
            return;
        }
        if (type == LOG_TYPE.EnemyManager && !EnemyManagerFlag)
        {
            return;
        }
        if (type == LOG_TYPE.EnemyDataManager && !EnemyDataManagerFlag)
        {
            return;
        }
        if (type == LOG_TYPE.LevelManager && !LevelManagerFlag)
        {
            return;
        }
        if (type == LOG_TYPE.MapManager && !MapManagerFlag)
        {
            return;
        }
        if (type == LOG_TYPE.AllInput && !AllInputFlag)
        {
            return;
        }
        if (type == LOG_TYPE.GameManager && !GameManagerFlag)
        {
            return;
        }
        if (type == LOG_TYPE.NetworkDebug && !NetworkFlag)
        {
            return;
        }
        if (type == LOG_TYPE.Flurry && !FlurryFlag)
        {
            return;
        }
        if (type == LOG_TYPE.Normal && !NormalFlag)
        {
            return;
        }

        if (type == LOG_TYPE.MobileAppTracking && !MobileAppTrackingFlag)
        {
            return;
        }
        if (type == LOG_TYPE.StoreData && !StoreDataFlg)
        {
            return;
        }
        if (type == LOG_TYPE.GiftData && !GiftDataFlg)
        {
            return;
        }
        if (type == LOG_TYPE.PushData && !PushDataFlg)
        {
            return;
        }
        if (type == LOG_TYPE.IAPPurchasedData && !IAPPurchasedDataFlg)
        {
            return;
        }
        // Even when a category is enabled, nothing is printed in a non-debug build unless
        // AppManager._isStageBuild is set.
        if (UnityEngine.Debug.isDebugBuild || AppManager._isStageBuild)
        {
            Debug.Log("<" + type + ">: " + message);
        }
    }
}
