/*
 * Shared combat constants: the global attack-id counter, the damage and resistance stat slots
 * paired by element, the damage-over-time kinds a unit keeps a slot for, the object layers, the
 * Photon server addresses (this machine) and versions, and the skill upgrade keys.
 */
public static class EW_CONST
{
    // Each new hit window takes the next value, so ids are unique across all units.
    public static int ATTACK_ID = 0;

    // Damage slot and resistance slot of each element, index for index.
    public static readonly EW_HIT_PARAM[] EW_HIT_DAMAGE_SET =
    {
        EW_HIT_PARAM.P_PHYSICAL_DAMAGE,
        EW_HIT_PARAM.P_ICE_DAMAGE,
        EW_HIT_PARAM.P_FIRE_DAMAGE,
        EW_HIT_PARAM.P_THUNDER_DAMAGE,
        EW_HIT_PARAM.P_POISON_DAMAGE,
    };

    public static readonly EW_HIT_PARAM[] EW_HIT_DEFENCE_SET =
    {
        EW_HIT_PARAM.P_PHYSICAL_RESIST,
        EW_HIT_PARAM.P_ICE_RESIST,
        EW_HIT_PARAM.P_FIRE_RESIST,
        EW_HIT_PARAM.P_THUNDER_RESIST,
        EW_HIT_PARAM.P_POISON_RESIST,
    };

    public static readonly EW_HIT_DOT_TYPE_SET[] EW_HIT_DOT_SET =
    {
        EW_HIT_DOT_TYPE_SET.FREEZE,
        EW_HIT_DOT_TYPE_SET.FIRE,
        EW_HIT_DOT_TYPE_SET.POISON,
        EW_HIT_DOT_TYPE_SET.BLOOD,
    };

    public const int LAYER_NONE = 0;
    public const int LAYER_PLAYER = 8;
    public const int LAYER_PLAYER_2 = 9;
    public const int LAYER_ENEMY = 10;
    public const int LAYER_PLAYER_WEAPON = 11;
    public const int LAYER_PLAYER_WEAPON_2 = 12;
    public const int LAYER_ENEMY_WEAPON = 13;
    public const int LAYER_DIE = 14;
    public const int LAYER_WEB = 15;
    public const int LAYER_PLANE = 16;
    public const int LAYER_PLANE_MASK = 1 << LAYER_PLANE;

    public const string PHOTON_SERVER_US = "127.0.0.1:5055";
    public const string PHOTON_SERVER_EU = "127.0.0.1:5055";
    public const string PHOTON_SERVER_ASIA = "127.0.0.1:5055";
    public const string PHOTON_CONNECT_VERSION_LIVE = "1.0";
    public const string PHOTON_CONNECT_VERSION_STAGE = "1.0_stage";

    public const string SKILL_UPGRADE_TYPE_DASH = "dash";
    public const string SKILL_UPGRADE_TYPE_DEFENSE = "defense";
    public const string SKILL_UPGRADE_TYPE_CHARGE = "charge";
    public const string SKILL_UPGRADE_ROUTE_DAMAGE = "damage";
    public const string SKILL_UPGRADE_ROUTE_RAGE = "rage";
    public const string SKILL_UPGRADE_ROUTE_SPECIAL = "special";
}
