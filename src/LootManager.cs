/*
 * Turns monster defeats into dropped loot objects. Start copies the Inspector databases into
 * static dictionaries keyed by monster id and map id, and stores the money prefab and force
 * vectors in statics. After that, a LootManager must have started before the static Loot methods
 * can be called from anywhere. Loot rolls rollTime times through GetMonsterLoot. It then spawns
 * one money crate for each money roll, and one physics object for each unit of an item roll,
 * launched with a velocity from fireAnchors or from the default forces.
 */
using System.Collections.Generic;
using UnityEngine;

public class LootManager : MonoBehaviour
{
	public MonsterLootDataBase 			_monsterLootDataBase;
    public MapLootDataBase              _mapLootDataBase;
	/// <summary>
	/// Default launch velocities, indexed by the running drop count in Loot.
	/// </summary>
	public Vector3[]					_lootForce;
	private static Vector3[]			_stlootForce = null;
    /// <summary>
    /// Set after the first LoadLootData. The tables are static, so later LootManager instances do
    /// not reload them.
    /// </summary>
    private static bool                 _loaded = false;

    private static Dictionary<string, RollData[]> _lootTable;
    private static Dictionary<string, RollData[]> _mapLootTable;
    
    public GameObject                   _lootMoney;
    private static GameObject           _lootMoneyObj;

    public MonsterLootDataBase MonsterLoot
	{
		get { return _monsterLootDataBase; }
    }

    public GameObject LootMoney
    {
        get { return _lootMoney; }
    }

    void Start()
    {
        LoadLootData();
        _lootMoneyObj = LootMoney;
        _stlootForce = _lootForce;
    }

    void Update()
    {
    }

    /// <summary>
    /// Returns null if the tables are not loaded or the hit roll fails. In a dungeon, lootType 1
    /// uses the map table keyed by the selected stage id, and every other case uses the monster
    /// table. The id must be in the table, because the Dictionary indexer throws for a missing key.
    /// </summary>
    public static RollData GetMonsterLoot(string monsterId, int lootType, float hitPercent)
    {
        RollData roll = null;
        if (_loaded && RollUtility.IsHit(hitPercent))
        {
            if (lootType == 1 && GameManager.Instance.IsDungeon)
            {
                string mapId = GameManager.Instance.SelectedStageId;
                roll = RollUtility.GetRollResult(_mapLootTable[mapId]);
            }
            else
            {
                roll = RollUtility.GetRollResult(_lootTable[monsterId]);
            }
        }
        return roll;
    }

    /// <summary>
    /// If two database rows share an id, the later row replaces the earlier one.
    /// </summary>
    private void LoadLootData()
    {
        if (!_loaded)
        {
            _lootTable = new Dictionary<string, RollData[]>();
            for (int i = 0; i < _monsterLootDataBase._dataTable.Length; i++)
            {
                _lootTable[_monsterLootDataBase._dataTable[i]._monsterId] = _monsterLootDataBase._dataTable[i]._lootGroup;
            }

            _mapLootTable = new Dictionary<string, RollData[]>();
            for (int i = 0; i < _mapLootDataBase._dataTable.Length; i++)
            {
                _mapLootTable[_mapLootDataBase._dataTable[i]._mapId] = _mapLootDataBase._dataTable[i]._lootGroup;
            }
        }
        _loaded = true;
    }

	public static string[] GetMonsterLoots( string monsterId, float hit, int rollTime )
	{
		string[] _loot = new string[ rollTime ];

		return _loot;
	}

