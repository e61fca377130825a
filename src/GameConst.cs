/*
 * Asset holding the game's tuning values and settings: scoring and ranks, summary rewards,
 * potions and buffs, rage gain, revive damage, hurt flash colours, the dash dumping curves,
 * inventory size, multiplayer servers and lobby limits, the download, gift and push URLs, the
 * recommended offers, the upgrade sale and the double-coin buff windows ("yyyy,M,d,H,m,s" text).
 */
using UnityEngine;

/// <summary>
/// Unity stores each public field of this ScriptableObject in the asset by its field name, so
/// renaming a field here leaves the saved value behind and the field comes back at its default.
/// </summary>
public class GameConst : ScriptableObject
{
    // Scoring
    public float GSFullTimeScore;
    public int GSPerSecond;
    public int GSPerComboIncrease;
    public int GSMaxComboCount;
    public int GSPerHitReduce;
    /// <summary>
    /// These are five grade standards, beside six rank labels and five summary money ranks below.
    /// Nothing here ties the groups together or keeps the standards ordered, so the asset values
    /// have to be set consistently.
    /// </summary>
    public float GS_SSS_STANDARD;
    public float GS_SS_STANDARD;
    public float GS_S_STANDARD;
    public float GS_A_STANDARD;
    public float GS_B_STANDARD;
    public string GS_RANK_1;
    public string GS_RANK_2;
    public string GS_RANK_3;
    public string GS_RANK_4;
    public string GS_RANK_5;
    public string GS_RANK_6;
    public int SUMMARY_AWARD_MONEY_RANK_S;
    public int SUMMARY_AWARD_MONEY_RANK_A;
    public int SUMMARY_AWARD_MONEY_RANK_B;
    public int SUMMARY_AWARD_MONEY_RANK_C;
    public int SUMMARY_AWARD_MONEY_RANK_D;

    // Combat
    public float HpPotionPercent;
    public float RagePotionPercent;
    public int MAX_HP_POTION_COUNT;
    public float AttackBuffEffect;
    public int AttackBuffPrice;
    public float DefendBuffEffect;
    public int DefendBuffPrice;
    public float DefenseCost;
    public bool StartDefenseFromRelease;
    public float MPGetWhenAttack;
    public float MPGetWhenHurt;
    public float MPMaxForPlayer;
    public float ReviveDamage;
    public float ReviveDamageForAutoRevive;
    public float ReviveDamageForDragon;
    public float FancyHatHpRecoverPercent;
    public float InWebSpeed;
    public float InWebTime;
    public float HurtFlashTime;
    /// <summary>
    /// Colour fields are saved as RGBA floats in the asset, so the alpha set in the inspector is
    /// stored with each hurt flash colour.
    /// </summary>
    public Color HurtFlashColor;
    public Color HurtCriticalFlashColor;
    public Color HurtDotBloodColor;
    public Color HurtDotFireColor;
    public Color HurtDotFreezeColor;
    public Color HurtDotPoisonColor;
    public float DualDumpingSUp;
    public float DualDumpingSDown;
    public float DualDumpingSMin;
    public float DualDumpingSMinTime;
    public float HeavyDumpingSUp;
    public float HeavyDumpingSDown;
    public float HeavyDumpingSMin;
    public float HeavyDumpingSMinTime;
    public int BladeSlideEnableLevel;
    public float FovFactorForHightRes;
    public float FovFactorForLowRes;
    public int BossRushAddTimeCost;
    public float BossRushTimerHeightLimit;

    // Inventory and offers
    public int InventorySize;
    public int InventoryYellowLine;
    public int InventoryALertLine;
    public int hpPotionRecommendLine;
    public int ragePotionRecommendLine;
    public string hpRecommendStoreId;
    public string rageRecommendStoreId;
    public string RecommendIAPHcId;
    public string RecommendIAPHcId_2;
    public string RecommnedIAPScId;
    public string RecommnedIAPScId_2;
    public int PlayHavenLevel;
    public bool isGangnamPopupOn;

    // Multiplayer
    public string[] PHOTON_SERVER_ADDRESS = new string[0];
    public string[] PHOTON_SERVER_NAME_IDS = new string[0];
    public float LOBBY_REFEASH_INTERVAL;
    public int GET_RANDOM_ROOMS_COUNT;
    public bool IsMaxRoomListLimited;
    public int MAX_ROOM_LIST;
    public int MAX_GUEST_NAME_COUNT;

    // Downloads
    public string _versionUrl;
    /// <summary>
    /// A separate switch beside the URL, so the URL text can stay in the asset while the switch is
    /// off.
    /// </summary>
    public bool _useVersionUrl;
    public string _bundleS3Url;
    public string _bundleCDNUrl;
    /// <summary>
    /// A bool beside the two bundle URLs; the class itself does not choose between them.
    /// </summary>
    public bool _useS3WhenCdnFail;
    public string GiftDataUrl;
    public string GiftDataClearUrl_Stage;
    public string GiftDataClearUrl_Live;
    public string registerPush_Url_Stage;
    public string registerPush_Url_Live;

    // Sales and buffs
    public bool _upgradeItemOnSale_Sc;
    /// <summary>
    /// Kept as strings since Unity does not serialize DateTime fields; nothing in this class parses
    /// them, so a malformed value is only found where they are read.
    /// </summary>
    public string _upgradeItemOnSaleStartTime_Sc;
    public string _upgradeItemOnSaleEndTime_Sc;
    public float _upgradeItemSalePercent_Sc;
    /// <summary>
    /// The hard-currency sale has its own switch, window and percent, independent of the
    /// soft-currency set above.
    /// </summary>
    public bool _upgradeItemOnSale_Hc;
    public string _upgradeItemOnSaleStartTime_Hc;
    public string _upgradeItemOnSaleEndTime_Hc;
    public float _upgradeItemSalePercent_Hc;
    /// <summary>
    /// The double-coin buff has its own on switch and time window, separate from the sale settings.
    /// </summary>
    public bool isCoinBuffOn;
    public int coinBuffEffect;
    public string coinBuffStartTime;
    public string coinBuffEndTime;
}