    /// <summary>
    /// All rolls are made before anything is spawned, and rolls that return null are left out.
    /// </summary>
    public static void Loot(string monsterId, int lootType, float hit, int rollTime, Vector3 pos, Vector3[] fireAnchors, Vector3 moneyMoveSpeed)
	{
        List<RollData> rolls = new List<RollData>();
        for (int i = 0; i < rollTime; i++)
        {
            RollData roll = GetMonsterLoot(monsterId, lootType, hit);
            if (roll != null)
                rolls.Add(roll);
        }

        // Counts every spawned drop, with a money crate counting as one. The count picks each
        // item's launch velocity.
        int lootCount = 0;
        GameObject lootObj = null;

        foreach (RollData l in rolls)
        {
            if (l != null)
            {
                lootObj = null;
                EW_LOOT_OBJ_TYPE lootObjType = EW_LOOT_OBJ_TYPE.LOOT_NONE;
                // The "money" value marks a coin drop; any other value is looked up as an item id.
                if (l._value == "money")
                {
                    if (null != _lootMoneyObj)
                    {
                        lootObj = _lootMoneyObj;
                        lootObjType = EW_LOOT_OBJ_TYPE.LOOT_MONEY;
                    }
                }
                else
                {
                    ItemData data = GameManager.Instance.ItemDatabase[l._value];
                    if (data != null)
                    {
                        lootObj = data.DropPrefab;
                        // Element items are marked LOOT_ELEMENT, and every other item type is
                        // marked LOOT_EQUIPMENT.
                        if (ItemData.GetItemType(data) == ItemData.ItemType.Element)
                        {
                            lootObjType = EW_LOOT_OBJ_TYPE.LOOT_ELEMENT;
                        }
                        else
                        {
                            lootObjType = EW_LOOT_OBJ_TYPE.LOOT_EQUIPMENT;
                        }
                    }
                }
                
                if (null != lootObj)
                {
                    if (l._value == "money")
                    {
                        GameObject newCrate = GameManager.Instance.InstanceObject(lootObj, pos, Quaternion.identity);
                        ParticleLoot moneyObj = newCrate.GetComponent<ParticleLoot>();
                        if (null != moneyObj)
                        {
                            GameManager gm = GameManager.Instance;
                            if (gm.IsCoinBuffOn)
                            {
                                // Integer math multiplies before it divides. For example, count 30
                                // with buff 150 gives 4500/100 = 45, and count 3 with buff 150
                                // gives 450/100 = 4, because the result is truncated.
                                moneyObj.MoneyCount = l._count * gm.CoinBuffEffect / 100;
                            }
                            else
                            {
                                moneyObj.MoneyCount = l._count;
                            }
                            moneyObj.MoveSpeed = moneyMoveSpeed;
                        }
                        lootCount++;
                        SoundManager.Instance.PlaySoundEffect("money_drop");
                    }
                    else
                    {
                        // Spawns one object for each unit of the roll's count, each holding a
                        // count of 1 and turned to a random yaw.
                        for (int i = 0; i < l._count; i++)
                        {
                            GameObject newObj = GameManager.Instance.InstanceObject(lootObj, pos, Quaternion.identity);
                            float cs = UnityEngine.Random.Range(0.0f, 360.0f);
                            newObj.transform.Rotate(new Vector3(0, cs, 0));
                            LootObject loot = newObj.GetComponentInChildren<LootObject>();

                            if (null != loot)
                            {
                                loot.LootObjId = l._value;
                                loot.LootType = lootObjType;
                                loot.LootObjCount = 1;
                            }

                            Rigidbody r = newObj.GetComponent<Rigidbody>();
                            if (null != r)
                            {
                                // The fireAnchors velocities are used in order while any remain,
                                // then the default forces take over at the same index. For
                                // example, with two anchors the third drop uses _stlootForce[2].
                                if (fireAnchors != null && lootCount < fireAnchors.Length)
                                    r.velocity = fireAnchors[lootCount];
                                else
                                    r.velocity = _stlootForce[lootCount];
                            }

                            lootCount++;
                            SoundManager.Instance.PlaySoundEffect("item_drop");
                        }
                    }
                }
            }
        }
    }

    public static void Loot(string monsterId, float hit, int rollTime, Vector3 pos)
    {
    }

    /// <summary>
    /// Spawns one loot object directly, with no roll, launch velocity or sound. Its type comes from
    /// whether the id contains "element", not from the item data.
    /// </summary>
    public static void GenerateLoot(string lootId, Vector3 pos)
    {
        ItemData data = GameManager.Instance.ItemDatabase[lootId];
        if (null != data)
        {
            GameObject lootObj = data.DropPrefab;
            if (null != lootObj)
            {
                GameObject newObj = GameManager.Instance.InstanceObject(lootObj, pos, Quaternion.identity);
                EW_LOOT_OBJ_TYPE lootType = EW_LOOT_OBJ_TYPE.LOOT_EQUIPMENT;
                if (lootId.Contains("element"))
                {
                    lootType = EW_LOOT_OBJ_TYPE.LOOT_ELEMENT;
                }
                LootObject loot = newObj.GetComponentInChildren<LootObject>();
                if (null != loot)
                {
                    loot.LootObjId = lootId;
                    loot.LootType = lootType;
                    loot.LootObjCount = 1;
                }
            }
        }
    }
}
